/*
 * Renders a koi or dragon into an offscreen image and shares it through NativeShare. Start
 * registers Obj and hides the sharer and both subject objects. A share call activates the sharer
 * and starts a coroutine that sets up the subject's visuals and waits for the end of the frame. It
 * then calls MakeAndWriteJpegToFile, which renders through _shareCamera, writes a JPEG into a
 * cache folder and returns its path, or null on a file error. The localized text and the file are
 * shared only when a path comes back.
 */
using UnityEngine;
using UnityEngine.UI;
using System;
using System.Collections;
using System.IO;
using lib.defs;
using lib.locale;
using init_ex_c;
using lib.utils;
using AssetBundles;

public class ZKNativeShare : MonoBehaviour
{
	/// <summary>
	/// Assigned in Start, so it stays null until this component has started.
	/// </summary>
	public static ZKNativeShare Obj ;

	[SerializeField]
	private Camera _shareCamera ;

	[Header( "Share Koi Stuff" )]
	[SerializeField]
	private GameObject _koiObject ;

	[SerializeField]
	private FishAnimationClass _fish ;

	[Header( "Share Dragon Stuff" )]
	[SerializeField]
	private GameObject _dragonObject ;

	[SerializeField]
	private SpriteRenderer _dragonBase ;

	[SerializeField]
	private SpriteRenderer _dragonSpot ;

	private string _shareMediaFolderPath ;


	private void Start()
	{
		Obj = this ;
		gameObject.SetActive ( false ) ;
		_koiObject.SetActive ( false ) ;
		_dragonObject.SetActive ( false ) ;

		// Cannot access temporaryCachePath from a thread, so set this here
		_shareMediaFolderPath = Path.Combine ( Application.temporaryCachePath, "sharemedia" ) ;
	} // Start

	public void ShareFish ( GeneticsClass inGenetics )
	{
		// The object must be active before StartCoroutine, because Unity cannot start coroutines
		// on an inactive GameObject.
		gameObject.SetActive ( true ) ;
		StartCoroutine ( SaveAndShareFishJpeg ( inGenetics ) ) ;
	}

	public void ShareDragon
	(
		int inPatternIndex,
		int inColorBaseIndex,
		int inSpotColorIndex,
		bool inJustAscended
	) {
		gameObject.SetActive ( true ) ;
		StartCoroutine ( CreateAndShareDragonTexture ( inPatternIndex, inColorBaseIndex, inSpotColorIndex, inJustAscended ) ) ;
	}

	private string MakeAndWriteJpegToFile ( GameObject inKoiOrDragonObj )
	{
		inKoiOrDragonObj.SetActive ( true ) ;

		// Render out the object to a texture
		int renderedTextureDimension = 512 * DeviceDetailsClass.Obj.ContentScaleFactor ;
		int renderedTextureScreenWidth = renderedTextureDimension ;
		int renderedTextureScreenHeight = renderedTextureDimension ;

		RenderTexture shareRenderTexture = new RenderTexture ( renderedTextureScreenWidth, renderedTextureScreenHeight, 0 ) ;
		// Making the render texture active lets ReadPixels copy from it.
		RenderTexture.active = shareRenderTexture ;

		_shareCamera.targetTexture = shareRenderTexture ;
		_shareCamera.gameObject.SetActive ( true ) ;
		_shareCamera.Render() ;

		Texture2D shareTexture = new Texture2D ( renderedTextureScreenWidth, renderedTextureScreenHeight, TextureFormat.RGB24, false ) ;
		shareTexture.ReadPixels ( new Rect ( 0, 0, renderedTextureScreenWidth, renderedTextureScreenHeight ), 0, 0, false ) ;

		// Restores the active target and the camera so that later rendering is unaffected.
		RenderTexture.active = null ;
		_shareCamera.targetTexture = null ;
		_shareCamera.gameObject.SetActive ( false ) ;

		Destroy ( shareRenderTexture ) ; // No leaks
		// Deactivating here stops this object's coroutines, but the calling coroutine has no
		// further yield, so its share step still runs.
		gameObject.SetActive ( false ) ;
		inKoiOrDragonObj.SetActive ( false ) ;

		// Clear out previously shared media
		if ( Directory.Exists ( _shareMediaFolderPath ) )
		{
			// Deleting the whole folder removes earlier shares, so only the newest image is kept.
			Directory.Delete ( _shareMediaFolderPath, recursive: true ) ;
		}

		// Create new media folder
		string jpegImageFilePath ;
		try
		{
			Directory.CreateDirectory ( _shareMediaFolderPath ) ;

			// Write out the generated texture
			string fileName = "sharemedia" + DateTime.Now.ToString ( "ddMMMHHmmss" ) + ".jpg" ;
			jpegImageFilePath = Path.Combine ( _shareMediaFolderPath, fileName ) ;
			byte[] imageFileContents = shareTexture.EncodeToJPG() ;
			File.WriteAllBytes ( jpegImageFilePath, imageFileContents ) ;
		}
		catch ( Exception inEx )
		{
			// Errors are matched on their message text. A full disk shows an alert, and any other
			// error goes to HandleError. Both paths return null, so no share is attempted.
			if ( inEx.Message.Contains ( "Disk full" ) ) // Need to catch this specifically
			{
				string msg = Loc.T ( "Please free up some space on your device in order to share this image.", "IDS_SHARE_DISK_FULL" ) ;
				AlertManager.ShowAlertOk ( msg, null, AlertClass.Type.ALERT_WARNING ) ;
			}
			else
			{
				GameClass.HandleError ( "Something went wrong in ZKNativeShare: " + inEx.Message, true ) ;
			}

			jpegImageFilePath = null ;
		} // file errors

		return jpegImageFilePath ;
	}

