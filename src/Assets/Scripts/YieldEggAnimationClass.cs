/*
 * Wraps a prefab-built Animation whose two private step methods raise the mid and end events. Make
 * fills the private fields, so instances should come from it, and it leaves them stopped and
 * unparented until Play.
 */
using UnityEngine;
using System;

[RequireComponent(typeof(AnimationAddOn))]

public class YieldEggAnimationClass : MonoBehaviour
{
	public event EventHandler radialMidPoint;
	public event EventHandler radialEndPoint;

	private Animation _animation;
	private EasyMonoBehaviour _easy;
	
	public static YieldEggAnimationClass Make(EventHandler mid, EventHandler end) {
		YieldEggAnimationClass result = PrefabInstantiator.Obj.MakeYieldEgg().GetComponent<YieldEggAnimationClass>();
		result._animation = result.GetComponent<Animation>();
		result._easy = result.gameObject.AddComponent<EasyMonoBehaviour>();
		
		if (mid != null) {
			result.radialMidPoint += mid;
		}
		if (end != null) {
			result.radialEndPoint += end;
		}
		
		// Stopped so nothing runs before the caller calls Play.
		result._animation.Stop();
		
		result.transform.SetParent(null);
		
		return result;
	}
	
	private void RadialStartComplete() {
		if (radialMidPoint != null) {
			radialMidPoint(this, EventArgs.Empty);
		}
	}
	
	private void RadialMidComplete() {
		if (radialEndPoint != null) {
			radialEndPoint(this, EventArgs.Empty);
		}
	}
	
	public bool Play() {
		return _animation.Play();
	}
	
	public bool IsPlaying {
		get {
			// A zero speed counts as not playing even while the clip is active.
			return _animation.isPlaying && Speed != 0;
		}
	}

	public EasyMonoBehaviour Easy {
		get {
			return _easy;
		}
	}
	
	public float Speed {
		get {
			// Looks up the state by the default clip's name, so this throws when no clip is set.
			return _animation[_animation.clip.name].speed;
		}
		set {
			_animation[_animation.clip.name].speed = value;
		}
	}
	
	public float Time {
		get {
			return _animation[_animation.clip.name].time;
		}
		set {
			_animation[_animation.clip.name].time = value;
		}
	}
}
