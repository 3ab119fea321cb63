/*
 * Passes QTE start and finish notifications on to listeners. Each assignment to the write-only
 * onStart or onFinish properties appends one more listener. Start listeners all run at once,
 * either immediately or together after startEventDelay. Each finish listener gets the success flag
 * and progress, delayed by successEventDelay, by failureEventDelay, or by the action's remaining
 * time when resultAtEventEnd is set. Delayed calls run as coroutines on this component.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class QteCallbacks : MonoBehaviour {
	List< System.Action<QteAction> > _onStart = new List< System.Action<QteAction> >();
	List< System.Action<QteAction, bool, float> > _onFinish = new List< System.Action<QteAction, bool, float> >();
	
	public System.Action<QteAction> onStart {
		set {_onStart.Add(value);}
	}
	public System.Action<QteAction, bool, float> onFinish {
		set {_onFinish.Add(value);}
	}
	public bool resultAtEventEnd;
	public float startEventDelay;
	public float successEventDelay;
	public float failureEventDelay;
	
	public void OnStart(QteAction sender) {
		if(_onStart.Count == 0)
			return;
		
		float delay = startEventDelay;
		// A delay at or below float.Epsilon runs synchronously, before OnStart returns.
		if(delay <= float.Epsilon) {
			foreach(var act in _onStart)
				act(sender);
		}
		else
			StartCoroutine(CallStart(sender, delay));
	}
	
	void DoAction(System.Action<QteAction, bool, float> act, QteAction sender,
		bool state, float timeout, float progress) {
		if(act == null)
			return;
		// A negative UntilEnd, for an action already past its end, also lands here and fires at
		// once.
		if(timeout <= float.Epsilon) {
			act(sender, state, progress);
		}
		else
			StartCoroutine(CallResult(act, sender, state, timeout, progress));
	}
	
	IEnumerator CallResult(System.Action<QteAction, bool, float> act, QteAction sender,
		bool state, float timeout, float progress) {
		yield return new WaitForSeconds(timeout);
		act(sender, state, progress);
	}
	
	IEnumerator CallStart(QteAction sender, float timeout) {
		yield return new WaitForSeconds(timeout);
		foreach(var act in _onStart)
			act(sender);
	}
	
	public void OnFinish(QteAction sender, QteAction.State s, float progress) {
		if(_onFinish.Count == 0)
			return;
		if(s == QteAction.State.Success) {
			float delay = resultAtEventEnd ? sender.UntilEnd : successEventDelay;
			foreach(var act in _onFinish)
				DoAction(act, sender, true, delay, progress);
		}
		else {
			float delay = resultAtEventEnd ? sender.UntilEnd : failureEventDelay;
			foreach(var act in _onFinish)
				DoAction(act, sender, false, delay, progress);
		}
	}
}
