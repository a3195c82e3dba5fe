/*
 * Keeps a field of bubble particles around the player fish. Each bubble is shifted by a
 * depth-scaled parallax plus a small drift of its own, and any that stray more than 0.8 of the
 * pond's width or height away are respawned. Initialise must run first to fetch the particle
 * system and size the working arrays to its particle limit. The first FrameUpdate then scatters
 * the particles, and later calls move them. The array is kept between frames and written back to
 * the system on each FrameUpdate.
 */
using UnityEngine;
using AssetBundles;

public class BubblesManagerClass
{

	PondClass _pond;
	
	ParticleSystem _bubbleParticleSystem;
	/// <summary>
	/// _particleArray, _horizontalFlow and _verticalFlow are all indexed by particle and sized to
	/// maxParticles.
	/// </summary>
	ParticleSystem.Particle[] _particleArray;
	float[] _horizontalFlow;
	float[] _verticalFlow;
	
	private const float BUBBLE_MAX_SIZE = 5f;
	
	private const float SCALE_MIN = 0.1f;
	private const float SCALE_MAX = 0.9f;
	private const float ALPHA_MIN = 0.7f;
	private const float ALPHA_MAX = 0.9f;
	
	private const float PARALLAX_RATIO = 0.5f;

	private const float NO_SPAWN_ZONE_THRESHOLD = 0.8f;

	private float _fishPositionX = 0;
	private float _fishPositionY = 0;
	/// <summary>
	/// Static, so every instance shares these limits, and the latest Initialise or
	/// UpdateMaxDistanceFromGenerator call sets them.
	/// </summary>
	static float _maxDistanceFromFishX = 0;
	static float _maxDistanceFromFishY = 0;

bool _initialisedBubblePositionsOnFirstFrame = false;

	public BubblesManagerClass ()
	{

	}

	public void Initialise() {
		_pond = PondClass.Obj;
		
		_bubbleParticleSystem = _pond.GetHolder(PondClass.eHolder.Bubble).GetComponent<ParticleSystem>();
		
		
		ParticleSystemRenderer renderer = _bubbleParticleSystem.GetComponent<ParticleSystemRenderer>();

		renderer.material.mainTexture = AssetBundleManager.LoadAssetVariant<Texture>("zkassets", "BubbleParticle");
		
		_maxDistanceFromFishX = _pond.Width * NO_SPAWN_ZONE_THRESHOLD;
		_maxDistanceFromFishY = _pond.Height * NO_SPAWN_ZONE_THRESHOLD;
		
		_particleArray = new ParticleSystem.Particle[_bubbleParticleSystem.main.maxParticles];
		_horizontalFlow = new float[_bubbleParticleSystem.main.maxParticles];
		_verticalFlow = new float[_bubbleParticleSystem.main.maxParticles];
	}

	private void resetBubble(int inBubbleIndex, bool inIsNewBubble)
	{
		float bubblePositionValueX;
		float bubblePositionValueY;
		
		// One random value drives depth, opacity and size together, so bubbles with a higher z are
		// also more opaque and larger.
		float bubbleTenX = UnityEngine.Random.value;

		// Offsets are fractions of the pond size in -0.8..0.8, added to the fish position.
		bubblePositionValueX = UnityEngine.Random.Range(-NO_SPAWN_ZONE_THRESHOLD, NO_SPAWN_ZONE_THRESHOLD);
		bubblePositionValueY = UnityEngine.Random.Range(-NO_SPAWN_ZONE_THRESHOLD, NO_SPAWN_ZONE_THRESHOLD);
		
		// A respawned bubble whose offsets both fall within ±0.5 is placed exactly on the fish
		// position instead; freshly seeded bubbles keep their random spot.
		if ( !inIsNewBubble && (UnityEngine.Mathf.Abs(bubblePositionValueX) < 0.5f && UnityEngine.Mathf.Abs(bubblePositionValueY) < 0.5f) ) 
		{
			bubblePositionValueX = 0;
			bubblePositionValueY = 0;
		}
		
		// z is 590 plus the random value, so z - 590 in FrameUpdate is a 0..1 depth factor.
		_particleArray[inBubbleIndex].position = new Vector3(	bubblePositionValueX*_pond.Width + _fishPositionX, bubblePositionValueY*_pond.Height + _fishPositionY, bubbleTenX + 590);
		_particleArray[inBubbleIndex].startColor = new Color(	255, 255, 255, Mathf.Lerp(ALPHA_MIN, ALPHA_MAX, bubbleTenX));
		_particleArray[inBubbleIndex].startSize = BUBBLE_MAX_SIZE * Mathf.Lerp(SCALE_MIN, SCALE_MAX, bubbleTenX);

		// Per-frame drift on each axis, in -0.1..0.1.
		_horizontalFlow[inBubbleIndex] = UnityEngine.Random.Range(-0.1f, 0.1f);
		_verticalFlow[inBubbleIndex] = UnityEngine.Random.Range(-0.1f, 0.1f);
	}
		
