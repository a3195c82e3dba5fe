/*
 * Drives a fish made of a skinned mesh plus tail, fin and eye sprites. Initialise caches the mesh
 * bones and their child sprites once, then on every call sets colours and textures from asset
 * bundles, or a see-through black silhouette when the base colour index is -1. Each
 * UpdateAnimation, called by Update when auto-animating or by outside code with a speed and steer
 * angle, walks the bone chain from the head. Each bone's angle blends a travelling cosine swim
 * wave with an angle that trails last frame's positions, and those positions are kept relative to
 * the head in two per-bone arrays. The tail scale, fins and eye blinks are then updated.
 * Initialise has to run before UpdateAnimation, alpha, EyesOpen or OrderInLayer do anything,
 * because those read the bones and renderers it caches.
 */
using System;
using UnityEngine;
using lib.utils;
using AssetBundles;

public class FishAnimationClass : EasyMonoBehaviour
{
    public GameObject MarkerPrefab;

    private Vector3 swimAxis = new Vector3(1, 0, 0);

    private const float BODY_FLEX_FACTOR = 0.0175f;
    /// <summary>
    /// Swim wave base amplitude: 3 degrees in radians.
    /// </summary>
    private const float SWIMANIMATION_MAGNITUDE_FACTOR = 3 * Mathf.PI / 180;
    private const float SWIMANIMATION_SPEED = 9.5f;          //SWIMMING ANIMATION SPEED    
    /// <summary>
    /// Largest angle a trailing bone may turn from its parent: 18 degrees in radians.
    /// </summary>
    private const float ANGLE_LIMIT = 18 * Mathf.PI / 180;
    /// <summary>
    /// Speeds are clamped to this range, so even a still fish keeps swimming at 23.5/155 ≈ 15% of
    /// full phase speed.
    /// </summary>
    private const float MIN_VELOCITY_SWIMANIMATION = 23.5f;
    private const float MAX_VELOCITY = 155;
    private const float SILHOUETTEALPHA = 0.3f;

    /// <summary>
    /// Weight of the cosine swim wave against the trailing angle, kept in 0..1: 1 means pure swim
    /// wave, 0 means pure trailing.
    /// </summary>
    private float _blendSwimFactor = 1;
    /// <summary>
    /// Phase clocks, advanced by frame time scaled by speed over MAX_VELOCITY.
    /// </summary>
    private float _timeAccumulator = 0;
    private float _tailTimeAccumulator = 0;
    private float _lastSteerAngleRadians = 0;
    /// <summary>
    /// Index 0 stays 0, and the other entries are refilled on every Initialise call.
    /// </summary>
    private float[] _boneLengths = null;

    private GameObject[] _boneMarkers = null;


    /// <summary>
    /// Parent-local head position at the end of the previous update, with float.MaxValue in both
    /// axes meaning "not yet sampled".
    /// </summary>
    private Vec2 _lastFrameHeadPosition;
    private Vec2 _currentBonePosition;
    private Vec2 _boneDirection;
    private Vec2 _currentBonePositionBlended;
    private Vec2 _headMovementThisFrame;
    private Vec2 _parentBonePosition;
    /// <summary>
    /// Bone positions relative to the head, stored after subtracting this frame's head movement so
    /// that next frame they sit in the new head-relative frame. Flow positions follow the trailing
    /// angle, and Blended positions follow the final blended angle.
    /// </summary>
    private Vec2[] _lastFrameBonePositionsFlow = null;
    private Vec2[] _lastFrameBonePositionsBlended = null;


    public GameObject biteAnimObject;
    public GameObject agilityParticle;
    public GameObject agilityParticle2;
    public GameObject speedGlow;
    public GameObject speedParticle;

    public int InitialOrderInLayer =0;

    /// <summary>
    /// Base local rotation for each bone, assigned before every Rotate so each frame's angle
    /// replaces the last one rather than adding to it.
    /// </summary>
    private Quaternion[] _q;
    private Transform[] _bones;
    private float[] _bonesRotation;

