/*
 * An on-screen log panel built from static state, so any code can write to it through the static L
 * methods once a console has woken up. New entries go to the front of a list, and RefreshLogView
 * shows a ten-entry window of that list chosen by the scrollbar. Each name gets a random text
 * color and its own running counter. With LogSystem on, Unity's own log messages are sent through
 * the same path.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;
using System.Collections.Generic;
using TMPro;

public class DebugConsole : MonoBehaviour {
	public bool LogSystem = true;
	public GameObject LogObject;
	/// <summary>
	/// These are static and are set by whichever console wakes last.
	/// </summary>
	static TextMeshProUGUI mText;
	static Scrollbar mScrollCtr;

	static Dictionary<string, string> mColDic = new Dictionary<string, string>();
	static Dictionary<string, int> mCountDic = new Dictionary<string, int>();
	static List<string> mLogEntries = new List<string>();

	static float mCurScrollPos = 1f;
	Coroutine mTapTimer;
	bool mActive;

	void Awake() {
		mText = GetComponentInChildren<TextMeshProUGUI>();
		mScrollCtr = GetComponentInChildren<Scrollbar>();

		ClearLog();
		if(LogSystem)
			Application.logMessageReceived += HandleSystemLog;
		// Dragging the scrollbar moves the ten-entry window shown in the panel.
		mScrollCtr.onValueChanged.AddListener(HandleScrollBarMove);
		SetLogVisible( false);
	}

	void OnDestroy() {
		Application.logMessageReceived -= HandleSystemLog;
	}

	void ClearLog() {
		mText.text = string.Empty;
	}

	void SetLogVisible(bool on) {
		mActive = on;
		LogObject.SetActive(on);
	}

	void HandleSystemLog(string ls, string stackTrace, LogType type) {
		string[] st = stackTrace.Split('\n');
		// The caller's name is the text before the first colon on the second stack-trace line; a
		// trace with one line gives an empty name.
		string class_nm = st.Length > 1 ? st[1].Split(':')[0] : string.Empty;
		L(class_nm, type == LogType.Error ? ls.ToUpper() : ls);
	}

	void HandleScrollBarMove(float val) {
		mCurScrollPos = val;
		RefreshLogView();
	}

	/// <summary>
	/// The first tap only starts a 0.8 second window, and a tap inside that window flips
	/// visibility, so showing or hiding needs a double tap.
	/// </summary>
	public void ToggleLog() {
		if (mTapTimer == null)
			mTapTimer = StartCoroutine(StartTimer());
		else
			SetLogVisible( !mActive );
	}

	IEnumerator StartTimer() {
		yield return new WaitForSeconds (0.8f);
		mTapTimer = null;
	}

	static string ObjectColor(string s) {
		if (!mColDic.ContainsKey(s)) {
			// The random value is written in uppercase hex for the TextMeshPro color tag. The
			// counter for a name is created at the same moment so both dictionaries always hold
			// the same keys.
			mColDic.Add(s, Random.Range(0x7b3f9f, 0xffffff).ToString("X"));
			mCountDic.Add(s, 0);
		}
		return mColDic[s];
	}

	static void RefreshLogView() {
		// how many total?
		float total = (1-mCurScrollPos) * mLogEntries.Count;
		// how many max show; at the oldest end the last ten still show
		int first = Mathf.Clamp((int)total, 0, mLogEntries.Count > 10 ? mLogEntries.Count - 10 : 0);
		// Index 0 holds the newest entry, so a scroll value of 1 shows the newest ten. With 25
		// entries and a value of 0.4, total is 15, first is 15 and last is 25, which shows the
		// oldest ten. The handle size is then 10/25.
		int last = ( first+10>mLogEntries.Count ? mLogEntries.Count : first+10 );
		mText.text = string.Empty;
		for (int i=first; i<last; i++) {
			mText.text += mLogEntries[i];
		}
		mScrollCtr.size = 1;
		if (mLogEntries.Count > 10) {
			mScrollCtr.size = 10f / mLogEntries.Count;
		}
	}

	/// <param name="o">Object we are logging, unity or otherwise</param>
	/// <param name="entry">Message to log</param>
	public static void L(Object o, string entry) {
		L(o.name, entry);
	}

	public static void L(string s, string entry) {
		// Logging does nothing until a console has found its text component.
		if (!mText)
			return;

		// Let's color the object name
		string final = string.Empty;
		string col = ObjectColor(s);
		final = "<#" + col + ">" + mCountDic[s]+" ";
		final += "<b>" + s + "</b>: ";
		final += entry + "</color>" + "\n";
		// The number shown is the count before this entry, so a name's first line reads 0.
		mCountDic[s]++;
		mLogEntries.Insert(0, final);

		RefreshLogView();
	}
}
