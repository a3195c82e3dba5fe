/*
 * Keeps the list of active attribute effects and a single CombinedEffect that Refresh rebuilds
 * from them. Adds, removals and expiries that change the list each call Refresh. Effects with a
 * nonzero unique_id do not stack: adding one again only extends the existing entry's expiry.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using Holoville.HOTween;

public class EffectsClass
{
	private List<PreyRawAttributesClass> _effects;
	public PreyRawAttributesClass CombinedEffect;

	public const uint UNIQUE_SPEED_BOOST = 1;
	public const uint UNIQUE_AGILIY_BOOST = 2;

	public EffectsClass()
	{
		_effects = new List<PreyRawAttributesClass>();
		CombinedEffect = new PreyRawAttributesClass();
	}

	public void AddEffect( PreyRawAttributesClass inNewEffect )
	{
		bool makeNewEffect = true;
		// A matching unique_id means no new entry and no Refresh; the existing entry keeps the
		// later of the two expiries.
		if( inNewEffect.unique_id != 0 )
		{
			foreach( PreyRawAttributesClass eff in _effects )
			{
				if( eff.unique_id == inNewEffect.unique_id )
				{
					makeNewEffect = false;

					// New effect goes beyond existing effect's expiry? Update duration of existing effect then
					if( inNewEffect.expiry > eff.expiry )
					{
						eff.expiry = inNewEffect.expiry;
					}

					break;
				}
			}
		}
		if( makeNewEffect )
		{
			_effects.Add( inNewEffect );
			Refresh();
		}
	}

	public int FindIndexOfEffect( PreyRawAttributesClass inEffect )
	{
		int index = 0;
		foreach( PreyRawAttributesClass eff in _effects )
		{
			// Matches by Equals and returns the first match, or -1 when there is none.
			if( eff.Equals( inEffect ) )
			{
				return index;
			}
			index++;
		}
		return -1;
	}

	public void RemoveEffect( PreyRawAttributesClass inEffect )
	{
		int index = FindIndexOfEffect( inEffect );
		if( index >= 0 )
		{
			_effects.RemoveAt( index );
			// The callback runs after the effect has left the list but before the combined effect
			// is rebuilt.
			if( inEffect.removeCallback != null )
			{
				inEffect.removeCallback( inEffect.removeCallbackData );
			}
			Refresh();
		}
	}

	/// <summary>
	/// Walks backward so RemoveAt does not skip entries. An expiry of 0 or less never expires; an
	/// expiry of 100 is removed on tick 100 or later.
	/// </summary>
	public void CheckEffectExpiry( int inCurrentUpdateTick)
	{
		bool anyExpired = false;
		for( int index = _effects.Count - 1; index >= 0; --index )
		{
			PreyRawAttributesClass eff = _effects[ index ];
			if( eff.expiry <= 0 )
				continue;

			if( eff.expiry <= inCurrentUpdateTick )
			{
				_effects.RemoveAt( index );
				if( eff.removeCallback != null )
				{
					eff.removeCallback( eff.removeCallbackData );
				}
				anyExpired = true;
			}
		}
		if( anyExpired )
		{
			Refresh();
		}
	}

	public void Refresh()
	{
		// Starts from a reset value and folds in every active effect.
		CombinedEffect.Reset();

		for( int i = _effects.Count - 1; i >= 0; --i )
		{
			CombinedEffect.CombineWith( _effects[ i ] );
		}
	}

	public bool HasEffect( PreyRawAttributesClass inValue )
	{
		return FindIndexOfEffect( inValue ) >= 0;
	}

	public bool Empty
	{
		get { return _effects.Count == 0; }
	}
}
