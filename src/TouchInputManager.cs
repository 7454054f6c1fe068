/*
 * Turns the first screen touch each frame into grab, move and release events for subjects of the
 * current stage. It also raises a separate event when a touch ends over the last stage's ultimate
 * being. Two dictionaries keyed by fingerId hold the subject a finger grabbed and a timer value
 * for it; a grab adds to both, and a release or a destroyed subject removes from both. Input is
 * handled only while isActive is true, and Awake stores the instance in the static i.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System.Linq;


public class TouchInputManager : MonoBehaviour {
	public bool isActive = false;
	private Dictionary<int, Subject> SubjectPerTouch;
	private Dictionary<int, float> TouchTimer;
	public static TouchInputManager i;
	private float TouchLogTimer = 0;
	private float timeoutTime = 1.5f;
	
	void Awake () {
		i = this;
	}
	
	void Start () {
		SubjectPerTouch = new Dictionary<int, Subject>();
		TouchTimer = new Dictionary<int, float>();
	}

	void Update () {
		
		TouchLogTimer += Time.deltaTime;
		// Only touch index 0 is processed; other simultaneous fingers are ignored.
		if ((Input.touchCount < 1) || (!isActive))
			return;
		ProcessTouch(Input.GetTouch(0));
		
	}
	
	void TouchLog(Touch t, Subject oldTouchSubject, Subject newTouchSubject) {
		// Logs at most once per second, whatever the touch rate.
		if (TouchLogTimer < 1.0f)
			return;
		TouchLogTimer = 0;
		string s = "Touch phase: " + t.phase.ToString() + ", newTouch?" + newTouchSubject + ", OldTouch?" + oldTouchSubject + " totalTPS:";
		foreach (KeyValuePair<int,Subject> p in SubjectPerTouch) {
			s += "[" + p.Key + "," + p.Value + "]";	
		}
		Debug.Log(s);
	}
	
	void ProcessTouch(Touch t) {
		
		// The held subject is read before the Began branch adds one, so a grab frame never also
		// raises a move for that subject.
		Subject CurrTouchingSubj = CurrentlyTouchingSubject(t);
		Subject newTouchSubj = CheckIfTouching(t);
		Vector2 touchPoint = Camera.main.ScreenToWorldPoint(t.position);
		TouchLog(t, CurrTouchingSubj, newTouchSubj);
		// The ContainsKey guard keeps Dictionary.Add from throwing when a Began arrives for a
		// finger that is already tracked.
		if ((newTouchSubj) && (t.phase == TouchPhase.Began) && (!SubjectPerTouch.ContainsKey(t.fingerId))) {
			SubjectPerTouch.Add(t.fingerId, newTouchSubj);
			TouchTimer.Add(t.fingerId, 0);
			
			EventManager.RaiseGrabSubject(newTouchSubj, touchPoint);
		}
		if ((CurrTouchingSubj) && ((t.phase == TouchPhase.Moved) || (t.phase == TouchPhase.Stationary))) {
			EventManager.RaiseMoveSubject(CurrTouchingSubj, touchPoint);
		}
		if ((CurrTouchingSubj) && ((t.phase == TouchPhase.Ended) || (t.phase == TouchPhase.Canceled))) {
			EventManager.RaiseReleaseSubject(CurrTouchingSubj, touchPoint);
			
			if (SubjectPerTouch.ContainsKey(t.fingerId))
				SubjectPerTouch.Remove(t.fingerId);
			if (TouchTimer.ContainsKey(t.fingerId)) 
				TouchTimer.Remove(t.fingerId);
		}
		// This check runs on every ended or cancelled touch, whether or not a subject was held.
		if ((t.phase == TouchPhase.Ended) || (t.phase == TouchPhase.Canceled))
		{
			if (isTouchingUltimateBeing(t))
			{
				EventManager.RaiseTouchUltimateBeing();
				Debug.Log("Touched ultimate being");
			}
		}
		RemoveNullTouches();
	}
	
	/// <summary>
	/// A Unity object destroyed while held compares equal to null. Keys are gathered first because
	/// removing from a Dictionary while enumerating it throws.
	/// </summary>
	void RemoveNullTouches() {
		List<int> RemoveList = new List<int>();
		foreach (KeyValuePair<int,Subject> p in SubjectPerTouch) {
			if (p.Value == null)
				RemoveList.Add(p.Key);
		}
		foreach (int i in RemoveList) {
			SubjectPerTouch.Remove(i);
			TouchTimer.Remove(i);
		}
	}
	
	void ProcessRemainingTouches() {
		for (int i = 1; i < Input.touches.Length; i++) {
			Touch t = Input.touches[i];
			Vector2 touchPoint = Camera.main.ScreenToWorldPoint(t.position);
			Subject CurrTouchingSubj = CurrentlyTouchingSubject(t);
			
			if (CurrTouchingSubj) {
				EventManager.RaiseReleaseSubject(CurrTouchingSubj, touchPoint);
			}
			if (SubjectPerTouch.ContainsKey(t.fingerId))
				SubjectPerTouch.Remove(t.fingerId);
			if (TouchTimer.ContainsKey(t.fingerId)) 
				TouchTimer.Remove(t.fingerId);
			
		}
	}
	

	IEnumerator SetSubjColorForTime(Subject value, float s) {
		yield return new WaitForSeconds(s);
	}

	void RemoveTimedOutTouches() {
		List<int> RemoveList = new List<int>();
		//Add timed out touches to removelist
		foreach (KeyValuePair<int,float> p in TouchTimer) {
			if (p.Value > timeoutTime) {
				RemoveList.Add(p.Key);
			}
		}
		//actually dispose of timed out touches.
		foreach (int i in RemoveList) {
			TouchTimer.Remove(i);
			SubjectPerTouch.Remove(i);
		}
		
	}
	
	private Subject CurrentlyTouchingSubject(Touch t) {
		if (SubjectPerTouch.ContainsKey(t.fingerId))
			return SubjectPerTouch[t.fingerId];
		return null;
	}
	
	static Subject CheckIfTouching(Touch t) {
		
		var subjects = TTUSingleton<StageController>.Instance.GetCurrentStage().GetSubjects();
		
		Vector2 touchWorldPosition = Camera.main.ScreenToWorldPoint(t.position);
		// touchedSubjects is a lazy query, so the OverlapPoint filter runs again for Any, Max and
		// FirstOrDefault.
		var touchedSubjects = subjects.Where(s => s.collider2D.OverlapPoint(touchWorldPosition));
		
		// Any is checked first because Max throws on an empty sequence.
		if (touchedSubjects == null || !touchedSubjects.Any()) return null;
		
		// The highest sortingOrder is the sprite drawn on top; on a tie, the first matching
		// subject in stage order wins.
		var closestTouch = touchedSubjects.Max(s => s.GetSprite().sortingOrder);
		return touchedSubjects.FirstOrDefault(s => s.GetSprite().sortingOrder == closestTouch);
	}
	
	private bool isTouchingUltimateBeing(Touch t)
	{
		// Outside the last stage this returns false before reading the stages list.
		if (!StageController.isLastStage) return false;
		
		var touchWorldPosition = Camera.main.ScreenToWorldPoint(t.position);
		
		var stages = TTUSingleton<StageController>.Instance.stages;
		// The ultimate being is taken from the final entry of stages.
		var ultiStage = stages[stages.Count - 1];
		
		if (ultiStage.ultimateBeing.collider2D.OverlapPoint(touchWorldPosition))
		{
			return true;
		}
		return false;
	}
}
