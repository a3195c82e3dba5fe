/*
 * Tadpole prey drawn at 0.9 scale. It reapplies the shared InitialBehavior setting on each
 * run-time reset, and its swim animation speed follows the status.
 */
using SimpleJSON;

public class PreyTadpoleClass : PreyBaseClass
{
// ==========================
// Intialisation Functions
// ==========================
	public override void Initialise(PondClass inPond, int inType, JSONNode inData)
	{
		base.Initialise(inPond, inType, inData);
		scaleX = scaleY = 0.9f;
	}

	protected override void RunTimeReset()
	{
		base.RunTimeReset();
		
		// Reset Behavior
		InitialBehavior(5.24646f);
	}
	
// ==========================
// Rendering
// ==========================
	public override void FrameRender()
	{
		// Status 0 plays at normal rate, status 1 at speed_fast/speed_normal, and any higher
		// status at speed_fastest/speed_normal; for example, 120/80 gives 1.5.
		if(_animation != null)
		{
			if (_status == 0) 
				_animation["TadpoleAnimation"].speed = 1.0f;
			else if (_status == 1)
				_animation["TadpoleAnimation"].speed = _attributes.speed_fast/_attributes.speed_normal;
			else
				_animation["TadpoleAnimation"].speed = _attributes.speed_fastest/_attributes.speed_normal;
		}
		base.FrameRender();
	}
}
