/*
 * Runs the player's fish each frame. The tap, overlap with stinging plants and the pond's circular
 * move limit together pick a control target, which is handed to the base fish update. Agility
 * (index 0) and speed (index 1) boosts each keep two timers: a float countdown in
 * _boostSecondsInFloatArray that drops every frame, and whole seconds in the genetics that
 * FrameUpdate brings back in line with it. Boost turns a boost on through the AgilityGlowing and
 * SpeedGlowing setters, which add the effect and particles; on expiry
 * StopBoostEffectsAndAddInfoPanel turns it off again. Initialise must run before FrameUpdate or
 * Boost, since it creates the boost array and both effect records.
 */
using UnityEngine;
using System.Collections.Generic;

/// <summary>
///     Class to manage The Player Fish in the Pond
/// </summary>
/// @ingroup Pond
public class PlayerFishClass : FishControlClass {
    /// <summary>
    /// Reused control-target vector. FrameUpdate copies the tap into it or aims it at the boundary,
    /// and FrameUpdateSwimmingUpward points it above the fish, so the same object is handed to the
    /// base update every frame.
    /// </summary>
    private lib.utils.Vec2 _tapVector;
    /// <summary>
    /// Created on the first AddOrb and passed to each new orb's Initialise; OnDestroy disposes its
    /// entries from last to first.
    /// </summary>
    private List<OrbClass> _orbs;
    private bool _speedGlowing = false;
    private bool _agilityGlowing = false;
    /// <summary>
    /// Remembers whether the previous frame was past the move limit, so the boundary sound plays
    /// once on crossing rather than every frame.
    /// </summary>
    private bool _outsideMoveLimit = false;
    private bool _swimmingUpward = false;
    private Animation _biteAnimation;
    private ParticleSystem _speedParticleSystem;
    private ParticleSystem _agilityParticleSystem;
    private ParticleSystem _agilityParticleSystem2;
    private ParticleSystem _speedGlowSystem;
    private float _initialSpeedGlowSize;
    private float _initialSpeedParticleSize;
    private float _initialAgilityParticleSize;
    private float _initialSpeedParticleEmitterRadius;
    private float _initialAgilityParticleEmitterRadius;
    private ParticleSystem.ShapeModule _speedParticleEmitterShape;
    private ParticleSystem.ShapeModule _agilityParticleEmitterShape;
    private ParticleSystem.ShapeModule _agilityParticleEmitterShape2;
    private const int BOOST_TYPE_COUNT = 2;
    /// <summary>
    /// Fractional countdown per boost type, index 0 agility and 1 speed, which the whole seconds
    /// held by the genetics can't represent.
    /// </summary>
    private float[] _boostSecondsInFloatArray;

    /// <summary>
    /// Effect records added to _effects while a boost is on; Initialise gives speed unique_id 1 and
    /// agility unique_id 2.
    /// </summary>
    private PreyRawAttributesClass _speedEffect;
    private PreyRawAttributesClass _agilityEffect;


    /// <summary>
    ///     Constructor
    /// </summary>
    public PlayerFishClass() {

    }

