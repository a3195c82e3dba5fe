using UnityEngine;

// this class is passed to event listeners of the onGiveRewards event. It has all the differnet
// use cases for rewards wrapped into a single object for the event listeners to confirm/unbox
// the values they are interested in
public class DataRewardClass
{
	/// <summary>
	/// Listeners read only the fields that apply. The rest keep defaults: null, 0, false or
	/// transparent black.
	/// </summary>
	public string Type;
	public int PatternIndex;
	public bool IsRare;

	public Sprite DragonTexture; 		// ascension reward
	public Color BaseColor; 			// ascension reward
	public Color PatternColor; 			// ascension reward
	public CutsceneAscensionClass Cutscene; // ascension reward
}
