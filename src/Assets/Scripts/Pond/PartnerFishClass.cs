using UnityEngine;

/// <summary>
///     Class mangaging the Mating Partner Fish
/// </summary>
/// @ingroup Pond
public class PartnerFishClass : FishControlClass {

    public const uint eFLEE = 1;
    public const uint eAPPROACH = 2;
    public const uint eFLEE_STRAIGHT = 3;
    private uint _state;

    private float _wooingMeterTarget = 15;
    private object _internalTarget;

    private lib.utils.Vec2 _internalTargetVector;

    private int _triggerFid;
    private const int OBSTACLE_CHECK_INTERVAL = 500;
    private int _lastObstacleCheck = -1;

    private float _wooingMeterValue = 0;
    private bool _matingTriggered = false;
    private bool _spurned;
    private bool _forceStopWooingOrMating;

    /// <summary>
    ///     Constructor
    /// </summary>
    public PartnerFishClass()
    {
        
    }

    /// <summary>
    ///     Initialiser
    /// </summary>
    public void Initialise(
                        GeneticsClass inGenetics, 
                        float inInitialOrientationInRadiansAnticlockwiseFrom3oClock,
                        int inTriggerFid
                        )
    {

        // put this game object into the relevant holder
        transform.SetParent(PondClass.Obj.GetHolder(PondClass.eHolder.OtherFish).transform);

        // nice label
        name = "PartnerFish_" + Random.value;



		float w = DeviceDetailsClass.Obj.InternalWidth;
		float h = DeviceDetailsClass.Obj.InternalHeight;

        _triggerFid = inTriggerFid;

        lib.utils.Common.OutputAppendText("_triggerFid=" + _triggerFid + " this.name=" + this.name, 524288u);

        if (inGenetics != null) {

            // starting position
            if (PondClass.Obj.Fish == null) {  // happens in the metamorph screen display 
                _p.x = ((_triggerFid == -1 ? 1 : -1) * (0.6f * w));
                _p.y = 0;
            } else {
                _p.x = PondClass.Obj.Fish.x + (Random.value > 0.5f ? 1 : -1) * (1.5f * w);
                _p.y = PondClass.Obj.Fish.y + (Random.value > 0.5f ? 1 : -1) * (1.5f * h);
            }

            x = _p.x;
            y = _p.y;

            _internalTargetVector = new lib.utils.Vec2(0, 0);

            inGenetics.GainXp(GeneticsClass.MinXpFromLevel(10) + 1);

            base.Initialise(
                            inGenetics, 
                            _p.x, _p.y,
                            inInitialOrientationInRadiansAnticlockwiseFrom3oClock
                            );

            // higher than meta pods (heady )
            z = (inTriggerFid == -2 ? -22 : -20);
        } else {
            GameClass.HandleError("Error PartnerFishClass::Constructor must be supplied with either a _triggerFid == -1 or -2, or a non-null inPartnerFishData (null)");
        }
    }

    /// <summary>
    ///     Frame Update
    /// </summary>
    public override void FrameUpdate(
                float inElapsedSeconds,
                int inCurrentUpdateTick,
                bool inMouseButtonState, 
                lib.utils.Vec2 inTap, 
                PreyBaseClass inPreyTouched
                ) {

        if (isActiveAndEnabled && (transform.parent != null)) {

            // now call parent frame update fn to get on with fish update.  Note the main FrameUpdateCheck has already been done
            // and since we are doing a custom RemoteFrameUpdate call (to force no orientation and momentum)
            // we must not go too hights frequently otherwise the partner fish will walk jerkily !
            base.FrameUpdate(inElapsedSeconds, inCurrentUpdateTick, inMouseButtonState, inTap, inPreyTouched);
        }
    }

    public void StopWooingOrMating() {

        _forceStopWooingOrMating = true;
    }