    /// <summary>
    /// Parents the fish into the player holder before base initialisation, then caches particle
    /// systems with their starting sizes and radii so boosts can scale from unscaled values;
    /// existing boosts are restarted at the end.
    /// </summary>
    public override void Initialise(
                        GeneticsClass inGenetics,
                        float inX, float inY,
                        float inInitialOrientationInRadiansAnticlockwiseFrom3oClock
                        ) {

        // put this game object into the relevant holder
        transform.SetParent(PondClass.Obj.GetHolder(PondClass.eHolder.PlayerFish).transform);


        base.Initialise(
                        inGenetics,
                        inX, inY,
                        inInitialOrientationInRadiansAnticlockwiseFrom3oClock
                        );

        _biteAnimation = _animation.biteAnimObject.GetComponent<Animation>();

        // Both agility emitters get the same texture; later only the first emitter's starting size
        // and radius are used to scale both.
        if (_animation.agilityParticle != null) {

            // the agility glow bubbles in multiple colors

            ParticleSystemRenderer psr = _animation.agilityParticle.GetComponent<ParticleSystemRenderer>();
            psr.material.mainTexture = AssetBundles.AssetBundleManager.LoadAssetVariant<Texture>("zkassets", "AgilityParticle");

            ParticleSystemRenderer psr2 = _animation.agilityParticle2.GetComponent<ParticleSystemRenderer>();
            psr2.material.mainTexture = AssetBundles.AssetBundleManager.LoadAssetVariant<Texture>("zkassets", "AgilityParticle");

            _agilityParticleSystem = _animation.agilityParticle.GetComponent<ParticleSystem>();

            _agilityParticleSystem2 = _animation.agilityParticle2.GetComponent<ParticleSystem>();

            _animation.agilityParticle.SetActive(_animation.isActiveParticles);
            _animation.agilityParticle2.SetActive(_animation.isActiveParticles);

            // Captured once here so each boost multiplies by _levelScale from this base and
            // scaling never compounds.
            _initialAgilityParticleSize = _agilityParticleSystem.main.startSizeMultiplier;

            // ShapeModule values are handles onto the live particle system, so setting radius
            // through these stored copies later changes the real emitters.
            _agilityParticleEmitterShape = _agilityParticleSystem.shape;
            _agilityParticleEmitterShape2 = _agilityParticleSystem2.shape;

            _initialAgilityParticleEmitterRadius = _agilityParticleEmitterShape.radius;
        }

        if (_animation.speedParticle != null) {

            ParticleSystemRenderer psr3 = _animation.speedGlow.GetComponent<ParticleSystemRenderer>();
            psr3.material.mainTexture = AssetBundles.AssetBundleManager.LoadAssetVariant<Texture>("zkassets", "SpeedParticle");

            ParticleSystemRenderer psr = _animation.speedParticle.GetComponent<ParticleSystemRenderer>();
            psr.material.mainTexture = AssetBundles.AssetBundleManager.LoadAssetVariant<Texture>("zkassets", "SpeedParticle");

            _speedParticleSystem = _animation.speedParticle.GetComponent<ParticleSystem>();

            _speedGlowSystem = _animation.speedGlow.GetComponent<ParticleSystem>();

            _animation.speedParticle.SetActive(_animation.isActiveParticles);


            _animation.speedGlow.SetActive(_animation.isActiveParticles);

            _initialSpeedGlowSize = _speedGlowSystem.main.startSizeMultiplier;
            _initialSpeedParticleSize = _speedParticleSystem.main.startSizeMultiplier;

            _speedParticleEmitterShape = _speedParticleSystem.shape;

            _initialSpeedParticleEmitterRadius = _speedParticleEmitterShape.radius;
        }


        
        // Get Effects to attach to player fish
        if (_agilityEffect == null) {
            // Made only when null, so a repeated Initialise reuses the same effect objects that
            // _effects may already hold.
            _agilityEffect = new PreyRawAttributesClass();
            _agilityEffect.unique_id = 2;
            _agilityEffect.expiry = 0;   
        }

        if (_speedEffect == null) {
            _speedEffect = new PreyRawAttributesClass();
            _speedEffect.unique_id = 1;
            _speedEffect.expiry = 0;
        }

        // Seeds each countdown from the genetics. Boost with the default zero duration adds no
        // time and only switches the glow and effect on; e.g. 42 stored speed seconds give
        // array[1] = 42, then Boost(1).
        _boostSecondsInFloatArray = new float[BOOST_TYPE_COUNT];
        _boostSecondsInFloatArray[0] = _genetics.GetBoostSeconds(0);
        _boostSecondsInFloatArray[1] = _genetics.GetBoostSeconds(1);

        if (_boostSecondsInFloatArray[0] > 0) {
            Boost(0);
        }
        if (_boostSecondsInFloatArray[1] > 0) {
            Boost(1);
        }

        // nice label
        name = "PlayerFish";
        _tapVector = new lib.utils.Vec2(0, 0);

        _outsideMoveLimit = false;
    }


    /// <summary>
    /// Scales the bite to the level and places it 15 units per level scale ahead along the steering
    /// angle; e.g. _levelScale 2 and _steerAngle 0 put it at (30, 0).
    /// </summary>
    public void PlayBiteAnimation() {
        _animation.biteAnimObject.transform.localScale = new Vector3(_levelScale, _levelScale, 1f);
        _animation.biteAnimObject.transform.localPosition = new Vector3(15.0f * _levelScale * Mathf.Cos(_steerAngle), 15.0f * _levelScale * Mathf.Sin(_steerAngle), 1.0f);
        _biteAnimation.Play();
    }

