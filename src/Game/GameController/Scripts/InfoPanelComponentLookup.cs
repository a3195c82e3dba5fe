/*
 * Holds a panel's UI references, which InfoPanelClass.Initialise reads.
 */
using UnityEngine;
using UnityEngine.UI;

public class InfoPanelComponentLookupClass : MonoBehaviour 
{
	public Image background;
	public Text title;
	public Text description;
	
	public Image Icon;
	public Image taskArrow;
	
}