    private bool _tailGlow = false;
    private bool _finGlow = false;

    private Transform _tail;
    private SpriteRenderer _tailGlowRenderer;
    private Vector3 _tailLocalScale;

    private SkinnedMeshRenderer _skinRenderer;
    private SpriteRenderer _tailRenderer; //tail
    private SpriteRenderer _eyesClosedRenderer;
    private SpriteRenderer _eyesOpenedRenderer;
    private FishFinClass _fin1;
    private FishFinClass _fin2;
    private Transform _eyesClosed;
    private Transform _eyesOpened;
    private bool _eyesOpen = true;
    private int _nextEyesTick;
    private bool _initialised = false;
    /// <summary>
    /// -1 marks the silhouette look, and the alpha setter reads it.
    /// </summary>
    private float _colorBaseIndex = -1;
    public bool isActiveParticles = false;

    //set the normal position of the sprite. it usually means the angle that sprite use to fixed swimming
    private float _initialOrientationInRadiansAnticlockwiseFrom3oClock = 0;

    //for goblins self-animation
    private float _alpha = 1;
    private bool _shouldAutoAnimate;

    private const string SERVER_ZK_SKINS_AB_NAME = "server_zkskins";

    /// <summary>
    /// Expects three '~'-separated integers that go to Initialise as skin index, base colour index
    /// and spot colour index, so "3~5~1" calls Initialise(3, 5, 1, ...) with both boosts off. It
    /// returns false without touching anything when there is no '~', the part count is not 3, any
    /// part fails to parse, or the skin is missing from the bundle.
    /// </summary>
    public bool TryInitialise(string inPatternString, bool inShouldAutoAnimate, float inInitialOrientationInRadiansAnticlockwiseFrom3oClock = 0)
    {
        if (inPatternString.Contains("~"))
        {
            var patternStrings = inPatternString.Split('~');
            bool isValidPatternString = patternStrings.Length == 3;
            int skinIndex, pattern_id;
            int pattern_colorlayer_id = -1;
            if (isValidPatternString &&
                int.TryParse(patternStrings[0], out skinIndex) &&
                int.TryParse(patternStrings[1], out pattern_id) &&
                int.TryParse(patternStrings[2], out pattern_colorlayer_id) && DoesAssetBundleContainPattern(skinIndex))
            {
                Initialise(skinIndex, pattern_id, pattern_colorlayer_id, false, false, inShouldAutoAnimate, inInitialOrientationInRadiansAnticlockwiseFrom3oClock);
                return true;
            }
        }
        return false;
    }

