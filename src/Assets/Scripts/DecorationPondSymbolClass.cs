/*
 * Shows a pond symbol sprite at a portal position, in an on or off form. Initialise reuses the
 * child sprite object and renderer across calls, picks the sprite for the activation state, then
 * leaves the object hidden until ShowSymbol. Activate later swaps in the on sprite and relies on
 * Initialise having built the renderer.
 */
using UnityEngine;
using System;
using AssetBundles;

public class DecorationPondSymbolClass : EasyMonoBehaviour
{
	// protected
	SpriteRenderer _symbolRenderer;
	GameObject _symbol;
	private int _symbolIndex;
	
	// public
	public DecorationPondSymbolClass()
	{

	}

	public void Initialise(int inSymbolIndex, bool inActivated, Vector3 inPortalPosition)
	{
		_symbolIndex = inSymbolIndex;

		Transform parent = PondClass.Obj.GetHolder(PondClass.eHolder.Symbol).transform;
		if (transform.parent != parent)
			transform.SetParent(parent);

		transform.localPosition = inPortalPosition;

		if (_symbol == null)
		{
			_symbol = new GameObject("symbol");
			_symbol.transform.SetParent(transform);
			_symbol.transform.localPosition = new Vector3();
			_symbol.transform.localScale = new Vector3(1, 1, 1);
			_symbol.SetActive(true);
		}

		if (_symbolRenderer == null)
		{
			_symbolRenderer = _symbol.AddComponent<SpriteRenderer>();
			// Opacity 0.7 is set once, when the renderer is created.
			_symbolRenderer.SetAlpha(0.7f);
		}

		string currentSymbol = (inActivated ? "off" : "on");
		string newSymoblActivatedState = (inActivated ? "on" : "off");

		// only set the new sprite if its not already set OR if the tag on the sprite hasn't been updated yet
		if (_symbolRenderer.sprite == null || _symbolRenderer.sprite.name.EndsWith(currentSymbol))
		{
			// Sprite names use a one-based symbol number and end in on or off, so index 0 loads
			// Symbol1on or Symbol1off; a sprite already ending in the wanted state is left alone.
			Sprite symbolsprite = AssetBundleManager.LoadSprite("zkpond", "Symbol"+(_symbolIndex+1)+newSymoblActivatedState);
			_symbolRenderer.sprite = symbolsprite;
		}
		gameObject.SetActive(false);
	}

	public static Vector3 GetPortalPosition(int inSymbolIndex, float symbolAngle)
	{
		// The symbol sits 80 units inside the world radius for its index: angle 0 gives (radius -
		// 80, 0, 0).
		float radius = PondClass.WORLD_RADII[inSymbolIndex] - 80;
		float tx = radius * Mathf.Cos(symbolAngle);
		float ty = radius * Mathf.Sin(symbolAngle);
		float tz = 0;

		return new Vector3(tx, ty, tz);
	}

	public void ShowSymbol()
	{
		gameObject.SetActive(true);
	}

	public void Activate()
	{
		Sprite symbolsprite = AssetBundleManager.LoadSprite("zkpond", "Symbol"+(_symbolIndex+1)+"on");
		_symbolRenderer.sprite = symbolsprite;
	}
}
