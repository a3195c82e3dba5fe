/*
 * Keeps a list of tweens for each GameObject, filled by Tween's constructor when resumeOnEnable is
 * set. A tween is dropped when it completes or is deactivated, and every listed tween is restarted
 * whenever this component is enabled again.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class TweenComponent : MonoBehaviour
{
	private List<Tween> _tweens = new List<Tween>();
	public static void AddTween(EasyMonoBehaviour inTarget, Tween inTween)
	{
		var tweenComponent = inTarget.GetComponent<TweenComponent>();
		if(tweenComponent == null)
			tweenComponent = inTarget.gameObject.AddComponent<TweenComponent>() as TweenComponent;
		tweenComponent.AddTween(inTween);
	}

	// NOT STATIC
	private void AddTween(Tween inTween)
	{
		_tweens.Add(inTween);
		inTween.OnComplete += RemoveTween;
		inTween.OnDeactivate += RemoveTween;
	}
	
	private void RemoveTween(object sender, EventArgs e)
	{
		Tween tween = sender as Tween;
		tween.OnComplete -= RemoveTween;
		tween.OnDeactivate -= RemoveTween;

		_tweens.Remove(tween);
	}
	
	void OnEnable()
	{	
		// Walks backwards because a tween's first coroutine step runs inside Activate. That step
		// can complete the tween and remove it from the list mid-loop.
		for (int j = _tweens.Count - 1; j >= 0; j--)
		{
			_tweens[j].Activate();
		}
	}
}