    /// <summary>
    ///     Special Remote FrameUpdate called explictly from ProximityFrameClass to prevent default behaviour during wooing lock on
    /// </summary>
    public override void RemoteFrameUpdate(
                            float inElapsedSeconds,
                            int inCurrentUpdateTick,
                            lib.utils.Vec2 inControlTarget = null,
                            bool inForceFlowMode = false,
                            float inTargetSpeed = -1
                            ) {
        if (_spurned) {
            gameObject.SetActive(false);        // removes from spaces array too
            return;
        }

        // if distracted by sting plant for example then look for new target (variable is prefixed as such so doesnt confuse GaugeType_WOOING)
        if (_lastObstacleCheck + OBSTACLE_CHECK_INTERVAL < inCurrentUpdateTick && State != eFLEE_STRAIGHT) {

            _lastObstacleCheck = inCurrentUpdateTick;

            System.Collections.Generic.List<DecorationClass> _stingingPlantsList = PondClass.Obj.DecorationManager.StingingPlants;

            float newAvoidanceControlTargetAngle = FishControlClass.AvoidObstacles(x, y, _steerAngle, _stingingPlantsList, _pond.WorldMoveLimit - 200);

            float ctx, cty;
            if (newAvoidanceControlTargetAngle != float.MaxValue) {

                ctx = x + 999999 * Mathf.Cos(newAvoidanceControlTargetAngle);
                cty = y + 999999 * Mathf.Sin(newAvoidanceControlTargetAngle);

                if (_internalTarget is lib.utils.Vec2) {
                    ((lib.utils.Vec2)_internalTarget).Set(ctx, cty);
                }
            } else {

                // recover from FLEE_STRAIGHT caused by avoidance if state is APPROACH 
                // note : Colliders maybe overlapping
                if (_state == eAPPROACH && ((_internalTarget as PlayerFishClass) != PondClass.Obj.Fish)) {

                    _internalTarget = PondClass.Obj.Fish;
                }

                // add wig around a bit if fleeing 
                if (_state == eFLEE && Random.value < 0.25) {

                    // veer off from our current tangent a bit
                    newAvoidanceControlTargetAngle = _steerAngle;

                    newAvoidanceControlTargetAngle += (Random.value - 0.5f) * Mathf.PI;

                    ctx = x + 999999 * Mathf.Cos(newAvoidanceControlTargetAngle);
                    cty = y + 999999 * Mathf.Sin(newAvoidanceControlTargetAngle);

                    _internalTarget = _internalTargetVector.Set(ctx, cty);
                }
            }
        }

        // set up the target for base class 
        if (inControlTarget == null && _internalTarget != null) {

            if (_internalTarget is FishControlClass) {
                inControlTarget = ((FishControlClass)_internalTarget).Position;
            } else if (_internalTarget is lib.utils.Vec2) {
                inControlTarget = (lib.utils.Vec2)_internalTarget;
            }
        }


        base.RemoteFrameUpdate(inElapsedSeconds, inCurrentUpdateTick, inControlTarget, inForceFlowMode, inTargetSpeed);


        // this is a special case where m1 has somehow landed on a mate, may happen because clickables arent intercepting properly as they should do a
        // because of the locked up ring gauge state causes during permission waiting (whilst session.end request is sent to server)
        if (_forceStopWooingOrMating) {

            _wooingMeterValue -= (_wooingMeterTarget * inElapsedSeconds);


            PondClass.Obj.RingGauge.Value = _wooingMeterValue / _wooingMeterTarget;
            if (!_pond.RingGauge.Hiding) {
                _pond.RingGauge.Hide(FullScreenCircularGaugeClass.GaugeType.WOOING);
            }
            // flee
            if (State != eFLEE_STRAIGHT) {
                ChangeState(eFLEE_STRAIGHT);
            }
        } else if (!_matingTriggered && !_forceStopWooingOrMating
                ) {

            if (PondClass.Obj.Fish == null) {


                if (!PondClass.Obj.IsMating && PondClass.Obj.Egg == null && PondClass.Obj.PartnerFish == this 
                    && Mathf.Abs(x) < _pond.Width / 3 && Mathf.Abs(y) < _pond.Height / 3
                    ) {

                    _matingTriggered = true;
                    PondClass.Obj.MateWithMe(this);
                }
            }  else {

            
                // distance that needs to be reach to FLEE from PARTNER_FISH
                const float REACH_DISTANCE = 150;
                const float REACH_DISTANCE_SQ = REACH_DISTANCE * REACH_DISTANCE;

                PlayerFishClass playerFish = PondClass.Obj.Fish;

                float distanceX = Mathf.Abs(x - playerFish.x);
                float distanceY = Mathf.Abs(y - playerFish.y);
                float distanceSquared = distanceX * distanceX + distanceY * distanceY;
                float targetAchievedProgress = 1f - (distanceSquared / REACH_DISTANCE_SQ);

                if (distanceSquared > REACH_DISTANCE_SQ) {

                    if (_wooingMeterValue > 0) {

                        if (targetAchievedProgress < -1) {  // CLAMP
                            targetAchievedProgress = -1;
                        }

                        // reduce meter value dependent on the distance away from the target (being directly related to the
                        // meter value progress speed in forward direction)
                        targetAchievedProgress *= Mathf.Max((_wooingMeterValue / _wooingMeterTarget), 0.1f); // not less than 10%

                        _wooingMeterValue += targetAchievedProgress * inElapsedSeconds;

                        // update gauge bar
                        PondClass.Obj.RingGauge.Value = _wooingMeterValue / _wooingMeterTarget;

                        if (PondClass.Obj.RingGauge.Value == 0) {

                            // hide ring gauge
                            _pond.RingGauge.Hide(FullScreenCircularGaugeClass.GaugeType.WOOING);

                            // remove egg list info panel
                            _pond.InfoPanelController.RemoveUniqueInfoPanel(typeof(InfoPanelEggsListFullClass));

                            // back to background music
                            AudioClass.MusicPlay(9);
                        }
                    }
                } else {

                    // within range so add (getting closer) to change the gauge bar 
                    _wooingMeterValue += targetAchievedProgress * inElapsedSeconds;

                    if (_wooingMeterValue > 0 && !_matingTriggered && !PondClass.Obj.RingGauge.isActiveAndEnabled) {

                        // show 
                        PondClass.Obj.RingGauge.Show(FullScreenCircularGaugeClass.GaugeType.WOOING);
                        PondClass.Obj.RingGauge.FollowCamera = true;

                        // change music to be more positively charged
                        AudioClass.MusicPlay(8);
                    }

                    // update gauge bar
                    PondClass.Obj.RingGauge.Value = _wooingMeterValue / _wooingMeterTarget;

                    if (_wooingMeterValue >= _wooingMeterTarget && !_matingTriggered) {

                        _pond.RingGauge.Hide(FullScreenCircularGaugeClass.GaugeType.WOOING);

                        _pond.InfoPanelController.RemoveUniqueInfoPanel(typeof(InfoPanelEggsListFullClass));

						if (_pond.Fish.Genetics.Fid == 0 && PondClass.Obj.Fid0NeverSpurnedOrMated) {
							GameClass.Obj.AnalyticsTrackFTUE("fid0_SpurnOrMate", "Mate", GameClass.Obj.ServerTimeNow - GameClass.Obj.GameData.UserCreatedTime);
						}
                        PondClass.Obj.Fid0NeverSpurnedOrMated = false;

                        _matingTriggered = true;


                        PondSessionClass session = _pond.Fish.Genetics.Session;
                        session.AddAction("MATE|" + _pond.Fish.Genetics.Fid);
                        session.deliveryType = ServerInterfaceClass.DeliveryType.Guaranteed;
                        GameClass.Obj.CommunicationsTickHandler();

                        _pond.MateWithMe(this);
                    }
                }
            }
        }          
    }

    public uint State { get { return _state; } }

    public int TriggerFid { get { return _triggerFid; } }

    public void ChangeState(uint inNewState, object inTarget = null) {

        if (inNewState == eFLEE || inNewState == eFLEE_STRAIGHT) {

            // away from fish: going from 0,0 = directly up from the fish
            if (inTarget == null) {
                inTarget = new lib.utils.Vec2(0, 10000).rotate(Mathf.PI * 2 * Random.value);
            }
        }

        _internalTarget = inTarget;
        _state = inNewState;
    }

    public bool CanEat(PreyBaseClass inPrey) {

        if (inPrey.IsDead) {
            return false;
        }

        return lib.utils.TempObjectsPool._vector2.Set(Position.x, Position.y).Subtract(inPrey.Position).length < Genetics.MouthSize;
    }

    public override void Eat(PreyBaseClass inPrey) {
        inPrey.Eaten();
    }

    public int NumberOfEggs {
        get { return 1; }
    }

    public bool Spurned { set { _spurned = value; } }

    public bool MatingTriggered { get { return _matingTriggered; } }
}