    /// <summary>
    /// Steers at a point 10000 units straight up so the fish turns and animates upward, then
    /// restores the position captured beforehand, so the fish itself stays where it was.
    /// </summary>
    private void FrameUpdateSwimmingUpward(float inElapsedSeconds, int inCurrentUpdateTick, bool inMouseButtonState, lib.utils.Vec2 inTap, PreyBaseClass inPreyTouched) {

        float oldX = transform.localPosition.x;
        float oldY = transform.localPosition.y;

        lib.utils.Vec2 tv = _tapVector.Set(oldX, oldY + 10000);

        RemoteFrameUpdate(inElapsedSeconds, inCurrentUpdateTick, tv, false);

        _p.Set(oldX, oldY);
        Position = _p;
    }

    public override void FrameUpdate(
        float inElapsedSeconds,
        int inCurrentUpdateTick,
        bool inMouseButtonState,
        lib.utils.Vec2 inTap,
        PreyBaseClass inPreyTouched) {

        // Cleared every frame and set again only when a tap is held while overlapping a stinging
        // plant.
        _dragging = false;

        // Upward mode skips tap, plant, boundary and boost handling, so boost countdowns pause
        // while it lasts.
        if (_swimmingUpward) {
            FrameUpdateSwimmingUpward(inElapsedSeconds, inCurrentUpdateTick, inMouseButtonState, inTap, inPreyTouched);
            return;
        }

        // clamp large time estimations to compensate for delayed load
        if (inElapsedSeconds > 0.07f) {
            // Caps a long frame; after a 0.5 s stall the fish moves as though only 0.07 s had
            // passed.
            inElapsedSeconds = 0.07f;
        }

        // work out a control target based on exceeding move limit
        lib.utils.Vec2 controlTarget = null;
        if (inTap != null) {
            // Copied into _tapVector so the boundary override below writes into this reused vector
            // rather than the caller's tap.
            controlTarget = _tapVector.Copy(inTap);
        }

        // ensure fish wont hit sting plants, let them go through sticky ones 
        int numberOverlappedStingPlants = 0;
        List<DecorationClass> _stingingPlants = PondClass.Obj.DecorationManager.StingingPlants;
        for (int i = 0; i < _stingingPlants.Count; i++) {

            // The cast requires every entry in the stinging-plant list to be a
            // DecorationStingingPlantClass, or it throws.
            DecorationStingingPlantClass sp = (DecorationStingingPlantClass)_stingingPlants[i];

            float dx = sp.x - x;
            float dy = sp.y - y;

            float spw = sp.MaxWidthHeight / 2;

            // reduced the area it considers being overlapped to 0.5, as the colliders are quite accurate and the curvature
            // of the plants means the touches need to be close to the tip so they seem natural
            if (dx * dx + dy * dy < 0.55 * (spw * spw)) {
                numberOverlappedStingPlants++;
                if (controlTarget != null) {
                    _dragging = true;
                }
            }
        }

        // Set every frame, so closed eyes and the damage frame follow the overlap exactly and
        // clear as soon as it ends.
        if (numberOverlappedStingPlants > 0) {

            if (!_eyesForcedClosed) {

                _eyesForcedClosed = true;
            }

            // magenta screen ping 
            DamageFrameClass.Obj.Triggered = true;

        } else {

            if (_eyesForcedClosed) {

                _eyesForcedClosed = false;
            }

            DamageFrameClass.Obj.Triggered = false;
        }


        // provide a control signal if a boundary is exceeded or about to be exceeded
        float limit = PondClass.Obj.WorldMoveLimit;

        float distanceSquared = x * x + y * y;
        // The move limit is a circle about the origin, compared squared to avoid a square root.
        if (distanceSquared > limit * limit) {
            if (!_outsideMoveLimit) {
                AudioClass.Play(
                               GameClass.BoundarySounds[Mathf.FloorToInt(Random.value * GameClass.BoundarySounds.Length)]
                               );

            }

            _outsideMoveLimit = true;

            if (controlTarget == null) {
                // With no tap, the reused vector becomes the target so a boundary correction still
                // happens.
                controlTarget = _tapVector;
            }

            // Mirrors the position through the origin, steering the fish back toward the centre;
            // this replaces any tap target.
            controlTarget.Set(-x, -y);

        } else {

            _outsideMoveLimit = false;
        }

        // do the update, give super-class call something sensible to work with
        float oldX = transform.localPosition.x;
        float oldY = transform.localPosition.y;

        base.FrameUpdate(inElapsedSeconds, inCurrentUpdateTick, inMouseButtonState, controlTarget, inPreyTouched);

        // pøjust the clicktap so it moves at slightly less than point-and-click rate
        if (inTap != null && inPreyTouched == null) {

            // Moves the caller's tap marker by 75% of the fish's displacement; e.g. a 10-unit move
            // shifts it 7.5, so the fish gains on it and the marker hides once within 20 units.
            inTap.x += 0.75f * (_p.x - oldX);
            inTap.y += 0.75f * (_p.y - oldY);
			if ( lib.utils.TempObjectsPool._vector2.Set(inTap.x - _p.x, inTap.y - _p.y).length < 20) {
				PondClass.Obj.ClickTap.Hide();
			}
        }



        // clear any effects caused by being in a hiding plant
        bool insideHidingPlant = false;

        // Hiding plants are checked only when some effect is active, which keeps the loop off the
        // common path.
        if (_effects.Empty == false) {
            List<DecorationClass> _hidingPlants = PondClass.Obj.DecorationManager.HidingPlants;
            for (int i = 0; i < _hidingPlants.Count; i++) {

                DecorationHidingPlantClass hp = (DecorationHidingPlantClass)_hidingPlants[i];

                float dx = hp.x - x;
                float dy = hp.y - y;

                float spw = hp.width / 2;

                // reduced the area it considers being overlapped to 0.5, as the colliders are quite accurate and the curvature
                // of the plants means the touches need to be close to the tip so they seem natural
                if (dx * dx + dy * dy < 0.2 * (spw * spw)) {
                    insideHidingPlant = true;

                    break;
                }
            }

            // Inside a hiding plant, every sticky prey attached to this fish is detached.
            if (insideHidingPlant) {

                // take care of any sticky prey attached to this fish


                List<PreyBaseClass> inUsePreys = PondClass.Obj.PreyManager.InUsePreys;
                for (int i = 0; i < inUsePreys.Count; i++) {
                    if (inUsePreys[i] is PreyStickyClass) {

                        PreyStickyClass stickyFood = (PreyStickyClass)inUsePreys[i];
                        if (stickyFood.IsAttachedTo(this)) {
                            stickyFood.Detach();
                        }
                    }
                }
            }
        }
        // Before counting down, the genetics are corrected by the difference from the truncated
        // float; e.g. float 41.3 against stored 42 calls ModifyBoostSeconds(i, -1). At or below
        // zero the countdown is clamped to 0 and the boost's effects stop.
        for (int i = 0; i < BOOST_TYPE_COUNT; i++) {
            if (_boostSecondsInFloatArray[i] > 0) {

                uint intSeconds = _genetics.GetBoostSeconds(i);
                if (intSeconds != (uint)_boostSecondsInFloatArray[i]) {
                    _genetics.ModifyBoostSeconds(i, (int)_boostSecondsInFloatArray[i] - (int)intSeconds);
                }

                _boostSecondsInFloatArray[i] -= inElapsedSeconds;

                if (_boostSecondsInFloatArray[i] <= 0) {
                    _boostSecondsInFloatArray[i] = 0;

                    StopBoostEffectsAndAddInfoPanel(i);
                }
            }
        }
    }


