using UnityEngine;
using System.Collections;

/// <summary>
/// Plays impact sounds when the player, while in the air, touches a trigger.
/// </summary>
public class PlayerImpact : MonoBehaviour {
	Rigidbody mRigidBody;
	Player mPlayer;
	/// <summary>
	/// After a sound plays, this flag blocks further sounds until the next 0.1 second tick, so
	/// impacts play at most about ten times a second.
	/// </summary>
	bool mChannelAvailable = true;

	void Awake() {
		mRigidBody = transform.parent.GetComponent<Rigidbody>();
		mPlayer = Player.Instance;
	}

	void OnEnable() {
		// The tick coroutine is restarted on each enable because disabling the object stops it.
		StartCoroutine(TickUpdate ());
	}

	IEnumerator TickUpdate() {
		WaitForSeconds wait = new WaitForSeconds (.1f);
		while (true) {
			yield return wait;
			if (!mChannelAvailable) {
				mChannelAvailable = true;	// Release it!
			}
		}
	}

	void OnTriggerEnter(Collider c) {
		float imp = mRigidBody.velocity.magnitude;
		if (mPlayer.InAir () && mChannelAvailable) {
			float normal = imp / 10;
			// The value is speed divided by ten, clamped between 0.3 and 1. A speed of 5 gives
			// 0.5, and a speed of 2 gives 0.2, which is raised to 0.3.
			normal = Mathf.Clamp(normal, .3f, 1);
			SFXManager.Instance.Play(FXType.PlayerImpact, normal, gameObject);
			SFXManager.Instance.Play(FXType.Impacts, normal, c.gameObject);
			mChannelAvailable = false;
		}
	}
}
