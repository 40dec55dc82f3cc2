using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using UnityEngine.UI;

/// <summary>
/// A pooled UI hit marker. Go gives it a random tilt, sprite and animation, then for 0.7 seconds
/// pins it each frame to the screen position of a world point through the UI camera. After that it
/// returns itself to the object pool.
/// </summary>
public class Impact : MonoBehaviour {
	public List<RuntimeAnimatorController> Animations;
	public List<Sprite> Sprites;

	RectTransform mRectTrans;
	Animator mAnimator;
	Image mSprite;
	WaitForEndOfFrame mWait;
	Camera mCamera;
	Vector3 mWorldPos;

	void Awake() {
		mAnimator = GetComponent<Animator>();
		mSprite = GetComponent<Image>();
		mWait = new WaitForEndOfFrame();
		// ScreenManager.Instance must already exist when this object wakes.
		mCamera = ScreenManager.Instance.UICam;
		mRectTrans = (RectTransform)transform;
	}

	IEnumerator DelayDisplay() {
		float timer = 0;

		while (timer < .7f) {
			// Repositioning on every frame keeps the marker on the world point while the camera
			// moves.
			mRectTrans.position = mCamera.WorldToScreenPoint(mWorldPos);
			timer += Time.deltaTime;
			yield return mWait;
		}
		ObjectPool.Instance.PoolObject( gameObject);
	}

	public void Go(Vector3 worldPos) {
		// The integer Random.Range excludes its upper bound, so the tilt is between -45 and 44
		// degrees. For the same reason the index calls below pick any list entry, but they need
		// non-empty lists.
		Vector3 tempVect = new Vector3 (0, 0, Random.Range (-45, 45));
		transform.eulerAngles = tempVect;
		mSprite.sprite = Sprites [Random.Range (0,Sprites.Count)];
		mAnimator.runtimeAnimatorController = Animations [Random.Range (0,Animations.Count)];
		mWorldPos = worldPos;
		StartCoroutine(DelayDisplay());
	}
}