    /// <summary>
    /// The first call does the one-time setup of bones, sprites and positions. Later calls only
    /// reset bone rotations, glow flags, colours, textures and sorting order.
    /// </summary>
    public void Initialise(int inSkinPatternIndex, int inColourBaseIndex, int inColourSpotIndex, bool inHasAgilityBoost, bool inHasSpeedBoost, bool inShouldAutoAnimate,
                           float inInitialOrientationInRadiansAnticlockwiseFrom3oClock = 0)
    {
        if (_initialised == false)
        {
            _initialOrientationInRadiansAnticlockwiseFrom3oClock = inInitialOrientationInRadiansAnticlockwiseFrom3oClock;

            _shouldAutoAnimate = inShouldAutoAnimate;
            _timeAccumulator = 0;
            _tailTimeAccumulator = 0;

            _skinRenderer = GetComponentInChildren<SkinnedMeshRenderer>(true);
            _bones = _skinRenderer.bones;
            _bonesRotation = new float[_bones.Length];
            _q = new Quaternion[_bones.Length];
            // numBones reads _bones.Length, so this must come after _bones is assigned.
            _boneLengths = new float[numBones];
            _boneLengths[0] = 0; //The head bone just doesnt have a length because it has no end effector... Thats ok

            _lastFrameBonePositionsFlow = new Vec2[_bones.Length];
            _lastFrameBonePositionsBlended = new Vec2[_bones.Length];

            _lastFrameHeadPosition = new Vec2(0, 0);
            _lastFrameHeadPosition.Set(float.MaxValue, float.MaxValue);
            _currentBonePosition = new Vec2(0, 0);
            _boneDirection = new Vec2(0, 0);
            _currentBonePositionBlended = new Vec2(0, 0);
            _headMovementThisFrame = new Vec2(0, 0);
            _parentBonePosition = new Vec2(0, 0);

            // Expected hierarchy: the last bone's first child holds TailClass (which holds
            // TailGlow), bone 1 holds both fin sprites, and bone 0 holds both eye sprites.
            Transform tailJoint = _bones[_bones.Length - 1];
            Transform body = tailJoint.transform.GetChild(0);
            _tail = body.FindChild("TailClass");
            if (_tail == null)
            {
                throw new System.Exception("_tailNoGlow == null");
            }
            _tailRenderer = _tail.GetComponent<SpriteRenderer>();
            _tailGlowRenderer = _tail.FindChild("TailGlow").GetComponent<SpriteRenderer>();
            _tailLocalScale = _tail.transform.localScale;

            //fish's fins are on the second bone
            Transform fins = _bones[1];
            _fin1 = fins.FindChild("FinSprite1").GetComponent<FishFinClass>();
            _fin1.Initialise();

            _fin2 = fins.FindChild("FinSprite2").GetComponent<FishFinClass>();
            _fin2.Initialise();

            Transform headJoint = _bones[0];
            Transform head = headJoint.transform;
            _eyesClosed = head.transform.FindChild("EyeSpriteClosed");
            _eyesOpened = head.transform.FindChild("EyeSpriteOpen");

            _eyesClosedRenderer = _eyesClosed.GetComponent<SpriteRenderer>();
            _eyesOpenedRenderer = _eyesOpened.GetComponent<SpriteRenderer>();

            EyesOpen = true;
        }

        // Set after the one-time block so the fins and tail glow renderer already exist on the
        // first call.
        FinGlow = inHasAgilityBoost;
        TailGlow = inHasSpeedBoost;

        for (int i = 0; i < numBones; ++i)
        {
            _q[i] = new Quaternion();

            if (_initialised == false)
            {
                _lastFrameBonePositionsFlow[i] = new Vec2(0, 0);
                _lastFrameBonePositionsBlended[i] = new Vec2(0, 0);
            }

            _bonesRotation[i] = 0;
            if (i > 0)
            {
                // Length is the bone's offset from its parent times the x scale of the root bone's
                // parent. It is recomputed on every call, so a new scale is picked up by
                // re-initialising.
                _boneLengths[i] = _bones[i].localPosition.magnitude * _bones[0].parent.localScale.x;
            }
            if (_boneMarkers != null)
            {
                _boneMarkers[i] = Instantiate(MarkerPrefab) as GameObject;
            }
        }

        Color baseColor;
        Color spotColor;

        // Silhouette: black at SILHOUETTEALPHA with the silhouette texture, and further down the
        // eyes get alpha 0 so they vanish.
        if (inColourBaseIndex == -1)
        {
            var texture = AssetBundleManager.LoadAssetVariant<Texture2D>("zkassets", "SkinSilhouette", false);

            baseColor = spotColor = Color.black;
            baseColor.a = spotColor.a = SILHOUETTEALPHA;
            _skinRenderer.material.SetTexture("_MainTex", texture);
        }
        else
        {
            // The colour tables are indexed directly, so an index outside them throws here.
            baseColor = GeneticsClass.BASE_COLOURS[inColourBaseIndex];
            spotColor = GeneticsClass.SPOT_COLOURS[inColourSpotIndex];

			// Uses the same asset name that DoesAssetBundleContainPattern checks.
			var skinTexture = AssetBundleManager.LoadAssetVariant<Texture2D>(SERVER_ZK_SKINS_AB_NAME, "skin" + Common.ZeroPad(inSkinPatternIndex, 2), false);
			var overlayTexture = AssetBundleManager.LoadAssetVariant<Texture2D>("zkassets", "SkinOverlay", false);
            var maskTexture = AssetBundleManager.LoadAssetVariant<Texture2D>("zkassets", "SkinAlphaMask", false);

            _skinRenderer.material.SetTexture("_SpotTex", skinTexture);
            _skinRenderer.material.SetTexture("_OverlayTex", overlayTexture);
            _skinRenderer.material.SetTexture("_MainTex", maskTexture);
        }

        _skinRenderer.material.SetColor("_BaseColor", baseColor);
        _skinRenderer.material.SetColor("_SpotColor", spotColor);
        _tailRenderer.color = baseColor;
        _fin1.SetColor(baseColor);
        _fin2.SetColor(baseColor);

        // Refreshes the fins now instead of waiting for the next UpdateAnimation.
        ForceFinUpdate();

        if (inColourBaseIndex == -1)
        {
            baseColor.a = 0;
            _eyesClosedRenderer.color = baseColor;
            _eyesOpenedRenderer.color = baseColor;
        }
        else
        {
            _eyesClosedRenderer.color = Color.white;
            _eyesOpenedRenderer.color = Color.white;
        }

        if (!_initialised)
        {
            InitBonePositions();

            //Update the body once so its in its `final` position, the reason this has to be done here is because on the first frame
            //Time.deltaTime will be huge and thus the fish body will jump all over the place
            if (_shouldAutoAnimate)
            {
                Update();
            }
        }

        // Every Initialise puts the sorting order back to InitialOrderInLayer.
        OrderInLayer = InitialOrderInLayer;

        _initialised = true;
        _colorBaseIndex = inColourBaseIndex;
    }

