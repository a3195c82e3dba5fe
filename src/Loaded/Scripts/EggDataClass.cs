/*
 * Holds one egg's id, its server creation time and its two parents' genetics, parsed from strings.
 * From these it works out the incubation length, using each parent's skin pattern index and the
 * pond config. The other timing properties build on that value in a chain: ServerHatchTime adds it
 * to the creation time, ClientSecondsRemainingUntilHatch subtracts the current server time, and
 * HatchNowCost prices the remaining seconds from the item config. PercentageOfIncubationComplete
 * reports progress as a fraction from 0 to 1.
 */
using UnityEngine;
using SimpleJSON;
using lib.locale;


public class EggDataClass
{
	private int _egid;
	private GeneticsClass _triggerFish;
	private GeneticsClass _partner;
	private int _created;

	public EggDataClass( int inEgid = 0, string inTriggerFishData = null, string inPartnerData = null, int inCreated = 0)
	{
		_egid = inEgid;
		
		// A null or empty parent string leaves that parent null, and IncubationSeconds then
		// reports an error and falls back to 72 hours.
		if(inTriggerFishData == null || inTriggerFishData == string.Empty)
		{
			_triggerFish = null;
		} else
		{
			_triggerFish = new GeneticsClass();
			_triggerFish.InitialiseFromString( inTriggerFishData );
		}

		if(inPartnerData == null || inPartnerData == string.Empty)
		{
			_partner = null;
		} else
		{
			_partner = new GeneticsClass();
			_partner.InitialiseFromString( inPartnerData );
		}

		_created = inCreated;
	}

	public int Egid
	{
		get
		{
			return _egid;
		}
	}

	public int Created
	{
		get
		{
			return _created;
		}
	}

	public int IncubationSeconds
	{
		get
		{
			// An Egid of -1 always incubates in 10 seconds, and it is checked before the parents,
			// so it needs no genetics.
			if(_egid == -1)
			{
				return 10;
			}

			if(_triggerFish == null)
			{
				GameClass.HandleError("get IncubationSeconds: _triggerFish == null", false);
			} else if(_partner == null)
			{
				GameClass.HandleError("get IncubationSeconds: _partner == null", false);
			} else
			{
				int parent1PatternIndex = _triggerFish.SkinPatternIndex;
				int parent2PatternIndex = _partner.SkinPatternIndex;
				float parent1PatternIncubationHours = 0.08f;
				float parent2PatternIncubationHours = 0.08f;

				// The pattern hour table is read from PondData again on every access.
				SimpleJSON.JSONArray patternIncubationHoursArray = GameClass.Obj.PondData["patternIncubationHours"].AsArray;
				float[] cachedPatternIncubationHoursArray = new float[patternIncubationHoursArray.Count];
				for(int i = 0; i < cachedPatternIncubationHoursArray.Length; i++)
				{
					cachedPatternIncubationHoursArray[i] = patternIncubationHoursArray[i].AsFloat;
				}

				int patternsCount = cachedPatternIncubationHoursArray.Length;
				// Indices past the table extend from its last entry by a fixed increment, e.g.
				// with 4 entries and index 6, hours = table[3] + increment × 3.
				if(parent1PatternIndex < patternsCount)
				{
					parent1PatternIncubationHours = cachedPatternIncubationHoursArray[parent1PatternIndex];
				} else
				{
					parent1PatternIncubationHours = cachedPatternIncubationHoursArray[patternsCount - 1] + (float)(GameClass.Obj.PondData["patternIncubationIncrementHours"].AsFloat) * (parent1PatternIndex - (patternsCount - 1));
				}
				
				if(parent2PatternIndex < patternsCount)
				{
					parent2PatternIncubationHours = cachedPatternIncubationHoursArray[parent2PatternIndex];
				} else
				{
					parent2PatternIncubationHours =  cachedPatternIncubationHoursArray[patternsCount - 1] + (float)(GameClass.Obj.PondData["patternIncubationIncrementHours"].AsFloat) * (parent2PatternIndex - (patternsCount - 1));
				}
				
				// Each parent is capped on its own before the two are averaged.
				float maxIncubationHours = (float)(GameClass.Obj.PondData["patternIncubationMaxHours"].AsFloat);
				if(parent1PatternIncubationHours > maxIncubationHours)
				{
					parent1PatternIncubationHours = maxIncubationHours;
				}

				if(parent2PatternIncubationHours > maxIncubationHours)
				{
					parent2PatternIncubationHours = maxIncubationHours;
				}

				// The parents' hours are averaged and turned into whole seconds, e.g. 2 h and 3 h
				// give 2.5 × 3600 = 9000.
				return (int)((parent1PatternIncubationHours + parent2PatternIncubationHours) / 2f * 60 * 60);
			}

			return 72 * 60 * 60; // 72 hours
		}
	}

	public int HatchNowCost
	{
		get
		{
			// The +1 makes zero seconds remaining still cost one interval: with a 60 s interval,
			// 120 s left gives ceil(121/60) = 3 intervals.
			float secondsRemaining = ClientSecondsRemainingUntilHatch + 1;
			float seconds = GameClass.Obj.ItemData["Hatch_intervalSeconds"].AsFloat;
			int hour = GameClass.Obj.ItemData["Hatch_costPerInterval"].AsInt;
			
			return Mathf.CeilToInt(secondsRemaining / seconds) * hour;
		}
	}

	/// <summary>
	/// The server hatch time.
	/// </summary>
	/// <returns> The created seconds + time to hatch </returns>
	public int ServerHatchTime
	{
		get
		{
			return _created + IncubationSeconds;
		}
	}

	public int ClientSecondsRemainingUntilHatch
	{
		get
		{
			int me = ServerHatchTime;
			int now = GameClass.Obj.ServerTimeNow;
			// This turns negative once the hatch time has passed.
			int diff = me - now;
			return diff;
		}
	}

	public float PercentageOfIncubationComplete
	{
		get
		{
			// Seconds since creation are estimated from the server time at game start plus local
			// elapsed time, so progress advances between server updates.
			float factor = GameClass.Obj.ServerTimeAtGameStart - _created + GameClass.Obj.ElapsedTimeInSecondsSinceGameStart;
			float complete = factor / IncubationSeconds;
			
			// The clamp holds the result in 0 to 1 even when the estimate runs past the hatch
			// time.
			complete = Mathf.Clamp01(complete); // might be a second out
			return complete;
		}
	}

	public string SVR_triggerFishData
	{
		get
		{
			return _triggerFish.ToFullString();
		}

		set
		{
			_triggerFish = GeneticsClass.MakeFromString( value ); 
		}
	}

	public string SVR_partnerData
	{
		get
		{
			return _partner.ToFullString();
		}

		set
		{
			_partner = GeneticsClass.MakeFromString( value ); 
		}
	}


}
