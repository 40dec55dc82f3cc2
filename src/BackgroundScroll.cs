using UnityEngine;

public class BackgroundScroll : MonoBehaviour {
	public float Speed;
	RectTransform mBackground;
	float mWidth;

	// Use this for initialization
	void Start () {
		mBackground = (RectTransform)transform;
		mWidth = mBackground.rect.width;
	}
	
	// Update is called once per frame
	void Update () {
		// Move X
		Vector3 newPos = transform.localPosition;
		newPos.x += Speed;
		transform.localPosition = newPos;
		// Past one width to the right it jumps back two widths; width 100 sends 101 to -99.
		if (transform.localPosition.x > mWidth) {
			Vector3 wrapb = transform.localPosition;
			wrapb.x -= (2f * mWidth);
			transform.localPosition = wrapb;
		}
	}
}
