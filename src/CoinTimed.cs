using UnityEngine;

/// <summary>
/// Timed coin script, holds its class setting, animation and collection behavior.
/// </summary>
public class CoinTimed : MonoBehaviour
{
	public Animator coinAnimator;
	public float timeToLive = 3;

	private float timer;
	
	private bool collected;
    /// <summary>
    /// Sets timer to time to live and collected to false.
    /// </summary>
	void OnEnable()
	{
		timer = timeToLive;
		collected = false;
	}

    /// <summary>
    /// On update, disable the coin if it hasn't been collected in a certain time.
    /// Based on an assigned life value.
    /// </summary>
	void Update()
	{
		// Stops counting once it hits zero, so "Move Out" is set only once.
		if(timer > 0)
		{
			timer -= Time.deltaTime;
			// A timer landing on exactly 0 is never below zero, so the coin would not leave then.
			if(timer < 0 && !collected)
			{
				coinAnimator.SetBool("Move Out", true);
				timer = 0;
			}
		}
	}
    /// <summary>
    /// Called within an animation event.
    /// Disables the coin after its lifespan and spawns a despawning animation prefab effect.
    /// </summary>
	public void ScaledDown()
	{
        // Must be called by an animation event at the end of the move-out clip; nothing else
        // returns an uncollected coin to the pool.
        PoolManager.Instance.ActivateFromPool(PoolManager.ItemType.Effect, "Particle_CoinDespawn", null,
            transform.position + new Vector3(0, 0, -1));
        PoolManager.Instance.DeactivateFromPool(gameObject, PoolManager.ItemType.Coin);
    }

    /// <summary>
    /// On trigger enter, checks for collection.
    /// If the coin gets picked up, display the picked animation and play MasterAudio sound.
    /// </summary>
    /// <param name="col">The collider that entered the coin's trigger.</param>
    void OnTriggerEnter2D(Collider2D col)
	{
		if (col.CompareTag("Player") && !collected)
        {
            collected = true;

            PoolManager.Instance.ActivateFromPool(PoolManager.ItemType.Effect, "Particle_CollectCoin", null, 
                transform.position + new Vector3 (0, 0, -1));

            GameplayManager.Instance.UpdateCoins(1, transform.position, 0);

            PoolManager.Instance.DeactivateFromPool(gameObject, PoolManager.ItemType.Coin);

            DarkTonic.MasterAudio.MasterAudio.PlaySound("sfx_collectcoin");

            // Only collection clears the HUD timer; the timeout path leaves it alone.
            HUD.Instance.DeactivateTimer(transform);
        }
    }
}
