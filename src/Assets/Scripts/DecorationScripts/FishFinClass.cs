/*
 * Animates a fish fin sprite by easing its horizontal scale and Z rotation toward randomly chosen
 * targets, and darkens its tint as it turns. Initialise caches the rest rotation and base scale,
 * finds the sprite renderer and child glow objects, and then runs one FrameUpdate. After that,
 * FrameUpdate must be called each frame. SetColor and AlphaOverride store colour and alpha in
 * _baseColor and _alphaBaseColor, and FrameUpdate writes these back to the renderer every frame,
 * so they persist.
 */
using UnityEngine;

public class FishFinClass : EasyMonoBehaviour
{
	private Quaternion _localRotation;
	private float _baseScaleX;
	private float _startScaleX;
	private float _startScaleXTime = 0;
	private float _targetScaleX;
	/// <summary>
	/// Starts just below zero so that the first FrameUpdate, where _timer is at least zero, picks a
	/// new target at once.
	/// </summary>
	private float _targetScaleXTime = -1e-05f;
	private float _startRotationZ;
	private float _startRotationZTime = 0;
	private float _targetRotationZ;
	private float _targetRotationZTime = -1e-05f;
	private Vector3 _currentEulerAngles;
	private Color _baseColor;
	private Color _alphaBaseColor = new Color();
	private const float FinAlpha = 0.7f;
	private const float MAX_ROTATION_MAGNITUDE = 45f;
	private SpriteRenderer _renderer;
	private int _initialSortingOrder;

	private SpriteRenderer _finGlowRenderer;
	private ParticleSystem _finGlowParticles;

	private float _timer;

	public void Initialise()
	{
		_localRotation = transform.localRotation;
		_currentEulerAngles = new Vector3();
		_baseScaleX = transform.localScale.x;
		_targetScaleX = _baseScaleX;
		_targetRotationZ = 0;

		_renderer = GetComponent<SpriteRenderer>();
		// Reapplies any order given before Initialise, now that the main renderer is known.
		sortingOrder = _initialSortingOrder;

		int count = transform.childCount;
		for(int index = 0; index < count; index ++)
		{
			Transform child = transform.GetChild(index);
			// Only the first child with each component is kept, and later children are ignored.
			if(_finGlowRenderer == null)
			{
				_finGlowRenderer = child.GetComponent<SpriteRenderer>();
			}
			if(_finGlowParticles == null)
			{
				_finGlowParticles = child.GetComponent<ParticleSystem>();
			}
		}
		
		FrameUpdate();
	}

	public bool FinGlow
	{
		set
		{
			if(_finGlowRenderer != null)
			{
				_finGlowRenderer.gameObject.SetActive(value);
			}
			if(_finGlowParticles != null)
			{
				_finGlowParticles.gameObject.SetActive(value);
			}
		}
	}

	public void SetColor(Color baseColor)
	{
		_baseColor = baseColor;
		AlphaOverride = baseColor.a;
	}

	public void FrameUpdate()
	{
		_timer += Time.deltaTime;
		
		// When a segment ends, the old target becomes the new start and a new target is set 1 to 2
		// seconds ahead. Example: base scale 2 gives a new target between 1.2 and 2.0.
		if(_timer > _targetScaleXTime)
		{
			_startScaleXTime = _targetScaleXTime;
			_targetScaleXTime = _timer + Random.Range(1.0f, 2.0f);
			_startScaleX = _targetScaleX;
			_targetScaleX = _baseScaleX * Random.Range(0.6f, 1.0f);
		}

		if(_timer > _targetRotationZTime)
		{
			_startRotationZTime = _targetRotationZTime;
			_targetRotationZTime = _timer + Random.Range(1.0f, 2.0f);
			_startRotationZ = _targetRotationZ;
			// Rotation targets lie between -20 and 0 degrees.
			_targetRotationZ = Random.Range(-20.0f, 0.0f);
		}
		
		// The fraction is elapsed time over segment length, and Mathf.Lerp clamps it to 0..1.
		// Example: start 3.0, target 4.5, timer 3.75 gives 0.5.
		scaleX = Mathf.Lerp(_startScaleX, _targetScaleX, (_timer - _startScaleXTime) / (_targetScaleXTime - _startScaleXTime));
		_currentEulerAngles.z = Mathf.Lerp(_startRotationZ, _targetRotationZ, (_timer - _startRotationZTime) / (_targetRotationZTime - _startRotationZTime));

		// With z in -20..0 the factor is at most 0.444, so RGB is scaled down to at least about
		// 0.82. Example: z -20 gives a multiplier of 1 - 0.4*0.444 = 0.822.
		float currentEulerAngleFactor = Mathf.Clamp(Mathf.Abs(_currentEulerAngles.z)/MAX_ROTATION_MAGNITUDE, 0, 1);
		_alphaBaseColor.r = (1f - 0.4f * currentEulerAngleFactor) * _baseColor.r;
		_alphaBaseColor.g = (1f - 0.4f * currentEulerAngleFactor) * _baseColor.g;
		_alphaBaseColor.b = (1f - 0.4f * currentEulerAngleFactor) * _baseColor.b;
		_renderer.color = _alphaBaseColor;

		// Resetting to the cached rest rotation before Rotate keeps rotations from adding up frame
		// after frame.
		transform.localRotation = _localRotation;
		transform.Rotate(_currentEulerAngles);
	}
	
	public int sortingOrder
	{
		set
		{
			// Stored so that Initialise can reapply it once the renderer exists.
			_initialSortingOrder = value;
			if(_renderer != null)
			{
				_renderer.sortingOrder = value;
			}
			if(_finGlowRenderer != null)
			{
				_finGlowRenderer.sortingOrder = value;
			}
		}
	}
	
	public float AlphaOverride
	{
		set
		{
			Color color;
			if(_renderer != null)
			{
				color = _renderer.color;
				// The fin itself is capped at 70% of the base alpha, while the glow gets the value
				// unscaled. Example: base alpha 1 and value 0.9 give a fin alpha of 0.7.
				color.a = Mathf.Min(FinAlpha * _baseColor.a, value);
				// Kept here so that FrameUpdate's colour write preserves this alpha.
				_alphaBaseColor.a = color.a;
				_renderer.color = color;
			}
			if(_finGlowRenderer != null)
			{
				color = _finGlowRenderer.color;
				color.a = value;
				_finGlowRenderer.color = color;
			}
		}
	}
}
