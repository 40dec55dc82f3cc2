/*
 * Drifts two sets of cloud objects leftward every frame, each set at its own per-frame speed, and
 * recycles any cloud that passes the End marker. Recycling sends it back to the start marker's x
 * at a random height, so a fixed pool of clouds loops forever.
 */
using UnityEngine;
using System.Collections.Generic;

public class CloudController : MonoBehaviour {
	public float	Plane1_Speed = 0.1f;
	public float	Plane2_Speed = 0.05f;
	public Transform Start_Min;
	public Transform Start_Max;
	public Transform End;
	public List<GameObject> Plane1;
	public List<GameObject> Plane2;

	Vector3 temp;

	void Update () {
		for (int i = 0; i < Plane1.Count; i++) {
			temp = Plane1 [i].transform.position;
			temp.x -= Plane1_Speed;
			// Respawn only replaces x and y, so the cloud keeps its own depth.
			if (temp.x < End.position.x) {
				temp = Respawn (temp);
			}

			Plane1 [i].transform.position = temp;
		}

		for (int i = 0; i < Plane2.Count; i++) {
			temp = Plane2 [i].transform.position;
			temp.x -= Plane2_Speed;
			if (temp.x < End.position.x) {
				temp = Respawn (temp);
			}

			Plane2 [i].transform.position = temp;
		}
	}

	Vector3 Respawn (Vector3 pos) {
		pos.x = Start_Min.position.x;
		// The float overload of Random.Range includes both bounds, so the height is anywhere
		// between the two markers.
		pos.y = Random.Range (Start_Min.position.y, Start_Max.position.y);

		return pos;
	}
}
