/*
 * Draws a tap marker as two rings that grow and fade in a 1.1-second loop, half a loop apart.
 * Rings are built once, lazily, only after some instance's Start has run and the marker is shown,
 * so a Show before Start leaves creation to Start. Callers drive FrameUpdate with a time in
 * milliseconds.
 */
using UnityEngine;
using AssetBundles;

public class ClickTapClass : EasyMonoBehaviour {

	/// <summary>
	/// Static: set by the first Start of any instance and shared by all.
	/// </summary>
	public static bool _started = false;
	private float _startTime;
	private const float LOOP_DURATION = 1.1f;
	private const float MAX_ALPHA = 0.5f;
	private bool _visible = false;

	[SerializeField]
	private Material _material;

	private GameObject[] _ring = new GameObject[2];
	private SpriteRenderer[] _ringRenderer = new SpriteRenderer[2];
	private EasyMonoBehaviour[] _ringEasy = new EasyMonoBehaviour[2];

	void Awake()
	{
		// Hiding here deactivates the object, so Unity defers Start until the first Show activates
		// it.
		Hide();
	}

	public void Show(float inX, float inY)
	{
		_visible = true;
		gameObject.SetActive(_visible);

		if (_started && _ring[0] == null)
		{
			CreateRings();
		}
		SetXY(inX, inY);
	}

	public void Hide()
	{
		_visible = false;
		gameObject.SetActive(_visible);
	}

	void Start() {
		gameObject.SetActive(_visible);

		_started = true;

		if (_visible && _started && _ring[0] == null)
		{
			CreateRings();
		}

	}

	private void CreateRings()
	{
		Sprite sprite = AssetBundleManager.LoadSprite("zkpond", "ClickTapRing");
		for(int i=0; i<2; i++)
		{
			_ring[i] = new GameObject("clickTap_ring" + i.ToString());
			_ringRenderer[i] = _ring[i].AddComponent<SpriteRenderer>();
			_ringRenderer[i].material = _material;
			_ringEasy[i] = _ring[i].AddComponent<EasyMonoBehaviour>();
			_ringRenderer[i].sprite = sprite;
			_ring[i].transform.SetParent(transform);
			_ring[i].transform.localPosition = Vector3.zero;
		}

		// Start time stays 0, so the ring phase follows absolute game time rather than the moment
		// Show was called.
		_startTime = 0f;

		FrameUpdate(0);
	}

	public void FrameUpdate(int inCurrentTime)
	{
		if (_visible==false || _started == false)
		{
			return;
		}

		float gameTime = inCurrentTime * 0.001f;
		float elapsedTime = gameTime - _startTime;
		float currentTime = elapsedTime % LOOP_DURATION;

		for(int i=0; i<2; i++)
		{
			float phase = currentTime / LOOP_DURATION;
			if (i == 1)
			{
				// The second ring is offset half a loop, so when ring 0 is at phase 0.1, ring 1 is
				// at 0.6.
				phase = ((currentTime + (LOOP_DURATION * 0.5f)) % LOOP_DURATION) / LOOP_DURATION;
			}

			float currentScale = Mathf.Lerp(0.3f, 1f, phase);

			_ringEasy[i].scaleXY = currentScale;
			if (_ringEasy[i].x != 0 || _ringEasy[i].y != 0)
			{
				_ringEasy[i].SetXY(0,0);
			}

			// Alpha rises from 0 to 0.5 over the first fifth of the loop, holds, then falls to 0
			// over the second half: phase 0.1 and phase 0.75 both give 0.25.
			float currentAlpha = MAX_ALPHA;
			if (phase < 0.2)
			{
				currentAlpha = Mathf.Lerp(0f, MAX_ALPHA, Mathf.Clamp01(phase*5));
			}
			if (phase > 0.5)
			{
				currentAlpha = Mathf.Lerp(MAX_ALPHA, 0f, Mathf.Clamp01((phase-0.5f)*2));
			}

			Color colour = _ringRenderer[i].color;
			colour.a = Mathf.Clamp01(currentAlpha);
			_ringRenderer[i].color = colour;
		}
	}
}
