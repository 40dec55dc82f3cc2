using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// Previews the platform type in the editor by applying the matching material and showing or hiding
/// the grass dressing every editor update. In play mode the component removes itself at start.
/// </summary>
[ExecuteInEditMode]
public class PlatformTypeHandler : MonoBehaviour {
	public enum Type {
		Grass,
		Rock
	}
	[SerializeField]
	public Type PlatformType;
	public GameObject GrassDressing;
	public List<Material> Materials;
	void Start () {
		if (Application.isPlaying)
			Destroy (this);
	}
	
	void Update () {
		ChangePlatformType();
	}
	
	void ChangePlatformType () {
		switch(PlatformType) {
		case Type.Grass:
			// Materials must hold at least two entries: grass at index 0 and rock at index 1.
			gameObject.GetComponent<Renderer>().material = Materials[0];
			GrassDressing.SetActive (true);
			break;
		case Type.Rock:
			gameObject.GetComponent<Renderer>().material = Materials[1];
			GrassDressing.SetActive (false);
			break;
		}
	}
}