    /// <summary>
    /// Turns the glow off, then shows an "again" panel if the player still holds that boost,
    /// otherwise a buy panel, passing 3.0f. Types other than 0 and 1 do nothing.
    /// </summary>
    private void StopBoostEffectsAndAddInfoPanel(int inBoostType) {
        // Agility Boost
        if (inBoostType == 0) {
            AgilityGlowing = false;
            if (GameClass.Obj.GameData.BoostAgility > 0) {
                _pond.InfoPanelController.InitialiseUniqueInfoPanel(typeof(InfoPanelBoostAgilityAgainClass), 3.0f);
            } else {
                _pond.InfoPanelController.InitialiseUniqueInfoPanel(typeof(InfoPanelBuyAgilityBoostClass), 3.0f);
            }


        // Speed Boost
        } else if (inBoostType == 1) {
            SpeedGlowing = false;
            if (GameClass.Obj.GameData.BoostSpeed > 0) {
                _pond.InfoPanelController.InitialiseUniqueInfoPanel(typeof(InfoPanelBoostSpeedAgainClass), 3.0f);
            } else {
                _pond.InfoPanelController.InitialiseUniqueInfoPanel(typeof(InfoPanelBuySpeedBoostClass), 3.0f);
            }
        }
    }

    /// <summary>
    /// Fetches the particle systems again because RemoveSpeedBoostEffect nulls
    /// _speedParticleSystem; sizes and radius are set from the initial values times _levelScale.
    /// </summary>
    private void AddSpeedBoostEffect() {
        _effects.AddEffect(_speedEffect);
        if (_animation.speedParticle != null) {
            _speedParticleSystem = _animation.speedParticle.GetComponent<ParticleSystem>();

            _speedGlowSystem = _animation.speedGlow.GetComponent<ParticleSystem>();

            // MainModule is a handle, so assigning through these locals changes the live systems.
            ParticleSystem.MainModule mainParticleModule = _speedParticleSystem.main;
            ParticleSystem.MainModule mainGlowModule = _speedGlowSystem.main;

            mainParticleModule.startSizeMultiplier = _levelScale * _initialSpeedParticleSize;
            mainGlowModule.startSizeMultiplier = _levelScale * _initialSpeedGlowSize;

            _speedParticleEmitterShape.radius = _levelScale * _initialSpeedParticleEmitterRadius;

            _animation.speedParticle.SetActive(true);

            _animation.speedGlow.SetActive(true);
        }
    }