    public static bool DoesAssetBundleContainPattern(int inPatternIndex)
    {
		return AssetBundleManager.DoesAssetBundleVariantContainAsset (SERVER_ZK_SKINS_AB_NAME, "skin" + Common.ZeroPad (inPatternIndex, 2));
    }

    public void ScaleByLevel(int inLevel, float inMaxSize = 0.8f)
    {
        // Levels above 4 get the maximum, and lower levels grow 0.1 per level up to it. With the
        // default 0.8: level 1 gives 0.5, level 4 gives 0.8, and level 0 gives 0.4.
        float scale = inLevel > 4 ? inMaxSize : inLevel * 0.1f + inMaxSize - 0.4f;
        scaleXY = scale;
    }

    /// <summary>
    /// Lays the bones out in a straight line behind the head, pointing along -x turned by the
    /// initial orientation. Only the first Initialise runs this, and all _bonesRotation entries are
    /// 0 then. For example, orientation 0 and lengths [0,1,1] give positions (0,0), (-1,0), (-2,0).
    /// </summary>
    private void InitBonePositions()
    {
        _lastFrameBonePositionsFlow[0].Set(0, 0);
        _lastFrameBonePositionsBlended[0].Set(0, 0);

        for (int i = 1; i < numBones; ++i)
        {
            Vec2 boneDirection = new Vec2(-_boneLengths[i], 0);
            boneDirection.rotate(_initialOrientationInRadiansAnticlockwiseFrom3oClock);

            Vec2 thisBoneOriginalDirection = new Vec2(0, 0);
            thisBoneOriginalDirection.Copy(boneDirection);
            thisBoneOriginalDirection.rotate(_bonesRotation[i - 1]);

            // Resets to the base rotation and then applies the stored angle, here 0, around
            // swimAxis.
            _bones[i].transform.localRotation = _q[i];
            _bones[i].transform.Rotate(swimAxis, _bonesRotation[i] * Mathf.Rad2Deg);

            _lastFrameBonePositionsFlow[i].Set(thisBoneOriginalDirection.x, thisBoneOriginalDirection.y).Sum(_lastFrameBonePositionsFlow[i - 1]);
            // Sums onto the Flow array's previous bone, so both arrays start identical.
            _lastFrameBonePositionsBlended[i].Set(thisBoneOriginalDirection.x, thisBoneOriginalDirection.y).Sum(_lastFrameBonePositionsFlow[i - 1]);
        }

        if (_boneMarkers != null)
        {
            UpdateBoneMarkers();
        }
    }

