/*
 * Loads prefabs from Resources asynchronously into reusable holder objects, handling one load and
 * one teardown at a time. GetResource claims a free holder, fills in the request and enqueues it.
 * Tick starts a LoadResource coroutine for the head of the load queue, and InstantiateResource
 * places the instance under the holder's animator, moves the holder under the requested parent and
 * calls onComplete before dequeuing. ResetResource moves a holder back under the manager and
 * queues it for teardown. Tick then destroys the instance, first waiting for the animator's
 * Destroy state when a scale-down was requested, and clears the holder for reuse.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System;

public class ResourceManager : Manager {

    public static ResourceManager Instance { get; private set; }

    public int preloadAmount;
    /// <summary>
    /// Template for every holder; it is deactivated in Initialize, so the copies made from it start
    /// inactive.
    /// </summary>
    public Transform prefab;

    /// <summary>
    /// Holders are added on demand in GetEmptyObject, and the shown code never removes any.
    /// </summary>
    private List<ResourceObject> resourceObjects = new List<ResourceObject>();
    /// <summary>
    /// Only the head of each queue is processed, so loads run one at a time and in request order.
    /// </summary>
    private Queue<ResourceObject> resourceLoadQueue = new Queue<ResourceObject>();
    private Queue<ResourceObject> resourceDestroyQueue = new Queue<ResourceObject>();

    [Serializable]
    public class ResourceObject
    {
        public Transform root;
        public Animator animator;

        /// <summary>
        /// True from GetResource until DestroyResource or a failed load; it marks the holder as
        /// claimed.
        /// </summary>
        [HideInInspector]
        public bool active = false;

        /// <summary>
        /// Set while the coroutine waits, so Tick does not start a second load for the same head on
        /// later frames.
        /// </summary>
        [HideInInspector]
        public bool loading = false;

        [HideInInspector]
        public string resourceId;

        [HideInInspector]
        public Transform parent;

        [HideInInspector]
        public float scale = 0;

        [HideInInspector]
        public Vector3 localPosition = Vector3.zero;

        [HideInInspector]
        public bool scaleIn = false;

        [HideInInspector]
        public bool scaleDown = false;

        [HideInInspector]
        public GameObject resource;

        [HideInInspector]
        public Action<ResourceObject> onComplete;
    }

    public override void Initialize()
    {
        Instance = this;

        prefab.gameObject.SetActive(false);
        // Fifteen holders are made up front; GetEmptyObject adds more when all of them are active.
        for(int i = 0; i < 15; i++)
        {
            resourceObjects.Add(CreateResourceTemplate());
        }
        Application.backgroundLoadingPriority = ThreadPriority.Normal;
    }

    public override void Tick()
    {
        if(resourceLoadQueue.Count > 0)
        {
            ResourceObject resourceObject = resourceLoadQueue.Peek();
            // The head stays queued until InstantiateResource dequeues it, which is why the
            // loading flag is checked before starting it.
            if (!resourceObject.loading)
            {
                if (resourceObject.resource == null)
                {
                    StartCoroutine(LoadResource(resourceObject));
                }
            }
        }
        if(resourceDestroyQueue.Count > 0)
        {
            ResourceObject resourceObject = resourceDestroyQueue.Peek();
            if(resourceObject.resource)
            {
                // With scaleDown set and the instance visible, the holder stays at the head,
                // holding back later teardowns, until the animator reaches its Destroy state; in
                // any other case it is destroyed at once.
                if(resourceObject.resource.activeInHierarchy && resourceObject.scaleDown)
                {
                    if(resourceObject.animator.isInitialized)
                    {
                        if(resourceObject.animator.GetCurrentAnimatorStateInfo(0).IsName("Destroy"))
                        {
                            DestroyResource(resourceObject);
                            resourceDestroyQueue.Dequeue();
                        }
                    }
                }
                else
                {
                    DestroyResource(resourceObject);
                    resourceDestroyQueue.Dequeue();
                }
            }
            else
            {
                // With no instance there is nothing to destroy, so the holder is simply dropped
                // from the queue.
                resourceDestroyQueue.Dequeue();
            }
        }
    }

    /// <summary>
    /// onComplete runs only when the load returns an asset and the parent is active in the
    /// hierarchy; it is not called when the load fails.
    /// </summary>
    public void GetResource(string resourceId, Transform parent, float scale, Vector3 localPosition, bool scaleIn, Action<ResourceObject> onComplete)
    {
        ResourceObject resourceObject = GetEmptyObject();
        resourceObject.resourceId = resourceId;
        resourceObject.parent = parent;
        resourceObject.scale = scale;
        resourceObject.localPosition = localPosition;
        resourceObject.scaleIn = scaleIn;
        resourceObject.onComplete = onComplete;
        resourceObject.active = true;
        resourceLoadQueue.Enqueue(resourceObject);
    }

    public void ResetResource(ResourceObject resourceObject, bool scaleDown = false)
    {
        // The check on this is Unity's destroyed-object test, so once the manager is destroyed the
        // call does nothing.
        if(!this)
        {
            return;
        }
        resourceObject.scaleDown = scaleDown;
        resourceObject.root.SetParent(transform);
        resourceDestroyQueue.Enqueue(resourceObject);
        // An initialized animator plays the scale-down, and Tick waits for it; otherwise the
        // holder is hidden at once.
        if(resourceObject.animator.isInitialized)
        {
            resourceObject.animator.SetBool("Scale Down", true);
        }
        else
        {
            resourceObject.root.gameObject.SetActive(false);
        }
    }

    private void DestroyResource(ResourceObject resourceObject)
    {
        Destroy(resourceObject.resource);
        resourceObject.root.gameObject.SetActive(false);
        resourceObject.parent = null;
        resourceObject.scale = 0;
        resourceObject.localPosition = Vector3.zero;
        resourceObject.scaleIn = false;
        resourceObject.scaleDown = false;
        resourceObject.onComplete = null;
        resourceObject.active = false;
    }

    /// <summary>
    /// The request is polled once per frame, and the loaded asset is handed to InstantiateResource,
    /// which also advances the queue.
    /// </summary>
    private IEnumerator LoadResource(ResourceObject resourceObject)
    {
        ResourceRequest request = Resources.LoadAsync<GameObject>(resourceObject.resourceId);

        // Waits frame by frame until the request is done, then reads the asset.
        while (!request.isDone)
        {
            resourceObject.loading = true;
            yield return null;
        }
        InstantiateResource(resourceObject, request.asset);
    }

    private void InstantiateResource(ResourceObject resourceObject, object loadedResource)
    {
        if(loadedResource == null)
        {
            Debug.LogError("Loaded Resource was null");
        }

        // With no asset, or if the target parent went inactive, nothing is instantiated and the
        // holder is freed for reuse, but the request is still dequeued so the queue advances.
        if(loadedResource != null && resourceObject.parent.gameObject.activeInHierarchy)
        {
            resourceObject.resource = Instantiate((GameObject)loadedResource);
            resourceObject.resource.transform.SetParent(resourceObject.animator.transform);
            // Uniform scale from the request, so 0.5 gives (0.5, 0.5, 0.5); the holder root itself
            // is reset to unit scale below.
            resourceObject.resource.transform.localScale = new Vector3(resourceObject.scale, resourceObject.scale, resourceObject.scale);
            resourceObject.resource.transform.localPosition = Vector3.zero;
            resourceObject.root.SetParent(resourceObject.parent);
            resourceObject.root.localScale = Vector3.one;
            resourceObject.root.localPosition = resourceObject.localPosition;
            resourceObject.root.gameObject.SetActive(true);

            if (resourceObject.animator.isInitialized)
            {
                // Without scaleIn, the In state is jumped to normalized time 1, so the resource
                // appears at full size with no animation.
                if (!resourceObject.scaleIn)
                {
                    resourceObject.animator.Play("In", 0, 1);
                }
            }

            resourceObject.onComplete(resourceObject);
        }
        else
        {
            // Frees the holder so GetEmptyObject can hand it out again.
            resourceObject.active = false;
        }
        resourceObject.loading = false;
        resourceLoadQueue.Dequeue();
    }

    /// <summary>
    /// Returns the first inactive holder and adds a new one when all are active. An inactive holder
    /// that still holds an instance is passed to ResetResource first, which queues the old instance
    /// for destruction.
    /// </summary>
    private ResourceObject GetEmptyObject()
    {
        for (int i = 0; i < resourceObjects.Count; i++)
        {
            if (!resourceObjects[i].active)
            {
                if(resourceObjects[i].resource)
                {
                    ResetResource(resourceObjects[i], false);
                }
                return resourceObjects[i];
            }
        }
        ResourceObject newObject = CreateResourceTemplate();
        resourceObjects.Add(newObject);
        return newObject;
    }

    private ResourceObject CreateResourceTemplate()
    {
        ResourceObject resourceObject = new ResourceObject();
        Transform root = Instantiate(prefab);
        root.SetParent(transform);
        root.localScale = Vector3.one;
        root.localPosition = Vector3.zero;
        root.name = "ResourceObject";
        resourceObject.root = root;
        // The Animator is read from the prefab's children; the rest of the class uses it without a
        // null check.
        resourceObject.animator = root.GetComponentInChildren<Animator>();
        return resourceObject;
    }
}
