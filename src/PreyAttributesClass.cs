/*
 * Gives a prey's effective movement, detection and edibility values. Each property multiplies the
 * stored raw attribute by the matching field of the effects' combined multiplier; e.g. a raw
 * speed_normal of 2 with a combined factor of 1.5 reads as 3.
 */
using UnityEngine;

public class PreyAttributesClass
{
	/// <summary>
	/// Every derived property reads through both references on each call, so RawAttributes and
	/// Effects must be set before any of them is read.
	/// </summary>
	private PreyRawAttributesClass _rawAttributes;
	private EffectsClass _effects;
    
	public void Start()
	{

	}

	public PreyRawAttributesClass RawAttributes
	{
		get
		{
			return _rawAttributes;
		}
		set
		{
			_rawAttributes = value;
		}
	}

	public EffectsClass Effects
	{
		get
		{
			return _effects;
		}
		set
		{
			_effects = value;
		}
	}

	public float distance_detect
	{
		// Nothing is cached: each read recomputes the product, so a change to the raw values or
		// the combined effect shows up on the next read.
		get { return _rawAttributes.distance_detect * _effects.CombinedEffect.distance_detect; }
	}
    
	public float distance_fatal
	{
		get { return _rawAttributes.distance_fatal * _effects.CombinedEffect.distance_fatal; }
	}

	public float speed_normal
	{
		get { return _rawAttributes.speed_normal * _effects.CombinedEffect.speed_normal; }
	}
    
	public float speed_fast
	{
		get { return _rawAttributes.speed_fast * _effects.CombinedEffect.speed_fast; }
	}
    
	public float speed_fastest
	{
		get { return _rawAttributes.speed_fastest * _effects.CombinedEffect.speed_fastest; }
	}
    
	public float acceleration
	{
		get { return _rawAttributes.acceleration * _effects.CombinedEffect.acceleration; }
	}

	public float turn_cooldown
	{
		get { return _rawAttributes.turn_cooldown * _effects.CombinedEffect.turn_cooldown; }
	}

	public float turn_rate
	{
		get { return _rawAttributes.turn_rate * _effects.CombinedEffect.turn_rate; }
	}

	public float edible
	{
		get { return _rawAttributes.edible * _effects.CombinedEffect.edible; }
	}
}