    public void Update()
    {
        if (_shouldAutoAnimate)
        {
            // Frame time is capped at Time.maximumDeltaTime, and the tick is milliseconds since
            // start. Speed 0 is clamped up to MIN_VELOCITY_SWIMANIMATION, and the steer angle is
            // 0.
            UpdateAnimation(Mathf.Min(Time.maximumDeltaTime, Time.deltaTime), Mathf.FloorToInt(Time.time * 1000), 0, 0);
        }
    }

    /// <summary>
    /// Order matters: head movement is measured first, the chain is walked from bone 1 outward, and
    /// the head position is stored last so the next call can measure movement against it.
    /// </summary>
    public void UpdateAnimation(float inElapsedSeconds, int inCurrentUpdateTick, float inSpeed, float inSteerAngleRadians, bool inEyesForcedClosed = false)
    {
        // The first update samples the head, so the measured movement is zero instead of huge.
        if (_lastFrameHeadPosition.x == float.MaxValue && _lastFrameHeadPosition.y == float.MaxValue)
        {
            _lastFrameHeadPosition.Set(gameObject.transform.localPosition);
        }
            
        _headMovementThisFrame.Set(gameObject.transform.localPosition.x - _lastFrameHeadPosition.x,
                                   gameObject.transform.localPosition.y - _lastFrameHeadPosition.y);

        _bones[0].transform.localRotation = _q[0];
        // The head bone takes the steer angle as an absolute rotation each frame.
        _bones[0].transform.Rotate(swimAxis, inSteerAngleRadians.NormaliseAngleRadians() * Mathf.Rad2Deg);

        float animVelocity = Mathf.Clamp(inSpeed, MIN_VELOCITY_SWIMANIMATION, MAX_VELOCITY);

        // Timing comes from Time.deltaTime capped the same way Update caps it.
        float animFrameTime = Mathf.Min(Time.maximumDeltaTime, Time.deltaTime);

        //both force and time contribut to angular speed
        _timeAccumulator += animFrameTime * animVelocity / MAX_VELOCITY;

        //Oscilation(add body's movement) = A*sin (wt+radian*n), n=1,2 . . .
        float angleChangeThisFrame = Mathf.Abs(inSteerAngleRadians - _lastSteerAngleRadians);


        // Steering change this frame as a fraction of 0.03 radians, clamped to 0..1, so a change
        // of 0.015 radians gives 0.5.
        float wtf = Mathf.Clamp(angleChangeThisFrame / 0.03f, 0, 1);
        _lastSteerAngleRadians = inSteerAngleRadians;


        bool useCosineEffect = true;


        // Three bands. A moderate turn (0.35–0.7) fades the swim weight down at 20 per second,
        // about 0.05 s to zero. A sharp turn above 0.7 (more than 0.021 rad) drops it to 0 at
        // once. Steady swimming raises it at 0.45 per second, about 2.2 s from 0 to 1, and only
        // while it is rising do bones start from the Flow positions.
        if (wtf <= 0.7f && wtf >= 0.35f)
        {
            if (_blendSwimFactor > 0)
            {
                _blendSwimFactor -= 20 * animFrameTime;
                _blendSwimFactor = Mathf.Clamp(_blendSwimFactor, 0, 1);
            }
        }
        else if (wtf > 0.7f)
        {
            _blendSwimFactor = 0;
        }
        else
        {
            if (_blendSwimFactor < 1)
            {
                _blendSwimFactor += 0.45f * animFrameTime;
                _blendSwimFactor = Mathf.Clamp(_blendSwimFactor, 0, 1);
                useCosineEffect = false;
            }
        }


        float offset;

        // Holds the parent's absolute angle, starting with the head's steer angle and replaced by
        // each bone's blended angle.
        float angleToUse = inSteerAngleRadians;
        // Stored positions are relative to last frame's head, so in that frame the head now sits
        // at its movement vector.
        _parentBonePosition.Copy(_headMovementThisFrame);
        for (int i = 1; i < numBones; ++i)
        {
            // Lagging 0.52 radians per bone makes the wave travel toward the tail.
            offset = _timeAccumulator * SWIMANIMATION_SPEED - (float)i * 0.52f; // bigger number bigger phase
            // Amplitude grows along the body: bone 1 swings about 3.05 degrees and bone 5 about 3
            // × (1 + 0.0175 × 65.7) ≈ 6.45 degrees.
            float bonesRotationThisFrame = SWIMANIMATION_MAGNITUDE_FACTOR * (1 + BODY_FLEX_FACTOR * Mathf.Pow(i, 2.6f)) * Mathf.Cos(offset); // bigger the number bigger angel

            if (useCosineEffect)
            {
                _currentBonePosition.Copy(_lastFrameBonePositionsBlended[i]); // last bones' position
            }
            else
            {
                _currentBonePosition.Copy(_lastFrameBonePositionsFlow[i]); // last bones' position
            }


            //Set the direction of the end effector (which for now well let say is the previous bone)
            _boneDirection.Set(_currentBonePosition.x - _parentBonePosition.x,
                                   _currentBonePosition.y - _parentBonePosition.y).Normalize();


            //Set the end effector's positomn using that normal direction together with the original lengths of the bones
            _currentBonePosition.Set(_parentBonePosition.x + _boneDirection.x * _boneLengths[i],
                                     _parentBonePosition.y + _boneDirection.y * _boneLengths[i]);


            //Calculate angle in radians
            float angle = Mathf.Atan2(_parentBonePosition.y - _currentBonePosition.y, _parentBonePosition.x - _currentBonePosition.x);

            //Normalise it ( -Pi decreasing clockwise <-> +Pi)
            float angleChange = Common.NormaliseAngleRadians(angle - angleToUse);

            //Clamp to within legal bounds
            float clampedAngleChange = Mathf.Clamp(angleChange, -ANGLE_LIMIT, ANGLE_LIMIT);

            // The final rotation relative to the parent mixes the swim wave and the trailing
            // angle, which is clamped to ±18 degrees, by _blendSwimFactor.
            _bonesRotation[i] = _blendSwimFactor * bonesRotationThisFrame + (1 - _blendSwimFactor) * clampedAngleChange;

            //Apply cur bone angels 
            _bones[i].transform.localRotation = _q[i];
            _bones[i].transform.Rotate(swimAxis, _bonesRotation[i] * Mathf.Rad2Deg);

            //currnet bone position with cosine effect
            _currentBonePosition.x = _parentBonePosition.x - Mathf.Cos(angle) * _boneLengths[i];
            _currentBonePosition.y = _parentBonePosition.y - Mathf.Sin(angle) * _boneLengths[i];

            // This bone's absolute angle, wrapped, which becomes the parent angle for the next
            // bone.
            float steerAngleBlended = Common.NormaliseAngleRadians(angleToUse + _bonesRotation[i]);

            //currnet bone position without cosine effect(for seting last frame position)
            _currentBonePositionBlended.x = _parentBonePosition.x - Mathf.Cos(steerAngleBlended) * _boneLengths[i];
            _currentBonePositionBlended.y = _parentBonePosition.y - Mathf.Sin(steerAngleBlended) * _boneLengths[i];


            // Subtracting this frame's head movement makes the stored positions relative to the
            // head position saved at the end of this update.
            _lastFrameBonePositionsFlow[i].Set(_currentBonePosition.x - _headMovementThisFrame.x,
                                            _currentBonePosition.y - _headMovementThisFrame.y);
            _lastFrameBonePositionsBlended[i].Set(_currentBonePositionBlended.x - _headMovementThisFrame.x,
                                               _currentBonePositionBlended.y - _headMovementThisFrame.y);

            angleToUse = steerAngleBlended;

            // The next bone hangs off the blended position, so the chain follows the angles that
            // are actually rendered.
            _parentBonePosition.Copy(_currentBonePositionBlended);
        }


        if (_boneMarkers != null)
        {
            UpdateBoneMarkers();
        }


        // The tail phase runs at 20% speed when the swim weight is 0 and at 100% when it is 1.
        _tailTimeAccumulator += (_blendSwimFactor * 0.8f + 0.2f) * animFrameTime * animVelocity / MAX_VELOCITY;

        // Phased as a virtual bone after the last one, so the tail continues the body wave.
        offset = _tailTimeAccumulator * SWIMANIMATION_SPEED - (float)numBones * 0.52f;

        float tailScaleScale = Mathf.Sin(offset);
        float orientation = tailScaleScale / (Mathf.Abs(tailScaleScale));
        // Keeps the sign of the sine but remaps its size to 0.1–0.8. For example, sine 0.5 gives
        // 0.45 and sine -1 gives -0.8, so the tail's x scale flips sides as it beats.
        tailScaleScale = (Mathf.Abs(tailScaleScale * 0.7f) + 0.1f) * orientation;

        _tail.transform.localScale = Vector3.Scale(_tailLocalScale, new Vector3(tailScaleScale, 1.0f, 1.0f));

        _fin1.FrameUpdate();
        _fin2.FrameUpdate();

        // Forced closing shuts the eyes once and sets the next tick to now, so they reopen on the
        // first later tick after forcing stops.
        if (inEyesForcedClosed)
        {
            if (_eyesOpen)
            {
                EyesOpen = false;
                _nextEyesTick = inCurrentUpdateTick;
            }
        }
        else
        {
            // Blink cycle: closed for 200 ticks, then open for a random 500–6999 ticks, since the
            // integer Random.Range excludes its maximum.
            if (inCurrentUpdateTick > _nextEyesTick)
            {
                if (EyesOpen)
                {
                    EyesOpen = false;
                    _nextEyesTick = inCurrentUpdateTick + 200;
                }
                else
                {
                    EyesOpen = true;
                    _nextEyesTick = inCurrentUpdateTick + UnityEngine.Random.Range(500, 7000);
                }
            }
        }

        // Saved last so the next update measures movement from here.
        _lastFrameHeadPosition.Set(gameObject.transform.localPosition.x, gameObject.transform.localPosition.y);
    }

