/*
 * Shows one page-indicator dot whose sprite and alpha follow its selected and collected flags. The
 * sprites are static and are loaded once for all indicators on the first Initialise. Initialise
 * must run before either flag is set, because it fetches the Image that UpdateImage writes to. A
 * touch is reported through TouchEvent.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using lib.defs;
using init_ex_c;

public class ToggleIndicator : EasyMonoBehaviour
{
	public event EventHandler TouchEvent ;
	
	private int _index ;
	/// <summary>
	/// Static, so every indicator shares the same three sprites.
	/// </summary>
	private static Sprite _selectedSprite ;
	private static Sprite _unselectedMissingSprite ;
	private static Sprite _unselectedCollectedSprite ;
	private const float _selectedAlpha = 1.0f ;
	private const float _unselectedMissingAlpha = 1.0f ;
	private const float _unselectedCollectedAlpha = 0.5f ;
	
	private bool _isSelected;
    private bool _isCollected;
    private Image _imageComponent;
	
	public void Initialise ( int inIndex )
	{
		name = "toggle_" + inIndex ;
		_index = inIndex ;
		_imageComponent = GetComponent<Image>() ;

		// Loading happens only while _selectedSprite is still null, which normally means only on
		// the first Initialise.
		if ( _selectedSprite == null )
		{
			// This is the first time initialising, set the root variables
			_selectedSprite = AssetBundles.AssetBundleManager.LoadSprite ( "zkassets", "page-indicator-selected-skin" ) ;
			_unselectedMissingSprite = AssetBundles.AssetBundleManager.LoadSprite ( "zkassets", "page-indicator-normal-skin" ) ;
			// Collected dots reuse the selected sprite and differ from it only by their 0.5 alpha.
			_unselectedCollectedSprite = _selectedSprite ;
		}

		_isSelected = false ;
		_isCollected = false ;
		UpdateImage() ;
	}
	
	
	public bool isSelected
	{
		get
		{
			return _isSelected ;
		}
		set
		{
			_isSelected = value ;
			UpdateImage() ;
		}
	}
	
	public bool isCollected
	{
		get
		{
			return _isCollected ;
		}
		set
		{
			_isCollected = value ;
			UpdateImage() ;
		}
	}
	
	/// <summary>
	/// Selection takes priority over collection. A dot that is both selected and collected shows
	/// the selected sprite at alpha 1.
	/// </summary>
	public void UpdateImage ()
	{
		if ( _isSelected )
		{
			_imageComponent.sprite = _selectedSprite ;
			alpha = _selectedAlpha ;
		}
		else if ( _isCollected )
		{
			_imageComponent.sprite = _unselectedCollectedSprite ;
			alpha = _unselectedCollectedAlpha ;
		}
		else
		{
			_imageComponent.sprite = _unselectedMissingSprite ;
			alpha = _unselectedMissingAlpha ;
		}
	}
	
	public int Index
	{
		get
		{
			return _index ;
		}
	}

	public void TouchHandler()
	{
		if ( TouchEvent != null )
		{
			// Handlers receive null instead of EventArgs and should read the sender's Index
			// instead.
			TouchEvent ( this, null ) ;
		}
	}
}
