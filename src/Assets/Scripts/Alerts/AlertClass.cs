/*
 * Builds one on-screen alert at run time: a note label, a text label, an optional icon and one
 * button per specifier, all as children of the alert's own game object. A press closes the alert
 * first and only then runs that button's callback. Close runs at most once, whether the alert ends
 * by a press, by Destroy or by Unity destroying the object. It flags the alert and has
 * AlertManager drop it from its list.
 */
using System.Collections.Generic;
using System.Text;
using UnityEngine;
using UnityEngine.UI;

public class AlertClass : MonoBehaviour
{
	public enum Type
	{
		ALERT_ERROR,
		ALERT_INFO,
		ALERT_STOP,
		ALERT_SUCCESS,
		ALERT_WARNING
	}

	private Type _alertType;
	private Text _noteLabel;
	private Text _textLabel;
	private readonly List<ButtonSpecifier> _buttons = new List<ButtonSpecifier>();
	private readonly List<Button> _buttonObjects = new List<Button>();
	private bool _closed;

	public void Initialise(string inText, string inNote, Type inType, IList<ButtonSpecifier> inButtons, Sprite inIcon)
	{
		_alertType = inType;
		_noteLabel = MakeLabel("Note", inNote);
		_textLabel = MakeLabel("Text", inText);

		if (inIcon != null)
		{
			GameObject iconObject = new GameObject("Icon");
			iconObject.transform.SetParent(transform, false);
			iconObject.AddComponent<Image>().sprite = inIcon;
		}

		if (inButtons != null)
		{
			for (int i = 0; i < inButtons.Count; i++)
			{
				AddButton(inButtons[i]);
			}
		}
	}

	private Text MakeLabel(string inName, string inText)
	{
		GameObject labelObject = new GameObject(inName);
		labelObject.transform.SetParent(transform, false);
		Text label = labelObject.AddComponent<Text>();
		label.text = inText ?? string.Empty;
		return label;
	}

	private void AddButton(ButtonSpecifier inButton)
	{
		// Each click listener captures its button's position, and buttons are only ever appended,
		// so every listener keeps pressing its own button.
		int index = _buttons.Count;
		_buttons.Add(inButton);

		GameObject buttonObject = new GameObject("Button" + index);
		buttonObject.transform.SetParent(transform, false);
		Image image = buttonObject.AddComponent<Image>();
		image.sprite = inButton.Sprite;
		Button button = buttonObject.AddComponent<Button>();
		button.onClick.AddListener(() => PressButton(index));

		GameObject labelObject = new GameObject("Label");
		labelObject.transform.SetParent(buttonObject.transform, false);
		labelObject.AddComponent<Text>().text = inButton.Text ?? string.Empty;

		_buttonObjects.Add(button);
	}

	public string Text
	{
		get { return _textLabel.text; }
		set { _textLabel.text = value ?? string.Empty; }
	}

	public string Note
	{
		get { return _noteLabel.text; }
	}

	public List<ButtonSpecifier> Buttons
	{
		get { return _buttons; }
	}

	public List<Button> ButtonObjects
	{
		get { return _buttonObjects; }
	}

	public bool Closed
	{
		get { return _closed; }
	}

	public void PressButton(int inIndex)
	{
		// A closed alert ignores presses, so a second click or a late console press cannot run a
		// callback twice.
		if (_closed || inIndex < 0 || inIndex >= _buttons.Count)
		{
			return;
		}

		ButtonSpecifier button = _buttons[inIndex];
		// Closing before the callback means the alert is already gone from
		// AlertManager.CurrentAlerts when the callback runs.
		Destroy();

		if (button.Callback != null)
		{
			button.Callback();
		}
	}

	public bool PressButton(string inLabel)
	{
		// Matches the first button whose label equals inLabel exactly; it returns false when none
		// does, so callers can try other alerts.
		int index = _buttons.FindIndex(b => b.Text == inLabel);
		if (index < 0)
		{
			return false;
		}

		PressButton(index);
		return true;
	}

	public void Destroy()
	{
		// The flag makes a second call do nothing, and OnDestroy then sees it and skips Close.
		if (!_closed)
		{
			Close();
			UnityEngine.Object.Destroy(gameObject);
		}
	}

	protected virtual void Close()
	{
		_closed = true;
		AlertManager.AlertClosed(this);
	}

	protected virtual void OnDestroy()
	{
		if (!_closed)
		{
			Close();
		}
	}

	public override string ToString()
	{
		StringBuilder description = new StringBuilder();
		description.Append(_alertType);
		if (!string.IsNullOrEmpty(Note))
		{
			description.Append(" ").Append(Note).Append(":");
		}
		description.Append(" ").Append(Text);
		for (int i = 0; i < _buttons.Count; i++)
		{
			description.Append(" [").Append(_buttons[i].Text).Append("]");
		}
		return description.ToString();
	}
}