    public void ForceFinUpdate()
    {
        // The null checks let this run before the fins are found.
        if (_fin1 != null)
        {
            _fin1.FrameUpdate();
        }
        if (_fin2 != null)
        {
            _fin2.FrameUpdate();
        }
    }

    private void UpdateBoneMarkers()
    {
        for (int i = 0; i < numBones; ++i)
        {
            // Places the markers at the Flow positions, offset by this object's world x and y.
            _boneMarkers[i].transform.position = new Vector3(_lastFrameBonePositionsFlow[i].x + this.transform.position.x,
                                                             _lastFrameBonePositionsFlow[i].y + this.transform.position.y);
        }
    }

    public void DeactivateSprites()
    {
        _eyesOpened.gameObject.SetActive(false);
        _eyesClosed.gameObject.SetActive(false);
        _fin1.gameObject.SetActive(false);
        _fin2.gameObject.SetActive(false);
        _tail.gameObject.SetActive(false);
    }

    public void ReactivateSprites()
    {
        // After DeactivateSprites both eye objects are inactive, so the closed sprite is the one
        // shown until the next EyesOpen assignment sets both.
        if (!_eyesClosed.gameObject.activeSelf)
        {
            _eyesClosed.gameObject.SetActive(true);
        }else
        {
            _eyesOpened.gameObject.SetActive(true);
        }
        
        _fin1.gameObject.SetActive(true);
        _fin2.gameObject.SetActive(true);
        _tail.gameObject.SetActive(true);
    }
      
