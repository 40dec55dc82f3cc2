/*
 * Keeps a pooled particle effect alive until every child particle system has finished, then
 * returns it to the object pool. The finished check runs once a second, so an effect may linger up
 * to a second after it ends.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using DG.Tweening;

public class ParticleHandler : MonoBehaviour {
	WaitForSeconds waitAmt = new WaitForSeconds(1f);
	List<ParticleSystem> mParticles = new List<ParticleSystem>();
	int mDeadCount;

	void OnEnable() {
		if (mParticles.Count == 0)
			mParticles.AddRange (GetComponentsInChildren<ParticleSystem> ());
		mDeadCount = 0;
		StartCoroutine(ParticleUpdate());
	}

	void Start () {
		mParticles.AddRange (GetComponentsInChildren<ParticleSystem> ());
		// OnEnable has already started a check by now; stopping it first leaves a single loop
		// running.
		StopAllCoroutines();
		StartCoroutine(ParticleUpdate());
	}
	
	IEnumerator ParticleUpdate() {
		// just to be safe - then do our stuff
		yield return new WaitForEndOfFrame();
		// With no particle systems, the count matches zero at once and the object is pooled
		// straight away.
		while (mDeadCount != mParticles.Count) {
			// Recounting from zero each pass means a system that comes back to life lowers the
			// count.
			mDeadCount = 0;
			for (int i = 0; i < mParticles.Count; i++) {
				if(!mParticles[i].IsAlive())
					mDeadCount++;
			}
			// Check again when dead NOT perfect, but good enough
			yield return waitAmt;
		}
		ObjectPool.Instance.PoolObject(gameObject);
	}
}
