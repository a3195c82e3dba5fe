/*
 * Animates a caustic texture on this object's image or mesh material by cycling sixteen shared
 * frames and panning its offset with the main camera. Awake fills a static frame cache, Start
 * picks the material and timing, and FrameUpdate then runs each tick.
 */
using UnityEngine;
using UnityEngine.UI;
using AssetBundles;

public class WaterCausticClass : EasyMonoBehaviour {
	
	public float framesPerSecond = 12;
	public float TextureScaleX = 1;
	public float TextureScaleY = 1;
	
	private Material _material = null;
	private int _lastFrameUpdate = 0;
	private int _millisecondsPerFrame = 50;
	private Vector2 _offsetVector = new Vector2();
	
	private static Texture[] _textures = null;
	
	private EasyMonoBehaviour _environment;
	
	private int index = 0;
	
	void Awake()
	{
		PreLoad ();
	}
	
	// Use this for initialization
	void Start()
	{
		// Inverted so a larger scale shows bigger caustics; TextureScaleX 2 gives a tiling of 0.5.
		Vector2 textureScale = new Vector2(1.0f / TextureScaleX, 1.0f / TextureScaleY);
		
		_material = null;
		
		Image image = GetComponent <Image>();
		
		if (image != null) {
			_material = image.material;
		} else {
			MeshRenderer meshRenderer = GetComponent <MeshRenderer>();
			
			if (meshRenderer != null) {
				_material = meshRenderer.material;
			}
		}
		
		if (_material != null) {
			_material.SetTextureScale ("_MainTex", textureScale);
		}
		
		// At the default 12 frames per second this is floor(83.33) = 83 milliseconds.
		_millisecondsPerFrame = Mathf.FloorToInt(1000.0f / framesPerSecond);
	}
	
	public static Texture[] PreLoad()
	{
		if (_textures == null)
		{
			string assetStub = "CausticsRender_";
			int numChildren = 16;
			
			_textures = new Texture[numChildren];
			
			// Loads names ending 016 down to 001 into slots 15 through 0.
			for (int i = numChildren - 1; i >= 0; i--)
			{
				_textures[i] = AssetBundleManager.LoadAssetVariant<Texture>(
					"zkcaustics",
					assetStub + (i + 1).ToString("000"),
					false
				);
			}
		}
		
		return _textures;
	}

	public void FrameUpdate(float inElapsedSeconds, int inTicks)
	{
		float camX = UnityEngine.Camera.main.transform.localPosition.x;
		float camY = UnityEngine.Camera.main.transform.localPosition.y;
		
		x = camX;
		y = camY;
		
		// With 83 and a last update at 1000, the frame steps only once inTicks exceeds 1083.
		if (inTicks > _lastFrameUpdate + _millisecondsPerFrame)
		{
			_lastFrameUpdate = inTicks;

			index++;
			
			if (index >= _textures.Length) {
				index = 0;
			}
			
			if (_material != null) {
				_material.SetTexture ("_MainTex", _textures[index]);
			}
		}

		// Modulo 1 keeps the offset within one texture repeat, one full tile per InternalHeight of
		// camera travel.
		_offsetVector.x = (camX / DeviceDetailsClass.Obj.InternalHeight) % 1;
        _offsetVector.y = (camY / DeviceDetailsClass.Obj.InternalHeight) % 1;

		if (_material != null) {
			_material.SetTextureOffset ("_MainTex", _offsetVector);
		}
	}
}