	#region Getters and setters
    public override float alpha
    {
        get
        {
            return _alpha;
        }
        set
        {
            // Clamps to 0..1 and applies it to the skin, tail, tail glow and fins.
            value = Mathf.Clamp01(value);

            _alpha = value;
            var color = _skinRenderer.material.color;
            color.a = value;
            _skinRenderer.material.color = color;

            // Silhouette eyes keep their alpha of 0.
            if (_colorBaseIndex != -1)
            {
                var eyeClosedColor = _eyesClosedRenderer.color;
                eyeClosedColor.a = value;
                _eyesClosedRenderer.color = eyeClosedColor;

                var eyeOpenedColor = _eyesOpenedRenderer.color;
                eyeOpenedColor.a = value;
                _eyesOpenedRenderer.color = eyeOpenedColor;
            }

            var tailColor = _tailRenderer.color;
            // Silhouette tails are capped at SILHOUETTEALPHA, so 0.8 becomes 0.3 while 0.2 stays
            // 0.2.
            tailColor.a = (_colorBaseIndex != -1) ? value : (value > SILHOUETTEALPHA ? SILHOUETTEALPHA : value);
            _tailRenderer.color = tailColor;

            var tailGlowColor = _tailGlowRenderer.color;
            tailGlowColor.a = value;
            _tailGlowRenderer.color = tailGlowColor;

            _fin1.AlphaOverride = value;
            _fin2.AlphaOverride = value;
        }
    }

