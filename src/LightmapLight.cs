/*
 * Marks the attached light as already baked into lightmaps.
 */
using UnityEngine;

public class LightmapLight : MonoBehaviour {

	void Awake() {
		GetComponent<Light>().alreadyLightmapped = true;
	}
}
