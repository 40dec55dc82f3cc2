using UnityEngine;
using UnityEngine.Audio;

/// <summary>
/// Switches music between title and in-game mixer snapshots through a static instance, which the
/// most recently woken manager sets.
/// </summary>
public class MusicManager : MonoBehaviour {
	public AudioMixer Mixer;

	public AudioMixerSnapshot Title;
	public AudioMixerSnapshot InGame;

	public static MusicManager Instance;
	public enum Track {
		Title,
		InGame
	};

	float mTransitionIn;
	float mTransitionOut;
	float mQuarterNote;

	void Awake() {
		Instance = this;
		mQuarterNote = 0;
		// Both transition times derive from mQuarterNote, which is zero here, so each snapshot
		// change is instant.
		mTransitionIn = mQuarterNote * 32f;
		mTransitionOut = mQuarterNote;
	}

	public void SetTrack(Track t) {
		switch (t) {
		case Track.Title:
			Title.TransitionTo(mTransitionOut);
			break;
		case Track.InGame:
			InGame.TransitionTo(mTransitionIn);
			break;
		}
	}

	public void MuteMusic(bool on) {
		if (on) {
			// Muting deactivates the whole object, along with anything else on it.
			gameObject.SetActive(false);
		} else {
			gameObject.SetActive(true);
		}
	}
}
