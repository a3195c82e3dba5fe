/*
 * A pond screen panel that owns the full-screen gauge, the info panel controller and the header
 * among its children, and hands them to other code through the static Obj. Showing or hiding the
 * screen also turns the pond itself on or off through PondClass.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using lib.utils;

public class ScreenPondClass : ScreenPanelBaseClass
{
	public static ScreenPondClass Obj;

    private FullScreenCircularGaugeClass _fullScreenCircularGauge;
    private InfoPanelControllerClass _infoPanelController;
    private ScreenPondHeaderClass _header;

    public override void SetActive(bool inActive)
    {
        Common.OutputAppendText("ScreenPondClass.cs::SetActive(" + inActive + "):Start");
        // Obj is first set on the first SetActive call, not on load, so it stays null until the
        // screen is first shown or hidden.
        if (Obj == null)
        {
            Obj = this;
        }
        base.SetActive(inActive);
        // The pond follows the screen's visibility both ways.
        PondClass.Obj.SetPondActive(inActive);
        Common.OutputAppendText("ScreenPondClass.cs::SetActive(" + inActive + "):End");
    }

    protected override void Initialise()
    {
        Common.OutputAppendText("ScreenPondClass.cs::Initialise:Start");
        base.Initialise();
        
		// The true argument finds the gauge even when it is inactive. It is then hidden until
		// needed.
		_fullScreenCircularGauge = GetComponentInChildren<FullScreenCircularGaugeClass>(true);
		_fullScreenCircularGauge.Initialise();
		_fullScreenCircularGauge.gameObject.SetActive(false);
		
		_infoPanelController = GetComponentInChildren<InfoPanelControllerClass>(true);
		_infoPanelController.Initialise();
		
		// Without includeInactive, only an active header is found. base.SetActive has already
		// activated this screen by the time Initialise runs.
		_header = GetComponentInChildren<ScreenPondHeaderClass>();
		_header.Initialise();
		Common.OutputAppendText("ScreenPondClass.cs::Initialise:End");
	}
	
	public FullScreenCircularGaugeClass FullScreenCircularGauge
	{
		get { return _fullScreenCircularGauge; }
	}
	
	public InfoPanelControllerClass InfoPanelController
	{
		get { return _infoPanelController; }
	}

	public ScreenPondHeaderClass header
	{
		get { return _header; }
	}
}