	public void FrameUpdate(float inFishPositionX, float inFishPositionY, float inFishDistanceOffsetX, float inFishDistanceOffsetY) {
		_fishPositionX = inFishPositionX;
		_fishPositionY = inFishPositionY;
		
		// bubble position init
		if ( !_initialisedBubblePositionsOnFirstFrame ) 
		{
			// The first call seeds positions from the particles the system currently holds.
			int particleCount = _bubbleParticleSystem.GetParticles (_particleArray);
			
			// Initialize
			for (int i = 0; i < particleCount; i++) 
			{
				resetBubble(i, true);
			}
			
			_initialisedBubblePositionsOnFirstFrame = true;
			
			// Update Particled Systems
			_bubbleParticleSystem.SetParticles (_particleArray, _particleArray.Length);
		}
		else 
		{
			for(int i=0; i<_bubbleParticleSystem.main.maxParticles; i++) 
			{
				// Each bubble moves against the fish offset by offset × 0.5 × depth, plus its
				// drift. With an offset of 10 and a z of 590.6, it shifts back 10 × 0.5 × 0.6 = 3
				// units plus drift.
				Vector3 tempPosition = _particleArray[i].position;
				
				// hack to make the bubbles follow at the same rate as the player
				tempPosition.x -= (inFishDistanceOffsetX * PARALLAX_RATIO) * (tempPosition.z - 590) + _horizontalFlow[i];
				tempPosition.y -= (inFishDistanceOffsetY * PARALLAX_RATIO) * (tempPosition.z - 590) + _verticalFlow[i];
				
				// reset the bubble to a new starting point if it drifts to far from the player fish
				float bubbleDistanceFromFishX = Mathf.Abs(tempPosition.x - _fishPositionX);
				float bubbleDistanceFromFishY = Mathf.Abs(tempPosition.y - _fishPositionY);
				
				// Leaving the box on either axis respawns the bubble relative to the current fish
				// position.
				if((bubbleDistanceFromFishX > _maxDistanceFromFishX || bubbleDistanceFromFishY > _maxDistanceFromFishY)) 
				{
					resetBubble(i, false);
				}
				else 
				{
					_particleArray[i].position = tempPosition;	
				}
			}
			// Update Particled Systems
			_bubbleParticleSystem.SetParticles(_particleArray, _particleArray.Length);			
		}
	}
	
	/// <summary>
	/// Call after the pond size changes. It recomputes the limits and reseeds every bubble as new;
	/// the new positions reach the particle system when the next FrameUpdate writes the array back.
	/// </summary>
	public void UpdateMaxDistanceFromGenerator()
	{
		_maxDistanceFromFishX = _pond.Width * NO_SPAWN_ZONE_THRESHOLD;
		_maxDistanceFromFishY = _pond.Height * NO_SPAWN_ZONE_THRESHOLD;
		
		// update all bubbles so they spawn in the new boundary area
		for(int i=0; i<_bubbleParticleSystem.main.maxParticles; i++) 
		{
			resetBubble(i, true);
		}
	}
}
