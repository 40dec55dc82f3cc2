/*
 * Measures the frame rate once after start and shows it as a two-digit average. Each sample covers
 * `frequency` seconds and is clamped to between 0 and 60. Sampling continues for five seconds, so
 * the default 0.5 gives ten samples.
 */
using UnityEngine;
using System.Collections;
using TMPro;

public class FPS : MonoBehaviour {

	public int FramesPerSec { get; protected set; }
	public TextMeshProUGUI DisplayTxt;
	public float frequency = 0.5f;

	void Start () {
		DisplayTxt.text = string.Empty;
		StartCoroutine(FPSRoutine());
	}

	private IEnumerator FPSRoutine() {
		float checkTime = 5f;
		int total = 0;
		int sample = 0;
		var wait = new WaitForSeconds(frequency);
		while (checkTime > 0) {
			int lastFrameCount = Time.frameCount;
			float lastTime = Time.realtimeSinceStartup;
			yield return wait;
			float timeSpan = Time.realtimeSinceStartup - lastTime;
			int frameCount = Time.frameCount - lastFrameCount;
			// For example, 28 frames in 0.5 seconds gives 56.
			FramesPerSec = Mathf.Clamp(Mathf.RoundToInt(frameCount / timeSpan), 0, 60);

			// calculate
			total += FramesPerSec;
			sample++;
			checkTime -= frequency;
		}
		// Integer division drops the fraction of the average.
		total /= sample;
		DisplayTxt.text = total.ToString("00");
	}
}
