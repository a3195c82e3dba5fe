/*
 * A prey type that applies the shared InitialBehavior setting once at initialisation, not on each
 * reset.
 */
using SimpleJSON;

public class PreyTauntClass : PreyBaseClass
{
// ==========================
// Intialisation Functions
// ==========================
	public override void Initialise(PondClass inPond, int inType, JSONNode inData)
	{
		base.Initialise(inPond, inType, inData);
		
		// Reset Behavior
		InitialBehavior(5.24646f);
	}
}
