/*
 * A prey type that adds nothing to PreyBaseClass: its Start is empty and its Initialise only calls
 * the base.
 */
using SimpleJSON;

public class PreyTriangleClass : PreyBaseClass
{
// ==========================
// Intialisation Functions
// ==========================
	private void Start()
	{
	}

	public override void Initialise(PondClass inPond, int inType, JSONNode inData)
	{
		base.Initialise(inPond, inType, inData);
	}
}
