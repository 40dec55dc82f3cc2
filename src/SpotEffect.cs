using UnityEngine;

/// <summary>
/// A pooled one-shot sound that attaches to a given object. PlaySFX sets up the clip, then StartSFX
/// moves it onto the object and starts playback. Update returns it to the pool once playback stops.
/// </summary>
public class SpotEffect : MonoBehaviour {
	AudioSource mAudioSource;
	GameObject mParent;
	bool mActive;

	void Awake() {
		mAudioSource = GetComponent <AudioSource>();
	}

	void Update() {
		if (mActive) {
			if (mAudioSource.isPlaying == false)
				ObjectPool.Instance.PoolObject( gameObject);
		}
	}

	void StartSFX() {
		// The object is moved onto the parent before being attached, so it plays from the parent's
		// position.
		transform.position = mParent.transform.position;
		transform.parent = mParent.transform;
		mAudioSource.Play ();
		mActive = true;
	}

	public void PlaySFX(AudioClip clip, bool loop, float vol, float pitch, GameObject parent) {
		mAudioSource.clip = clip;
		mAudioSource.loop = loop;
		mAudioSource.volume = vol;
		mAudioSource.pitch = pitch;
		mParent = parent;
		StartSFX ();
	}
}
