using UnityEngine;

public class ResetParticle : MonoBehaviour {
	ParticleSystem particle;
	PoolObject poolObject;

	// Use this for initialization
	void Awake ()
	{
		particle = GetComponent<ParticleSystem>();
		poolObject = GetComponent<PoolObject>();
	}
	
	// Update is called once per frame
	void Update ()
	{
		// Returns the effect to the pool once playback stops; needs a PoolObject on the same
		// object.
		if (particle.isStopped) {
			PoolManager.Instance.DeactivateFromPool (poolObject);
		}
	}
}
