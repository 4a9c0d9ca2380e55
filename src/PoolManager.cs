/*
 * Keeps preloaded instances of prefabs, grouped by item type and prefab name, so callers can
 * activate and hand back objects instead of instantiating them each time. Initialize stores the
 * singleton and builds one root per pool holding preloadAmount instances of each prefab. Startup
 * then deactivates them all, and the first LateTick calls Reset on every pooled object once.
 * ActivateFromPool returns the first inactive match; when none is free, ExtendPool adds one more
 * instance, and no shown code removes instances, so a pool only grows. The deactivate and reset
 * methods return objects through PoolObject.Reset.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

public class PoolManager : Manager {

    public static PoolManager Instance { get; private set; }

    /// <summary>
    /// ResetPool acts only on the first pool with a given type, while ActivateFromPool and
    /// DeactivateFromPool search every pool of that type.
    /// </summary>
    public List<pool> pools = new List<pool>();

    [Serializable]
    public class pool
    {
        public string poolName;
        public ItemType type;
        /// <summary>
        /// Each entry is matched by its name field, compared against the prefabName argument of the
        /// lookup methods.
        /// </summary>
        public List<objects> prefabs;

        /// <summary>
        /// Created in SetupPools; both preloaded instances and those added by ExtendPool are
        /// parented under it.
        /// </summary>
        [HideInInspector]
        public Transform root;

        [Serializable]
        public class objects
        {
            public string name;
            public PoolObject prefab;
            /// <summary>
            /// Instances created in SetupPools; with zero, the first ActivateFromPool for this
            /// prefab goes straight to ExtendPool.
            /// </summary>
            public int preloadAmount;

            /// <summary>
            /// Holds every instance ever made for this prefab, active or not; whether one is free
            /// is read from gameObject.activeSelf rather than from a separate free list.
            /// </summary>
            [HideInInspector]
            public List<PoolObject> inPool;

        }
    }

    public enum ItemType
    {
        Effect,
        Coin,
        Powerups
    }

    /// <summary>
    /// Guards the one-time ResetAll in LateTick.
    /// </summary>
    private bool allObjectsInitialized = false;

    public override void Initialize()
    {
        Instance = this;

        SetupPools();
    }

    public override void Startup()
    {
        base.Startup();

        for(int i = 0; i < pools.Count; i++)
        {
            for(int ii = 0; ii < pools[i].prefabs.Count; ii++)
            {
                for(int iii = 0; iii < pools[i].prefabs[ii].inPool.Count; iii++)
                {
                    // SetupPools leaves each instance in whatever active state the prefab had, so
                    // this pass makes every preloaded object start inactive and therefore free.
                    pools[i].prefabs[ii].inPool[iii].gameObject.SetActive(false);
                }
            }
        }
    }

    public override void LateTick()
    {
        base.LateTick();
        // Runs ResetAll only on the first LateTick, so every pooled object receives one Reset call
        // after setup.
        if (allObjectsInitialized == false)
        {
            ResetAll();
            allObjectsInitialized = true;
        }
    }

    private void SetupPools()
    {
        for (int i = 0; i < pools.Count; i++)
        {
            // One empty GameObject per pool, named after poolName and placed under the manager,
            // groups that pool's instances.
            GameObject root = new GameObject();
            root.transform.SetParent(this.gameObject.transform);
            root.name = pools[i].poolName;
            pools[i].root = root.transform;

            for (int ii = 0; ii < pools[i].prefabs.Count; ii++)
            {
                for (int iii = 0; iii < pools[i].prefabs[ii].preloadAmount; iii++)
                {
                    PoolObject instance = Instantiate(pools[i].prefabs[ii].prefab);
                    instance.transform.SetParent(pools[i].root);
                    // Setup runs once per instance, when it is created; reuse through
                    // ActivateFromPool does not call it again.
                    instance.Setup();
                    pools[i].prefabs[ii].inPool.Add(instance);
                }
            }
        }
    }

    /// <summary>
    /// Instantiates exactly one instance for the first pool whose type and prefab name both match,
    /// sets it up, deactivates it and appends it to inPool. Logs and returns null when no entry
    /// matches.
    /// </summary>
    private PoolObject ExtendPool(ItemType type, string prefabName)
    {
        for (int i = 0; i < pools.Count; i++)
        {
            if (type == pools[i].type)
            {
                for (int ii = 0; ii < pools[i].prefabs.Count; ii++)
                {
                    if (prefabName == pools[i].prefabs[ii].name)
                    {
                        PoolObject instance = Instantiate(pools[i].prefabs[ii].prefab);
                        instance.transform.SetParent(pools[i].root);
                        instance.Setup();
                        // Deactivated so the new instance counts as free until the caller
                        // activates it.
                        instance.gameObject.SetActive(false);
                        pools[i].prefabs[ii].inPool.Add(instance);
                        return instance;
                    }
                }
            }
        }
        Debug.Log("PoolManager: ERROR: Extend Pool failed, wrong prefabName or type?: " + prefabName);
        return null;
    }

    /// <summary>
    /// Returns the first inactive instance, in inPool order, from any matching pool and prefab
    /// entry, sets its world position and activates it. With a null parent it keeps its current
    /// parent. Example: with preloadAmount 3 and three coins already active, a fourth call extends
    /// the list to four entries and returns the new one.
    /// </summary>
    public PoolObject ActivateFromPool(ItemType type, string prefabName, Transform parent, Vector3 position)
    {
        for (int i = 0; i < pools.Count; i++)
        {
            if (type == pools[i].type)
            {
                for (int ii = 0; ii < pools[i].prefabs.Count; ii++)
                {
                    if (prefabName == pools[i].prefabs[ii].name)
                    {
                        for(int iii = 0; iii < pools[i].prefabs[ii].inPool.Count; iii++)
                        {
                            if(!pools[i].prefabs[ii].inPool[iii].gameObject.activeSelf)
                            {
                                if(parent != null)
                                {
                                    // The position is set after reparenting, so the object ends up
                                    // at the given world position whatever the new parent's
                                    // transform is.
                                    pools[i].prefabs[ii].inPool[iii].transform.SetParent(parent);
                                }
                                pools[i].prefabs[ii].inPool[iii].transform.position = position;
                                pools[i].prefabs[ii].inPool[iii].gameObject.SetActive(true);
                                return pools[i].prefabs[ii].inPool[iii];
                            }
                        }
                    }
                }
            }
        }
        // Reached when every matching instance is active or no entry matches; in the second case
        // ExtendPool logs and returns null, and this method logs again.
        PoolObject pooledObject = ExtendPool(type, prefabName);
        if (pooledObject != null)
        {
            if (parent != null)
            {
                pooledObject.transform.SetParent(parent);
            }
            pooledObject.transform.position = position;
            pooledObject.gameObject.SetActive(true);
            return pooledObject;
        }
        else
        {
            Debug.Log("ERROR: Extend Pool failed, wrong prefabName: " + prefabName);
            return null;
        }
    }

    /// <summary>
    /// A null item is ignored; otherwise the object's own Reset handles the return.
    /// </summary>
    public void DeactivateFromPool(PoolObject item)
    {
        if (item == null) 
        {
            return;
        }
        item.Reset();
    }

    /// <summary>
    /// With resetParent false the object is only deactivated, skipping Reset. Otherwise it is found
    /// by reference among pools of itemType and Reset; an item that is not found there is left
    /// untouched.
    /// </summary>
    public void DeactivateFromPool(GameObject item, ItemType itemType, bool resetParent = true)
    {
        if (item == null)
        {
            return;
        }
        if(!resetParent)
        {
            item.SetActive(false);
            return;
        }
        for (int i = 0; i < pools.Count; i++)
        {
            if (pools[i].type == itemType)
            {
                for (int ii = 0; ii < pools[i].prefabs.Count; ii++)
                {
                    for (int iii = 0; iii < pools[i].prefabs[ii].inPool.Count; iii++)
                    {
                        if (pools[i].prefabs[ii].inPool[iii].gameObject == item)
                        {
                            pools[i].prefabs[ii].inPool[iii].Reset();
                            return;
                        }
                    }
                }
            }
        }   
    }

    /// <summary>
    /// Resets every instance of every prefab in the first pool of this type, then stops.
    /// </summary>
    public void ResetPool(ItemType type)
    {
        for (int i = 0; i < pools.Count; i++)
        {
            if (type == pools[i].type)
            {
                for(int ii = 0; ii < pools[i].prefabs.Count; ii++)
                {
                    for(int iii = 0; iii < pools[i].prefabs[ii].inPool.Count; iii++)
                    {
                        pools[i].prefabs[ii].inPool[iii].Reset();
                    }
                }
                return;
            }
        }
    }

    /// <summary>
    /// Resets only the instances of the named prefab entry within the first pool of this type;
    /// other entries are visited but skipped.
    /// </summary>
    public void ResetPool(ItemType type, string prefabName)
    {
        for (int i = 0; i < pools.Count; i++)
        {
            if (type == pools[i].type)
            {
                for (int ii = 0; ii < pools[i].prefabs.Count; ii++)
                {
                    for (int iii = 0; iii < pools[i].prefabs[ii].inPool.Count; iii++)
                    {
                        if (pools[i].prefabs[ii].name == prefabName)
                        {
                            pools[i].prefabs[ii].inPool[iii].Reset();
                        }
                    }
                }
                return;
            }
        }
    }

    /// <summary>
    /// Resets every instance in every pool, whether active or not.
    /// </summary>
    public void ResetAll()
    {
        for (int i = 0; i < pools.Count; i++)
        {
            for (int ii = 0; ii < pools[i].prefabs.Count; ii++)
            {
                for (int iii = 0; iii < pools[i].prefabs[ii].inPool.Count; iii++)
                {
                    pools[i].prefabs[ii].inPool[iii].Reset();
                }
            }
        }
    }
}
