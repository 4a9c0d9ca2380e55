/*
 * Plays particle effects by index, either a scene particle system or an effect taken from the
 * pool.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class PlayParticle : MonoBehaviour
{
	[Serializable]
	public class PooledParticle {
		public string name;
		public Vector3 position;
		public Transform parent;
	}

	public List<ParticleSystem> particles = new List<ParticleSystem>();
	public List<PooledParticle> pooledParticles = new List<PooledParticle>();
	
	public void PlayParticleIndex(int particleIndex)
	{
		// Lower indexes play the scene system if active; higher ones use pooledParticles at that
		// same index, so with 2 particles, index 3 reads pooledParticles[3].
		if (particleIndex < particles.Count)
		{
			if(particles[particleIndex].gameObject.activeInHierarchy) {
				particles[particleIndex].Play();
			}
		} else if (particleIndex < pooledParticles.Count) {
			PoolObject po = PoolManager.Instance.ActivateFromPool (PoolManager.ItemType.Effect, pooledParticles [particleIndex].name, pooledParticles[particleIndex].parent, pooledParticles[particleIndex].position);
			po.transform.localScale = Vector3.one;
		}
	}
}
