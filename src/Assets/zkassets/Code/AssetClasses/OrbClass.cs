/*
 * Shows a collectible orb that either waits in place until pickup or circles its parent fish on a
 * turning ellipse with a five-dot trail, then flies to a target holder and destroys itself on
 * arrival. Every initialised orb joins a static list that the static FrameUpdate steps each frame.
 * Orbs sharing a group list take their starting angles from the group's first orb. A flight is
 * requested through one of the AccelerateToDestination entry points. The orbit loop waits for the
 * orb's heading to line up with the target before reparenting it, then two AcceleratorClass
 * instances drive it in. OnDestroy unhooks the orb from both lists and removes its child objects.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using lib.utils;

//-----------------------------------------------------------------------------
public class OrbClass : EasyMonoBehaviour
{   
    EasyMonoBehaviour _orb;
    const float r1 = 75f;
    const float r2 = 55f;
    const float speed1 = (2 * Mathf.PI) / 10.0f;
    const float speed2 = Mathf.PI;
     
    GameObject _start;
    GameObject _end;
    float _startupAccumulatedTime;
    float _theta1;
    float _theta2;

	List<EasyMonoBehaviour> _trail;
	const int TRAIL_LENGTH = 5;
	Point  _lastPosition;
	float _lastFrameSeconds;
	Point _currentPosition;
	Vec2 _tempV1;
	Vec2 _tempV2;
	
	const float FADE_OUT_SECONDS = 1.5f;
    const float STARTUP_SECONDS = 0.5f;
    const float MAX_ORB_SPEED = 250.0f; // keep this number positive
	
	AcceleratorClass _acceleratorX;
	AcceleratorClass _acceleratorY;

	string _type;
	
	GameObject _accelerateToDestinationEnd;
	float _accelerateToDestinationX;
	float _accelerateToDestinationY;
	float _accelerateToDestinationDelay;
	BasicCallback _accelerateToDestinationCallback;
	bool _keepTryingToAccelerateToDestination;

	static Sprite _trailDot = null;
	bool _isBeforePickup;

	List<OrbClass> _orbsGroup;
	static List<OrbClass> _allOrbsList;

	//-----------------------------------------------------------------------------
	public void Initialise( string inOrbType, int inOrbId, GameObject inOrbSource, float inAppearenceDelay, List<OrbClass> inOrbsList )
    {
        this.transform.localPosition = new Vector3(0, 0, 0);
	    _start = inOrbSource;
  	    _lastPosition = new Point(0, 0);
	    _currentPosition = new Point(0, 0);
	    // A negative start time holds the orb back for inAppearenceDelay seconds; advanceTime_call
	    // counts it up to zero before doing anything else.
	    _startupAccumulatedTime = -inAppearenceDelay;
		_type = inOrbType;
		_orbsGroup = inOrbsList;

		string spriteName = null;
        Sprite orbSprite = null;
		// Attribute orbs use id 0 or 1 to pick a sprite. Pearl and gem orbs are also renamed to
		// their type, and OnDestroy checks that name for "gem".
		if( _type == "attribute" )
		{
        	if( inOrbId == 0 ) 
				spriteName = "gemBase5";
	        if( inOrbId == 1 )
	            spriteName = "gemBase2";
            orbSprite = AssetBundles.AssetBundleManager.LoadSprite( "zkpond", spriteName );
		}
		else if( _type == "pearl" )
		{
			this.name = _type;
			spriteName = "Large_Pearl";
     	   orbSprite = AssetBundles.AssetBundleManager.LoadSprite( "zkassets", spriteName );
		}
		else if( _type == "gem" ) 
		{
			this.name = _type;
			spriteName = GemDataClass.GemColourTextureNameFromID( inOrbId );
            orbSprite = AssetBundles.AssetBundleManager.LoadSprite( "zkpond", spriteName );
		}

		if( _orbsGroup != null )
		{
			_orbsGroup.Add( this );
		}

		// Orbs with no group are pre-pickup: visible, without a trail, and skipped by the frame
		// update until AccelerateToDestinationFromFlower clears this. Orbs in a group start hidden
		// and with a trail.
		_isBeforePickup = _orbsGroup == null;

		_orb = new GameObject().AddComponent<EasyMonoBehaviour>();
		_orb.gameObject.name = "Orb";
		_orb.gameObject.transform.SetParent( this.gameObject.transform );
    	SpriteRenderer orbRenderer = _orb.gameObject.AddComponent<SpriteRenderer>();
    	orbRenderer.sprite = orbSprite;

		// Orbs from a source carrying FlowerTreasureClass are drawn at 0.7 scale, all others at
		// 0.4.
		_orb.scaleY = _orb.scaleX = inOrbSource.GetComponent<FlowerTreasureClass>() != null ? 0.7f : 0.4f;
		_orb.gameObject.SetActive( _isBeforePickup );
	    _orb.SetXY( 0, 0 );
	    _orb.z = 0;

		if( !_isBeforePickup )
		{
			AddTrail();
		}

		if( _allOrbsList == null )
		{
			_allOrbsList = new List<OrbClass>();
		}
		// A second Initialise on the same orb is reported and the orb is not added to the list
		// again.
		if( _allOrbsList.Contains( this ) )
		{
			GameClass.HandleError( "Reinitialization of a " + _type + " OrbClass is unexpected.", true );
		}
		else 
		{
			_allOrbsList.Add( this );
		}
    }

	//-----------------------------------------------------------------------------
	void AddTrail()
	{
		_trail = new List<EasyMonoBehaviour>();

		if( _trailDot == null )
		{ // common image in multiple orbs - use static to avoid creating the sprite multiple times
            _trailDot = AssetBundles.AssetBundleManager.LoadSprite( "zkassets", "TrailDotWhite" );
		}

        for(int i = 0; i < TRAIL_LENGTH; i++) 
	    {
			_trail.Add( new GameObject().AddComponent<EasyMonoBehaviour>() );
	  	    _trail[i].gameObject.name = "Trail-" + i;
	    	SpriteRenderer trailRenderer = _trail[i].gameObject.AddComponent<SpriteRenderer>();
	    	trailRenderer.sprite = _trailDot;

			// Dot 0 gets alpha 0.6 and the rest get 1 - 0.2i, giving 0.6, 0.8, 0.6, 0.4, 0.2;
			// scale falls 1.0, 0.8, 0.6, 0.4, 0.2.
			_trail[i].alpha = (i == 0 ? 0.6f : 1 - (i * 0.2f));
		    _trail[i].scaleY = _trail[i].scaleX = (1.0f - (i * 0.2f));
	        _trail[i].gameObject.SetActive( false );
			// Dots hang off this object rather than the inner orb, so they are positioned
			// independently of it.
			_trail[i].gameObject.transform.SetParent( this.gameObject.transform );
	    }
	}

	//-----------------------------------------------------------------------------
	public static void FrameUpdate()
	{
		if( _allOrbsList != null )
		{
			for( int index = _allOrbsList.Count-1; index >= 0; --index )
			{
				_allOrbsList[index].InternalFrameUpdate();
			}
		}
	}
	//-----------------------------------------------------------------------------
	void InternalFrameUpdate()
	{
	    // Outside release mode, errors propagate. In release mode they are reported and the
	    // failing orb is disposed, so the loop goes on to the remaining orbs.
	    if (!DeviceDetailsClass.Obj.InReleaseMode)
	    {
	        advanceTime_call();
	    }
	    else
	    {
	    try
	    {
	    advanceTime_call();
	    }
	    catch( Exception ex )
	    {
	
			GameClass.HandleError("[catch OrbClass::advanceTime] Error " + ex.Message + ", " + ex.StackTrace, false);
	
	        dispose();
	    }
	    }
	}
	
    //-----------------------------------------------------------------------------
    void advanceTime_call()
    {
        // Capped at Time.maximumDeltaTime so a long frame cannot throw the orb far along its path.
        float frameSeconds = Mathf.Min(Time.maximumDeltaTime, Time.deltaTime);

        if (transform.parent == null || _isBeforePickup || PondClass.Paused)
            return;

	    if( _startupAccumulatedTime < 0 )
	    {
	        _startupAccumulatedTime += frameSeconds;
		    
        	// On the frame the delay ends, each later group member takes the first orb's two
        	// angles plus a quarter turn.
        	if( _startupAccumulatedTime >= 0 && _orbsGroup != null && _orbsGroup.Count > 0 && this != _orbsGroup[0] )
        	{
    		    _theta1 = _orbsGroup[0]._theta1 + (Mathf.PI / 2);
    		    _theta2 = _orbsGroup[0]._theta2 + (Mathf.PI / 2);
        	}
	        return;
	    }

	    PlayerFishClass fish = transform.parent.gameObject.GetComponent<PlayerFishClass>();
	    if ( fish != null )
	    {
	        _lastPosition.setTo( _orb.x, _orb.y );
	    
	        // The ellipse turns once every 10 s (speed1) while the orb laps it once every 2 s
	        // (speed2).
	        _theta1 += frameSeconds * speed1;
	        _theta2 += frameSeconds * speed2;
	    
	        float[] offsets = new float[] { 0, .24f, .46f, .66f, .82f };
		    for( int i = 0; i < TRAIL_LENGTH; i++ ) 
	  	    {
	  	        // Each point lies on a 75 by 55 ellipse, which is then rotated by theta1; the dots
	  	        // lag theta2 by the offsets, in radians. With both angles at 0, dot 0 and the orb
	  	        // sit at (75, 0).
	  	        float x1 = Mathf.Cos(_theta2 - offsets[i]) * r1;
	  	        float y1 = Mathf.Sin(_theta2 - offsets[i]) * r2;
	  	        _trail[i].x = (x1 * Mathf.Cos(_theta1)) - (y1 * Mathf.Sin(_theta1));
	  	        _trail[i].y = (x1 * Mathf.Sin(_theta1)) + (y1 * Mathf.Cos(_theta1));
	  	        if( i == 0 )
	  	        {
	  	            _orb.x = _trail[i].x;
	  	            _orb.y = _trail[i].y;
	  	        }
	  	        if( !_trail[i].gameObject.activeSelf )
	  	        {
					_trail[i].gameObject.SetActive(true);
	  	        }
	  	    }
            if( !_orb.gameObject.activeSelf )
            {
                _orb.gameObject.SetActive(true);
            }
	  	    
	  	    if( _start != null )
	  	    {
	  	        _startupAccumulatedTime += frameSeconds;
	            
	  	        const float startupDuration = 0.5f;
	  	        if( _startupAccumulatedTime < startupDuration ) 
	  	        {
	                // The source's origin in world space is used, except that for an
	                // EasyMonoBehaviour source its x and y are added to the main camera's
	                // position.
	                Vector3 oldPos = _start.transform.TransformPoint( 0, 0, 0 );
					if( _start.GetComponent<EasyMonoBehaviour>() != null )
					{
						Vector3 delta = new Vector3( _start.GetComponent<EasyMonoBehaviour>().x, _start.GetComponent<EasyMonoBehaviour>().y, 0 );
						oldPos = Camera.main.transform.position + delta;
					}
	  	            Vector3 local = transform.InverseTransformPoint( oldPos );
	  	    		_currentPosition.setTo( local.x, local.y );
	  	            
	  	            // Over 0.5 s the orb slides from the source to its orbit point: at 0.25 s mix
	  	            // is 0.5 and the orb sits halfway. Meanwhile every dot is stacked on the orb.
	  	            float mix = _startupAccumulatedTime / startupDuration;
	          	    _orb.x = ((1 - mix) * _currentPosition.x) + (mix * _orb.x);
	          	    _orb.y = ((1 - mix) * _currentPosition.y) + (mix * _orb.y);
	  	            
	  	            for(int i = 0; i < TRAIL_LENGTH; i++) 
    	  	        {
    	  	            _trail[i].x = _orb.x;
    	  	            _trail[i].y = _orb.y;
    	  	        }
	  	        }
	  	        else
	  	        {
	  	    		// Clearing the source ends the blend for good and resets the timer.
	  	    		_start = null;
	  	    		_startupAccumulatedTime = 0;
	  	        }
	  	    }
	  	    
	  	    _currentPosition.setTo( _orb.x, _orb.y );

			// A pending flight is retried on every orbit frame until its heading condition passes.
			if( _keepTryingToAccelerateToDestination )
			{
				AccelerateToDestination_internal( frameSeconds );
			}
	    }
	    else if( transform.parent == _end.transform ) // we got there, but _end may have been set to null when start isn't
	    {
	        if( !_orb.gameObject.activeSelf )
	        {
                _orb.gameObject.SetActive(true);
	        }
    	    _lastPosition.setTo( _orb.x, _orb.y );
    	    // In flight, the accelerators produce the orb's holder-local coordinates each frame
    	    // and the trail collapses onto it.
    	    _orb.x = _acceleratorX.FrameUpdate();
    	    _orb.y = _acceleratorY.FrameUpdate();
    	    _currentPosition.setTo( _orb.x, _orb.y );
    
    	    for(int i = 0; i < TRAIL_LENGTH; i++) 
    	    {
    	        _trail[i].x = _orb.x;
    	        _trail[i].y = _orb.y;
				if( !_trail[i].gameObject.activeSelf )
				{
					_trail[i].gameObject.SetActive( true );
				}
    	    }
    
    	    // Arrival needs both coordinates to equal their destinations exactly; the callback
    	    // runs before the orb is destroyed.
    	    if( _orb.x == _acceleratorX.Destination && _orb.y == _acceleratorY.Destination ) 
    	    {
    	        if( _accelerateToDestinationCallback != null )
    	        {
    				_accelerateToDestinationCallback();
    	        }
                dispose();
    	        return;
    	    }
	    }

	    // Kept as the divisor for the launch velocity estimate in
	    // AccelerateToDestination_internal.
	    _lastFrameSeconds = frameSeconds;
    }

	//-----------------------------------------------------------------------------
	public void AccelerateToDestinationFromFishOrbit( GameObject inEnd, float inX, float inY, float inDelay, BasicCallback inCallback )
	{
		AccelerateToDestination( inEnd, inX, inY, inDelay, inCallback );
	}

	//-----------------------------------------------------------------------------
	public void AccelerateToDestinationFromFlower( GameObject inEnd, float inX, float inY, float inDelay, BasicCallback inCallback )
	{
		// Clears pre-pickup so the frame update will step the orb, and passes inNow so the heading
		// check is skipped and the orb launches within this call.
		_isBeforePickup = false;
		AccelerateToDestination( inEnd, inX, inY, inDelay, inCallback );
		AccelerateToDestination_internal( 0f, true );
	}

	//-----------------------------------------------------------------------------
	void AccelerateToDestination( GameObject inEnd, float inX, float inY, float inDelay, BasicCallback inCallback )
	{
		_accelerateToDestinationEnd = inEnd; 
		_accelerateToDestinationX = inX; 
		_accelerateToDestinationY = inY; 
		_accelerateToDestinationDelay = inDelay; 
		_accelerateToDestinationCallback = inCallback;
		// Zeroed positions and a 0.01 s frame time let a flight start before any orbit frame. Both
		// points then map to the orb's own position, so the estimated launch speed is 0 / 0.01 =
		// 0.
		_tempV1 = new Vec2(0, 0);
		_tempV2 = new Vec2(0, 0);
		_keepTryingToAccelerateToDestination = true;
	    _lastPosition.x = 0;
	    _lastPosition.y = 0;
	    _currentPosition.x = 0;
	    _currentPosition.y = 0;
		_lastFrameSeconds = 0.01f;
	}

	//-----------------------------------------------------------------------------
	void AccelerateToDestination_internal( float inFrameSeconds, bool inNow = false )
	{
		// Both stored points are in this object's local space; they are turned into world
		// positions so they can be compared against the target.
		Vector3 localLastPosition = transform.TransformPoint( _lastPosition.x, _lastPosition.y, 0 );
		_lastPosition.setTo( localLastPosition.x, localLastPosition.y );
		Vector3 localPosition = transform.TransformPoint( _currentPosition.x, _currentPosition.y, 0 );
		_currentPosition.setTo( localPosition.x, localPosition.y );

		Vector3 newTargetPosition = _accelerateToDestinationEnd.transform.TransformPoint( _accelerateToDestinationX, _accelerateToDestinationY, 0 );
		_tempV1.Set( newTargetPosition.x - localLastPosition.x, newTargetPosition.y - localLastPosition.y );
		_tempV2.Set( localPosition.x - localLastPosition.x, localPosition.y - localLastPosition.y );
		
		var angleDiff = Mathf.Abs( _tempV1.AngleBetween( _tempV2 ) );
		// The flight waits, counting the delay down, while the orb's last step points more than
		// PI/8 (22.5 degrees) away from the target. It launches once aligned, once the delay runs
		// out, or at once when inNow is set.
		if( angleDiff > Mathf.PI / 8 && !inNow && _accelerateToDestinationDelay > 0 )
		{
			_accelerateToDestinationDelay -= inFrameSeconds;
		}
		else
		{
			_keepTryingToAccelerateToDestination = false;
			
			_end = _accelerateToDestinationEnd;
			
			// The last two points are re-expressed in the holder's space so they stay valid after
			// reparenting.
			Vector3 localStartElasticMovePosition = _end.transform.InverseTransformPoint( localLastPosition );
			Vector3 localEndElasticMovePosition = _end.transform.InverseTransformPoint( localPosition );
			_lastPosition.setTo( localStartElasticMovePosition.x, localStartElasticMovePosition.y );
			_currentPosition.setTo( localEndElasticMovePosition.x, localEndElasticMovePosition.y );
			
	        if( _end == PondClass.Obj.GetHolder( PondClass.eHolder.Symbol ) )
	        {
				AudioClass.Play("Zen_SFX_GemPortal");
	            transform.SetParent(_end.transform);
	        }
			else
			{
	            transform.SetParent(_end.transform);
			}

			// Arrange the trail again, it made sense to just remove this from the display while it is waiting to accel to the next thing
			if( _trail == null )
			{
				AddTrail();
			}
			
        	// The orb is placed at the holder-local end point just computed, and this object's own
        	// x and y are zeroed.
        	gameObject.SetActive( true );
		    _orb.x = _currentPosition.x;
		    _orb.y = _currentPosition.y;
		    x = 0;
		    y = 0;
			_acceleratorX = new AcceleratorClass( 1 ); // second just to make it faster
			_acceleratorY = new AcceleratorClass( 1 );

			// Launch speed is the last frame's displacement over its time, capped at 250: moving
			// (3, 4) in 0.01 s gives 500, which is scaled down to 250.
			var speedX = (_currentPosition.x - _lastPosition.x) / _lastFrameSeconds;
			var speedY = (_currentPosition.y - _lastPosition.y) / _lastFrameSeconds;
			TempObjectsPool._vector2.Set( speedX, speedY );

			// Need to make the current speed used by acceleratorX/Y
			if (TempObjectsPool._vector2.length > MAX_ORB_SPEED)
			{
				TempObjectsPool._vector2.Normalize().Scale(MAX_ORB_SPEED); 
			}

			speedX = TempObjectsPool._vector2.x;
			speedY = TempObjectsPool._vector2.y;

			_acceleratorX.Setup( _accelerateToDestinationX, _orb.x, speedX, 300, 0 );
			_acceleratorY.Setup( _accelerateToDestinationY, _orb.y, speedY, 300, 0 );
		}
	}

	//-----------------------------------------------------------------------------
	public string Type
	{
		get { return _type; }
	}

	//-----------------------------------------------------------------------------
	void RemoveTrail() // destroy as if it is very detatched from the tree
	{
		if( _trail == null )
		{
			return;
		}
		for( int index = _trail.Count-1; index >= 0; --index )
		{
			GameObject.Destroy( _trail[index] );
			_trail[index] = null;
		}
		_trail = null;
	}

	//-----------------------------------------------------------------------------
	public void dispose()
	{
	    GameObject.Destroy(this.gameObject);
		// cleaned in OnDestroy
	}
	//-----------------------------------------------------------------------------
	void OnDestroy()
	{
		// The _orb check makes cleanup run only once. A "gem"-named orb also sets
		// GemsNeedToBeCrafted on the pond's gem crafting button controller.
		if( _orb != null )
		{
			if( this.gameObject.name == "gem" )
			{
				PondClass.Obj.GemCraftingButtonController.GemsNeedToBeCrafted = true;
			}
			RemoveTrail();
			if( _orbsGroup != null && _orbsGroup.Contains( this ) )
			{
				_orbsGroup.Remove( this );
			}
			if( _allOrbsList != null && _allOrbsList.Contains( this ) )
			{
				_allOrbsList.Remove( this );
			}

			GameObject.Destroy( _orb.gameObject );
			_orb = null;
		}
	}
}
