using UnityEngine;

/// <summary>
/// Pooled powerup over a static platform, which carries it along (Platform.powerup). When the
/// player lands on connectedPlatform it acts on the platforms after it and goes back to the pool.
/// </summary>
public class Powerup : MonoBehaviour
{
    public enum PowerupType
    {
        Enlarge,
        Static,
        CoinSpawner
    }

    public PowerupType type;
    public float duration = 8;
    public int platformAmount = 5;

    [HideInInspector]
    public Platform connectedPlatform;

    private PoolObject poolObject;
    private Vector3 coinOffset = new Vector3(0, 0.75f, -2);

    void Awake()
    {
        poolObject = GetComponent<PoolObject>();
    }

    void Update()
    {
        if (connectedPlatform == null)
        {
            return;
        }

        // LevelManager leaves the powerup of a platform recycled by the despawn trigger to return
        // by itself; the platform no longer points at it then.
        if (connectedPlatform.powerup != poolObject)
        {
            connectedPlatform = null;
            PoolManager.Instance.DeactivateFromPool(gameObject, PoolManager.ItemType.Powerups);
            return;
        }

        // A landing parents the player to the anchor PlayerLandedOnPlatform returns.
        if (LevelManager.Instance.player.transform.parent == connectedPlatform.playerAnchor)
        {
            Use();
        }
    }

    void Use()
    {
        Platform[] platforms = LevelManager.Instance.GetClosestPlatforms(connectedPlatform, platformAmount, false);
        for (int i = 0; i < platforms.Length && platforms[i] != null; i++)
        {
            Platform platform = platforms[i];
            if (type == PowerupType.Enlarge)
            {
                platform.Enlarge(duration);
                HUD.Instance.ActivateTimer(platform.interpolation, duration);
            }
            else if (type == PowerupType.Static)
            {
                platform.SetToStatic(0, duration);
                HUD.Instance.ActivateTimer(platform.interpolation, duration);
            }
            else if (platform.coin == null)
            {
                // The coin spot of Platform; LevelManager spawns no coins on these platforms.
                PoolObject coin = PoolManager.Instance.ActivateFromPool(PoolManager.ItemType.Coin, "CoinTimed", platform.interpolation, platform.interpolation.position + coinOffset);
                platform.coin = coin;
                HUD.Instance.ActivateTimer(coin.transform, coin.GetComponent<CoinTimed>().timeToLive);
            }
        }

        GameplayManager.Instance.UsedPowerup();

        connectedPlatform.powerup = null;
        connectedPlatform = null;
        PoolManager.Instance.DeactivateFromPool(gameObject, PoolManager.ItemType.Powerups);
    }
}
