/*
 * One alert button's label, its action run after the alert closes, and an optional sprite, all
 * fixed at construction.
 */
using UnityEngine;
using UnityEngine.Events;

public class ButtonSpecifier
{
	private string _text;
	private UnityAction _callback;
	private Sprite _sprite;

	public ButtonSpecifier(string inText, UnityAction inCallback = null, bool inIsCancel = false, Sprite sprite = null)
	{
		_text = inText;
		_callback = inCallback;
		_sprite = sprite;
	}

	public string Text
	{
		get { return _text; }
	}

	public UnityAction Callback
	{
		get { return _callback; }
	}

	public Sprite Sprite
	{
		get { return _sprite; }
	}
}