    private void RemoveSpeedBoostEffect() {
        _effects.RemoveEffect(_speedEffect);
        if (_animation.speedParticle != null) {
            _animation.speedParticle.SetActive(false);

            _animation.speedGlow.SetActive(false);

            _speedParticleSystem = null;
        }
    }

    /// <summary>
    /// Agility counterpart of AddSpeedBoostEffect, sizing both emitters from the first one's
    /// initial values.
    /// </summary>
    private void AddAgilityBoostEffect() {
        _effects.AddEffect(_agilityEffect);
        if (_animation.agilityParticle != null) {
            _agilityParticleSystem = _animation.agilityParticle.GetComponent<ParticleSystem>();
            _agilityParticleSystem2 = _animation.agilityParticle2.GetComponent<ParticleSystem>();

            ParticleSystem.MainModule mainParticleModule = _agilityParticleSystem.main;
            ParticleSystem.MainModule mainParticleModule2 = _agilityParticleSystem2.main;

            mainParticleModule.startSize = _levelScale * _initialAgilityParticleSize;
            mainParticleModule2.startSize = _levelScale * _initialAgilityParticleSize;

            _agilityParticleEmitterShape.radius = _levelScale * _initialAgilityParticleEmitterRadius;
            _agilityParticleEmitterShape2.radius = _levelScale * _initialAgilityParticleEmitterRadius;

            _animation.agilityParticle.SetActive(true);

            _animation.agilityParticle2.SetActive(true);

        }


    }

    private void RemoveAgilityBoostEffect() {

        _effects.RemoveEffect(_agilityEffect);
        if (_animation.agilityParticle != null) {
            _animation.agilityParticle.SetActive(false);

            _animation.agilityParticle2.SetActive(false);

            _agilityParticleSystem = null;
            _agilityParticleSystem2 = null;
        }
    }

    /// <summary>
    /// Refuses during mating, for inedible or dead prey, and when the caller-supplied offset is
    /// beyond mouth size; otherwise the prey decides through CanBeEaten.
    /// </summary>
    public bool CanEat(PreyBaseClass inPrey, lib.utils.Vec2 inDistanceFromMe) {

        if (_pond.IsMating) {
            return false;
        }

        if (!inPrey.Edible || inPrey.IsDead) {
            return false;
        }

        if (inDistanceFromMe.length > Genetics.MouthSize) {
            return false;
        }

        return inPrey.CanBeEaten(this);
    }

    /// <summary>
    /// After base and prey handling, the bite plays, the session logs the prey type, and XP is
    /// granted only when the prey's food points are non-zero.
    /// </summary>
    public override void Eat(PreyBaseClass inPrey) {
        base.Eat(inPrey);

        inPrey.Eaten();


        PlayBiteAnimation();

        // xp and calorie logic


        lib.utils.Common.OutputAppendText("\n EAT:" + inPrey.Type + "(" + inPrey.FoodPoints + "xp)", 1048576u);

        // Session Analytics
        if (Genetics.Session != null) {
            Genetics.Session.Eat(inPrey.Type);
        }

        int addToXpCounter = inPrey.FoodPoints;
        if (addToXpCounter != 0) {
            Genetics.GainXp(addToXpCounter);
        }
    }

