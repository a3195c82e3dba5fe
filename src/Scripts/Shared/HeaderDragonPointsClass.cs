/*
 * Shows the player's dragon points in a text label: Initialise subscribes to the points-update and
 * data-loaded events and fills the label at once, and UpdateValue can set any number directly.
 */
using UnityEngine;
using UnityEngine.UI;

public class HeaderDragonPointsClass : MonoBehaviour 
{
	[SerializeField]
	private Text _label;

	// Use this for initialization
	public void Initialise()
	{
		GameClass.Obj.GameData.EVENT_DRAGON_POINTS_UPDATE +=  DragonPointsUpdateHandler;
		GameClass.Obj.GameData.EVENT_DATA_LOADED +=  DragonPointsUpdateHandler;
        DragonPointsUpdateHandler(this, null);
    }
	
	public void UpdateValue(int inValue)
	{
		_label.text = inValue.ToString();
	}

	private void DragonPointsUpdateHandler(object sender, System.EventArgs e)
	{
        _label.text = GameClass.Obj.GameData.DragonPoints.ToString();
	}
}