	private IEnumerator SaveAndShareFishJpeg ( GeneticsClass inGenetics )
	{
		// Each boost flag is true when the matching GetBoostSeconds value is nonzero.
		_fish.Initialise
		(
			inGenetics.SkinPatternIndex,
			inGenetics.ColourBaseIndex,
			inGenetics.ColourSpotIndex,
			inGenetics.GetBoostSeconds ( GeneticsClass.eSpeed ) != default(uint),
			inGenetics.GetBoostSeconds ( GeneticsClass.eAgility ) != default(uint),
			true,
			0 // Not required
		) ;
		// Updates the fish by hand so that its new appearance is applied before the frame is
		// captured.
		_fish.Update() ;
		_fish.ScaleByLevel ( inGenetics.Level, 0.8f ) ;
		
		yield return new WaitForEndOfFrame() ;

		// MAKE JPEG...
		string filePath = MakeAndWriteJpegToFile ( _koiObject ) ;

		// CREATE SHARE INTENT...
		if ( !string.IsNullOrEmpty ( filePath ) )
		{
			string captureName = inGenetics.DisplayDefaultName ;
			// The English text is a fallback for the localisation key, with the fish's display
			// name passed as the argument.
			string textToShare = Loc.T ( "I have bred a " + captureName + " Koi.", "IDS_SHARE_KOI_DEFAULT_TEXT", captureName ) ;

			NativeShare.Share ( textToShare + " #ZenKoiGame - https://www.pondshare.example", filePath, "https://www.pondshare.example", string.Empty ) ;
		}
	} // SaveAndShareFishJpeg

	private IEnumerator CreateAndShareDragonTexture
	(
		int inPatternIndex,
		int inColorBaseIndex,
		int inSpotColorIndex,
		bool inJustAscended
	) {
		// Set the renderer locked materials
		_dragonBase.color = GeneticsClass.BASE_COLOURS[inColorBaseIndex] ;
		// The colour indexes are used directly, so they must be within the colour arrays.
		_dragonSpot.color = GeneticsClass.SPOT_COLOURS[inSpotColorIndex] ;
		// The skin sprite comes from the server skins bundle, which the initialiser requests at
		// startup. The asset name is "dragonSkin" followed by the pattern index passed through
		// Common.ZeroPad with 2.
		_dragonSpot.sprite = AssetBundleManager.LoadAssetVariant<Sprite> ( "server_zkskins", "dragonSkin" + Common.ZeroPad ( inPatternIndex, 2 ), false ) ;

		yield return new WaitForEndOfFrame() ;

		// MAKE JPEG...
		string filePath = MakeAndWriteJpegToFile ( _dragonObject ) ;

		// CREATE SHARE INTENT...
		if ( !string.IsNullOrEmpty ( filePath ) )
		{
			string captureName = FishNamesClass.Name ( inPatternIndex, inColorBaseIndex, inSpotColorIndex ) ;
			// inJustAscended chooses between the ascension text and the collection text.
			string textToShare = ( inJustAscended )
				? Loc.T ( "I have ascended a new " + captureName + " to become a dragon.", "IDS_SHARE_ASCEND_DRAGON_DEFAULT_TEXT", captureName )
				: Loc.T ( "I have collected a " + captureName + " dragon.", "IDS_SHARE_COLLECT_DRAGON_DEFAULT_TEXT", captureName )
			;

			NativeShare.Share ( textToShare + " #ZenKoiGame - https://www.pondshare.example", filePath, "https://www.pondshare.example", string.Empty ) ;
		}

	} // CreateAndShareDragonTexture

	private void OnDisable()
	{
		// enabled is still true when the GameObject, rather than this component, is being switched
		// off. Only then are the running coroutines stopped.
		if ( enabled )
		{
			StopAllCoroutines() ;
		}
	} // OnDisable

} // ZKNativeShare
