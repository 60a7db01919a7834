/*
 * Counts a UI Text from one integer to another, one step per frame, through a chain of coroutines.
 * Two shared lists track which Text objects are animating and which runs should stop, so starting
 * a new count on a busy Text cancels a running one.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using DG.Tweening;

public class DGAnimation : DGSingleton<DGAnimation>
{
	private List<GameObject> _runningObjects;
	private List<GameObject> _killObjects;

	public override void Awake()
	{
		Init ();
	}

	public void Init()
	{
		_runningObjects = new List<GameObject> ();
		_killObjects = new List<GameObject> ();
	}

	public void AnimateNumberUGUI(UnityEngine.UI.Text text, int fromValue, int toValue, float duration, string format = "N0")
	{
		// Assumes 60 frames per second: 0 to 300 over 2 s gives 300/120 = 2 after truncation; a
		// nonzero gap smaller than the frame count truncates to 0 and becomes ±1.
		int 	stepValue = (int)((float)(toValue - fromValue) / (duration * 60.0f));
		if (stepValue == 0) {
			if (toValue > fromValue) {
				stepValue = 1;
			} else if (toValue < fromValue) {
				stepValue = -1;
			} else {
				return;
			}
		}

		// A busy Text is marked for killing and added again, so the first chain to see the mark
		// stops.
		if (_runningObjects.Contains (text.gameObject)) {
			_killObjects.Add(text.gameObject);
		}
		_runningObjects.Add (text.gameObject);

		StartCoroutine (_animateNumberUGUI (text, fromValue, toValue, stepValue, duration, format));
	}
	
	private IEnumerator _animateNumberUGUI(UnityEngine.UI.Text text, int fromValue, int toValue, int stepValue, float duration, string format)
	{
		// Waits one frame before every step.
		yield return 0;	 

		if (text) {
			if (_killObjects.Contains (text.gameObject)) {
				_killObjects.Remove(text.gameObject);
				_runningObjects.Remove (text.gameObject);
				yield break;
			}

			bool 	isFinish = false;
			int 	value = fromValue + stepValue;

			if (stepValue > 0) {
				if (value > toValue) {
					value = toValue;
					isFinish = true;
				}
			} else if (stepValue < 0) {
				if (value < toValue) {
					value = toValue;
					isFinish = true;
				}
			}
	
			text.text = value.ToString(format, Define.numFormat);

			if (isFinish) {
				_runningObjects.Remove(text.gameObject);
			} else {
				// Each step starts a fresh coroutine from the updated value instead of looping.
				StartCoroutine (_animateNumberUGUI(text, value, toValue, stepValue, duration, format));
			}
		}
	}
}
