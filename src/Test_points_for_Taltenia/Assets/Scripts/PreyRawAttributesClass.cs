/*
 * Holds one set of prey attribute modifiers: scale factors starting at 1 and additive offsets
 * starting at 0. CombineWith folds another set into this one, so several effects can be merged
 * into a single result.
 */
using UnityEngine;

public class PreyRawAttributesClass
{
	//behavior attributes
	public float distance_detect;
	public float distance_fatal;
	public float speed_normal;
	public float speed_fast;
	public float speed_fastest;
	public float acceleration;
	public float turn_cooldown;
	public float turn_rate;
	public float edible;
	
	//modification attributes
	public float distance_detect_add;
	public float distance_fatal_add;
	public float speed_normal_add;
	public float speed_fast_add;
	public float speed_fastest_add;
	public float acceleration_add;
	public float turn_cooldown_add;
	public float turn_rate_add;
	public float edible_add;

	//the effect expiry time
	public uint expiry;

	public uint unique_id;

	/// <summary>
	/// Optional callback with its own data object, stored alongside the modifier set.
	/// </summary>
	public delegate void RemoveCallbackDelegate(object data);
	public RemoveCallbackDelegate removeCallback;
	public object removeCallbackData;
	
	public PreyRawAttributesClass ()
	{
		Reset();
	}
	
	/// <summary>
	/// A factor of 1 and an add of 0 leave an attribute unchanged, so a reset set has no effect
	/// when combined.
	/// </summary>
	public void Reset()
	{
		//a 100% = 1, 0% = 0 valued properties
		//behavior attributes
		distance_detect = 1;
		distance_fatal = 1;
		speed_normal = 1;
		speed_fast = 1;
		speed_fastest = 1;
		acceleration = 1;
		turn_cooldown = 1;
		turn_rate = 1;
		edible = 1;

		//modification attributes
		distance_detect_add = 0;
		distance_fatal_add = 0;
		speed_normal_add = 0;
		speed_fast_add = 0;
		speed_fastest_add = 0;
		acceleration_add = 0;
		turn_cooldown_add = 0;
		turn_rate_add = 0;
		edible_add = 0;
	}
	
	/// <summary>
	/// Factors multiply and adds sum, so the order of combining does not matter. For example,
	/// speed_fast factors 1.5 and 0.5 give 0.75, and speed_fast_add values 10 and -4 give 6.
	/// Combining into a freshly reset set copies the other set's values.
	/// </summary>
	public void CombineWith(PreyRawAttributesClass inValue)
	{
		distance_detect *= inValue.distance_detect;
		distance_fatal *= inValue.distance_fatal;
		speed_normal *= inValue.speed_normal;
		speed_fast *= inValue.speed_fast;
		speed_fastest *= inValue.speed_fastest;
		acceleration *= inValue.acceleration;
		turn_cooldown *= inValue.turn_cooldown;
		turn_rate *= inValue.turn_rate;
		edible *= inValue.edible;
		
		distance_detect_add += inValue.distance_detect_add;
		distance_fatal_add += inValue.distance_fatal_add;
		speed_normal_add += inValue.speed_normal_add;
		speed_fast_add += inValue.speed_fast_add;
		speed_fastest_add += inValue.speed_fastest_add;
		acceleration_add += inValue.acceleration_add;
		turn_cooldown_add += inValue.turn_cooldown_add;
		turn_rate_add += inValue.turn_rate_add;
		edible_add += inValue.edible_add;
	}
}
