using UnityEngine;

/// <summary>
/// Scrolls one material's texture offset in proportion to time, wrapping to keep it within one
/// texture repeat.
/// </summary>
public class ScrollingUVs : MonoBehaviour {
	Material mScrollMat;
	public Vector2 uvAnimationRate = new Vector2( 1.0f, 0.0f );
	public string textureName = "_MainTex";
	public int materialIndex;
	
	Vector2 muvOffset = Vector2.zero;
	float mRandStart;
	
	void Start () {
		// A random whole-number start from 0 to 99 puts each object's scroll out of step with the
		// others.
		mRandStart = Random.Range (0, 100);
		mScrollMat = GetComponent<Renderer>().materials[materialIndex];
	}
	
	void LateUpdate () {
		UpdateScrollPos(mRandStart+Time.time);
	}
	
	void UpdateScrollPos(float amt) {
		// With a rate of 0.5, a start of 10 and a time of 3.2, the x offset is 6.6 mod 1, which is
		// 0.6.
		float xScroll = (uvAnimationRate.x*amt)%1;
		float yScroll = (uvAnimationRate.y*amt)%1;
		
		muvOffset.x = xScroll;
		muvOffset.y = yScroll;
		
		if(GetComponent<Renderer>().enabled)
			mScrollMat.SetTextureOffset(textureName, muvOffset);
	}
}