    public bool Initialised
    {
        get
        {
            return _initialised;
        }
    }

    public Transform[] GetBones()
    {
        return _bones;
    }

    public int OrderInLayer
    {
        get
        {
            // Before Initialise the getter returns 0 and the setter does nothing.
            if (_skinRenderer == null)
            {
                return 0;
            }
            else
            {
                return _skinRenderer.sortingOrder;
            }
        }
        set
        {
            if (_skinRenderer == null)
            {
                return;
            }
            else
            {
                _skinRenderer.sortingOrder = value;
                _tailRenderer.sortingOrder = value;
                _eyesClosedRenderer.sortingOrder = value;
                _eyesOpenedRenderer.sortingOrder = value;
                _fin1.sortingOrder = value;
                _fin2.sortingOrder = value;
            }
        }
    }

    public bool FinGlow
    {
        get
        {
            return _finGlow;
        }
        set
        {
            _finGlow = value;

            // Forwards to both fins, which exist only after Initialise.
            _fin1.FinGlow = _finGlow;
            _fin2.FinGlow = _finGlow;
        }
    }

    public bool TailGlow
    {
        get
        {
            return _tailGlow;
        }
        set
        {
            _tailGlow = value;

            // Before the glow renderer is found only the flag is stored, and Initialise applies it
            // later.
            if (_tailGlowRenderer != null)
            {
                _tailGlowRenderer.gameObject.SetActive(_tailGlow);
            }
        }
    }

    public bool EyesOpen
    {
        get
        {
            return _eyesOpen;
        }
        set
        {
            // Shows exactly one of the two eye sprites.
            _eyesOpen = value;

            if (_eyesClosed.gameObject != null)
            {
                _eyesClosed.gameObject.SetActive(!_eyesOpen);
                _eyesOpened.gameObject.SetActive(_eyesOpen);
            }
        }
    }

    public int numBones
    {
        get
        {
            // Reads _bones, so it only works after Initialise.
            return _bones.Length;
        }
    }

    public void SetNewParent(Transform inParent)
    {
        // SetParent keeps the world position, so the local head position shifts by old parent
        // position minus new. Adding the same shift to the last head position keeps the next head
        // movement at zero. For example, with parents at (10,0) and (4,0), a head at world x 12
        // moves from local 2 to local 8, and the stored 2 becomes 8.
        Vector2 oldPos = new Vector2(this.transform.parent.position.x, this.transform.parent.position.y);
        Vector2 newPos = new Vector2(inParent.position.x, inParent.position.y);

        _lastFrameHeadPosition.x += oldPos.x - newPos.x;
        _lastFrameHeadPosition.y += oldPos.y - newPos.y;

        this.transform.SetParent(inParent);
    }
    #endregion
}