    /// <summary>
    /// The extra duration goes to the genetics truncated and to the float countdown in full; e.g.
    /// Boost(1, 30.7) adds 30 and 30.7. The glow setter is a no-op if already on, so extending a
    /// boost never adds the effect twice.
    /// </summary>
    public void Boost(int inAttribute, float inAdditionalDuration = 0) {

        _genetics.ModifyBoostSeconds(inAttribute, (int)inAdditionalDuration);
        _boostSecondsInFloatArray[inAttribute] += inAdditionalDuration;

        if (inAttribute == 0) {  // Agility Boost
            AudioClass.Play("Zen_SFX_BonusAg");
            _agilityEffect.turn_rate_add = 5;
            AgilityGlowing = true;
        } else if (inAttribute == 1) { // Speed Boost
            AudioClass.Play("Zen_SFX_BonusSp");
            _speedEffect.speed_normal_add = 5;
            SpeedGlowing = true;
        }
    }

    // _animation speed glow
    public bool SpeedGlowing {
        get { return _speedGlowing; }
        // Acts only on a real change, so setting true twice adds the speed effect once.
        set {
            if (value == true && !_speedGlowing) {
                _speedGlowing = value;

                // glow on
                _animation.TailGlow = true;
                AddSpeedBoostEffect();
            }
            if (value == false && _speedGlowing) {
                _speedGlowing = value;

                // glow off
                _animation.TailGlow = false;
                RemoveSpeedBoostEffect();
            }
        }
    }

    // _animation agility glow 
    public bool AgilityGlowing {
        get {
            return _agilityGlowing;
        }

        // Same change-only rule as SpeedGlowing, for the fin glow and agility effect.
        set {
            if (value == true && !_agilityGlowing) {
                _agilityGlowing = value;

                // glow on
                _animation.FinGlow = true;
                AddAgilityBoostEffect();
            }
            if (value == false && _agilityGlowing) {
                _agilityGlowing = value;

                // glow off
                _animation.FinGlow = false;
                RemoveAgilityBoostEffect();
            }
        }
    }

    public OrbClass AddOrb(string inType, int inSubType, GameObject inOrbSource, float inAppearenceDelay) {

        // create a container if none
        if (_orbs == null) {
            _orbs = new List<OrbClass>();
        }

        // Each orb gets its own new GameObject parented to the fish, so it moves with the fish.
        OrbClass newOrb = new GameObject().AddComponent<OrbClass>() as OrbClass;
        newOrb.transform.SetParent(transform);

        newOrb.Initialise(inType, inSubType, inOrbSource, inAppearenceDelay, _orbs);

        return newOrb;
    }

    /// <summary>
    /// Sends only gem orbs toward the portal's parent at the portal's local position. The callback
    /// goes to the first gem reached, the last in the list, and is then nulled, so it is handed to
    /// at most one orb. Iterating from the end keeps indices valid if an orb leaves _orbs while
    /// being handled.
    /// </summary>
    public void ReleaseGemOrbsToPortal(GameObject inPortal, lib.utils.BasicCallback inCallback) {

        for (int i = _orbs.Count - 1; i >= 0; i--) {

            OrbClass orb = _orbs[i];

            if (orb.Type == "gem") {

                orb.AccelerateToDestinationFromFishOrbit(inPortal.transform.parent.gameObject,
                                                         inPortal.transform.localPosition.x,
                                                         inPortal.transform.localPosition.y,
                                                         1.4f,
                                                         inCallback);

                // ensure 1 callback
                inCallback = null;
            }
        }
    }

    /// <summary>
    /// Acts only when the game data holds a current pond fish: it starts a new genetics session and
    /// refreshes the fish only at level 4 or below.
    /// </summary>
    public void LevelUp() {

        GameDataClass gameData = GameClass.Obj.GameData;
        if (gameData.CurrentPondFish != null) {
            Genetics.StartNewSession();
            if (Genetics.Level <= 4) {
                Refresh();
            }
        }
    }



    /// <summary>
    /// Sets the flag that makes FrameUpdate run the upward-swim path until StopSwimmingUpward
    /// clears it.
    /// </summary>
    public void SwimUpward() {
        _swimmingUpward = true;
    }

    public void StopSwimmingUpward() {
        _swimmingUpward = false;
    }

    /// <summary>
    /// Disposes orbs from last to first so indices stay valid if disposing removes an orb from
    /// _orbs.
    /// </summary>
    private void OnDestroy() {

        if (_orbs != null) {

            for (int i = _orbs.Count - 1; i >= 0; i--) {

                _orbs[i].dispose();
            }
        }
    }
}
