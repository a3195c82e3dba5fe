/*
 * Shows a credits screen whose rich-text roll scrolls upward at a fixed speed each time the screen
 * is shown. Initialise fills the text, attaches a tween component to the text object and records
 * the starting height. SetActive(true) then puts the text back to that height and restarts the
 * linear tween, so every visit starts the roll from the same place. Initialise must run before the
 * first activation, because the tween and its component only exist after it.
 */
using lib.locale;
using static lib.utils.Common;
using lib.ui;
using UnityEngine;
using UnityEngine.UI;

public class ScreenCreditsClass : ScreenPanelBaseClass
{
	private Tween _textTween;
	private float _initY;

	private const float SCROLL_SPEED = 50.0f;

	[SerializeField]
	private Text _creditsScrollText;

	/// <summary>
	/// Rich-text credits shown in the scrolling Text. The long run of leading newlines puts empty
	/// space ahead of the first heading, so the roll opens on blank area.
	/// </summary>
	private const string CREDITS_STRING = "\n\n\n\n\n\n\n\n\n\n\n\n\n\n\n\n\n\n\n\n\n\n\n\n\n\n\n\n\n\n\n\n\n" +
		"<color='#ffffffff'>Founders</color>\n" +
		"Alex Morgan\n" +
		"Sam Rivera\n\n" +
		"<color='#ffffffff'>Programming</color>\n" +
		"Alex Morgan\n" +
		"Jordan Blake\n" +
		"Casey Lin\n" +
		"Robin Hale\n" +
		"Drew Park\n\n" +
		"<color='#ffffffff'>Art</color>\n" +
		"Sam Rivera\n" +
		"Taylor Quinn\n" +
		"Jamie Brooks\n" +
		"Riley Stone\n\n" +
		"<color='#ffffffff'>Music and Sound Design</color>\n" +
		"Harbor Sound\n" +
		"Echo Works\n\n" +
		"<color='#ffffffff'>Design</color>\n" +
		"Alex Morgan\n" +
		"Sam Rivera\n" +
		"Casey Lin\n\n" +
		"<color='#ffffffff'>Legal</color>\n" +
		"Example & Partners LLC\n\n" +
		"<color='#ffffffff'>Interns</color>\n"+
		"Avery Cole, Blake Reed, Cameron Shaw, Dana West, Elliot Gray, Finley Hart, Harper Lane\n\n" +
		"<color='#ffffffff'>Special Thanks</color>\n" +
		"Jesse Carter, Kendall Ross, Logan Price, Micah Bell, Noel Ward, Parker Hayes, Quinn Foster, Reese Kelly, Sawyer Long, Skyler Dean, Tatum Grant, Val Hughes, Wren Perry, Emery Cook, Rowan Banks, Sage Hunt, Marlow Fisher, Lennox Page\n\n" +
		"<color='#ffffffff'>Production Babies</color>\n" +
		"Baby Ash\n" +
		"Baby Juniper\n\n" +
		"<color='#ffffffff'>Servers</color>\n" +
		"Powered by Google App Engine and Datastore\n\n" +
		"<color='#ffffffff'><size=15>Copyright ©2015 Harbourlight Studio Pte Ltd.\n All Rights Reserved.</size></color>\n\n" +
		"<color='#ffffffff'><size=15>No koi were harmed during the production of this game.</size></color>";

	public ScreenCreditsClass() {
	}

	public override void SetActive(bool inActive) {
		base.SetActive(inActive);
		// reset the scrolling text when this screen appears
		if (inActive) {
			// Restoring the height recorded in Initialise makes each visit start from the same
			// spot, whatever point the last scroll reached.
			_textTween.Target.y = _initY;
			// GetComponent fetches the component added in Initialise instead of adding another, so
			// repeated activations keep one tween driver on the text object.
			_textTween.RunTimeReset(_creditsScrollText.gameObject.GetComponent<EasyMonoBehaviour>(), SCROLL_SPEED, Transitions.LINEAR);
			_textTween.moveY(2300.0f);
			_textTween.Activate();
		}
	}

	protected override void Initialise() {
		_headerTitle = Loc.T("Credits", "IDS_CREDITS_HEADER");
		base.Initialise();
		_creditsScrollText.text = CREDITS_STRING;

		_textTween = new Tween(_creditsScrollText.gameObject.AddComponent<EasyMonoBehaviour>(), SCROLL_SPEED, Transitions.LINEAR, true);
		_initY = _textTween.Target.y;
	}
}
