using UnityEngine;

/// <summary>
/// Coin class.
/// Used to handle coin behavior while in the game.
/// </summary>
public class Coin : MonoBehaviour
{
    private bool collected;

    /// <summary>
    /// On enable method.
    /// Resets the collected state so the pooled coin can be picked up again.
    /// </summary>
    private void OnEnable()
    {
        // Pooled coins are reused, so the flag has to be cleared on each activation.
        collected = false;
    }

    /// <summary>
    /// On trigger enter method.
    /// Despawns the coin and activates a particle effect when collected.
    /// </summary>
    private void OnTriggerEnter2D(Collider2D col)
    {
        // The flag stops a second Player collider in the same step from counting the coin twice.
        if (col.CompareTag("Player") && !collected)
        {
            collected = true;

            PoolManager.Instance.ActivateFromPool(PoolManager.ItemType.Effect, "Particle_CollectCoin", null,
                transform.position + new Vector3(0, 0, -1));

            GameplayManager.Instance.UpdateCoins(1, transform.position, 0);

            // Deactivated before the sound plays; the sound is not tied to this object.
            PoolManager.Instance.DeactivateFromPool(gameObject, PoolManager.ItemType.Coin);

            DarkTonic.MasterAudio.MasterAudio.PlaySound("sfx_collectcoin");
        }
    }
}
