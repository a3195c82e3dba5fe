/*
 * Drives the pufferfish's swelling cycle from animation-completion callbacks. Each finished clip
 * picks the next one from _status. Status 2 turns a finished small swim into growth and makes the
 * fish inedible. Statuses 1 and 2 keep the big swim looping. Any other status shrinks the fish
 * back, and edibility returns once shrinking ends.
 */
using UnityEngine;
using SimpleJSON;
using lib.utils;

public class PreyPufferClass : PreyBaseClass
{
	public PreyPufferClass() : base()
	{}

	public override void Initialise(PondClass inPond, int inType, JSONNode inData)
	{
		base.Initialise (inPond, inType, inData);
		_ableToChangeDirectionInDanger = true;
	}
	
	protected override void RunTimeReset()
	{
		base.RunTimeReset();
		InitialBehavior (5.0265484f);
	}
	
	/// <summary>
	/// Receives clip names without the "Pufferfish_" prefix.
	/// </summary>
	public void AnimationCompleteCallback(string inAnimationName)
	{
		if (inAnimationName == "Small_Swim")
		{
			if (_status == 2)
			{
				_animation.Play ("Pufferfish_Small_To_Big");
				MakeMeEdible (false);
			}
			else
				_animation.Play ("Pufferfish_Small_Swim");
		}
		else if (inAnimationName == "Big_Swim")
		{
			if (_status == 2 || _status == 1)
				_animation.Play ("Pufferfish_Big_Swim");
			else
				_animation.Play ("Pufferfish_Big_To_Small");
		}
		else if (inAnimationName == "Small_To_Big")
		{
			_animation.Play ("Pufferfish_Big_Swim");
		}
		else if (inAnimationName == "Big_To_Small")
		{
			_animation.Play ("Pufferfish_Small_Swim");
			MakeMeEdible (true);
		}
	}
}
