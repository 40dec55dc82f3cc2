using UnityEngine;
using System.Collections.Generic;

public class ParallaxController : MonoBehaviour {
	public List<GameObject>	Layers;
	Player mPlayer;
	List<Material> mMaterials = new List<Material>();
	List<Vector3> mLayerPos = new List<Vector3>();
	
	Transform mMainCamera;
	Vector3 mStartPos;
	
	void Awake () {
		// Set our starting locations to the positions in our editor - once for speed
		for(int i = 0; i < Layers.Count; i++) {
			// materials gives this renderer its own copies, so offsets leave shared materials
			// alone.
			mMaterials.Add( Layers[i].GetComponent<Renderer>().materials[0] );
			mLayerPos.Add( Layers[i].transform.position );
		}
		
		// Get the camera, set the starting pos
		mMainCamera = Camera.main.transform;
		mStartPos = mMainCamera.position;
		mPlayer = Player.Instance;
	}

	void LateUpdate () {
		// Layer 0 stays put; from layer 1 on, each follows the camera vertically and scrolls with
		// speed held to ±0.2.
		for(int i = 1; i < Layers.Count; i++) {
			// Update Y Scroll position (follow camera)
			UpdateYPos(i);

			// Update X Scroll position / (future?) game speed
			UpdateXScroll(i, Mathf.Clamp(mPlayer.ForwardVel() * 0.1f, -0.2f, 0.2f));
		}
	}
	
	void UpdateYPos(int layer) {	
		// delta between the camera's starting pos and now, use a void because
		// we don't want the Z and X to diverge from par
		Vector3 newPos = mStartPos - mMainCamera.transform.position;
		newPos.x = 0; 
		newPos.z = 0;
		// Moves opposite to the camera at 90%; a camera that rises 10 moves the layer down 9.
		newPos.y *= 0.9f;
		
		// Nothing falls off the bottom :-D
		Layers[layer].transform.position = mLayerPos[layer] + newPos;
	}
	
	void UpdateXScroll(int layer, float amt) {
		// The modulo keeps the offset within -1..1 as time grows.
		float xScroll = (amt*(100f+Time.time))%1;
		float yScroll = 0.0f;
		
		mMaterials[layer].SetTextureOffset("_MainTex",new Vector2(xScroll, yScroll));
	}
}
