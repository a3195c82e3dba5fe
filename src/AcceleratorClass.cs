/*
 * Moves a single float toward a target under a fixed acceleration, speeding up for the first part
 * of the trip and slowing for the rest so it arrives with zero velocity. Setup, reached directly
 * or through SetNewDestination, JumpTo or LastValue, works out the switch time, the total time and
 * the position and velocity at the switch, and stamps a start time from Common.getTimer.
 * FrameUpdate must then run each frame; it works from elapsed milliseconds, so the motion does not
 * depend on how often it is called.
 */
using UnityEngine;

using lib.utils;

public class AcceleratorClass
{
    private float mDefaultAcceleration = 1.0f;
    private float mD0;
    private float mV0;
    private float mD1;
    private float mD;
    private float mA;
    private float mAccelerationSign;
    /// <summary>
    /// Timer value in milliseconds at which motion begins; Setup adds the optional delay to the
    /// current timer.
    /// </summary>
    private int mStartTime;
    private float mT;
    /// <summary>
    /// Seconds after the start at which the acceleration flips sign; mVM and mDM are the velocity
    /// and the offset from mD0 at that moment, and mT is the total duration.
    /// </summary>
    private float mTM;
    private float mVM;
    private float mDM;
    private float mV;
    private bool _arrived = true;
    public AcceleratorClass(float inDefaultAcceleration = 1.0f) { this.mDefaultAcceleration = inDefaultAcceleration; }

    public void RunTimeReset()
    {
        this.mD0 = this.mV0 = this.mD1 = this.mD = this.mA = this.mT = this.mTM = this.mVM = this.mDM = this.mV = this.mAccelerationSign = 0;
        this._arrived = true;
    }

    /// <summary>
    /// Returns the current position. At or past mT the value snaps to mD1 and motion stops; up to
    /// mTM it follows the first curve from mD0 and mV0; after that it follows the opposite
    /// acceleration, starting from mD0 + mDM at speed mVM.
    /// </summary>
    public float FrameUpdate()
    {
        // Exact float equality holds at the end because the finished branch assigns mD1 directly.
        if (this.mD == this.mD1 && this.mV == 0)
        {
            if (!this._arrived)
            {
                this._arrived = true;
            }
        }
        else
        {
            this._arrived = false;
            int timer = Common.getTimer();
            float s = (timer - this.mStartTime) / 1000f;
            // During a Setup delay s is negative, so mD keeps its start value.
            if (s >= 0)
            {
                if (this.mA != 0)
                {
                    float d2;     //Distance for this frame
                    if (s >= this.mT)
                    {
                        d2 = this.mD1;
                        this.mV = 0;
                        this.mA = 0;
                    }
                    else if (s <= this.mTM)
                    {
                        d2 = this.mD0 + this.mV0 * s + this.mAccelerationSign * this.mA * (s * s) / 2;   //d = d0 + v0*t + s*a*t^2/2
                        this.mV = this.mV0 + this.mAccelerationSign * this.mA * s;                     //v = v0 + s*a*t
                    }
                    else
                    {
                        float t2 = s - this.mTM;
                        d2 = this.mD0 + this.mDM + this.mVM * t2 + 0.5f * (-this.mAccelerationSign * this.mA) * t2 * t2;
                        this.mV = this.mVM + -this.mAccelerationSign * this.mA * t2;
                    }
                    this.mD = d2;
                }
            }
        }

        return this.mD;
    }

    public float LastValue
    {
        get { return this.mD; }
        set
        {
            this.mD = value;
            // With start and end equal, Setup leaves mT at 0, so the next FrameUpdate snaps to the
            // value and zeroes velocity.
            this.Setup(this.mD, this.mD, this.mV, this.mDefaultAcceleration, 0);
        }
    }
    public float DefaultAcceleration
    {
        get { return this.mDefaultAcceleration; }
        set { this.mDefaultAcceleration = value; }
    }

    public float Destination { get { return this.mD1; } }

    /// <summary>
    /// Starts from the current position and velocity, so a target changed mid-move is followed
    /// smoothly.
    /// </summary>
    public void SetNewDestination(float inX1) { this.Setup(inX1, this.mD, this.mV, this.mDefaultAcceleration); }
    public void JumpTo(float inX1)
    {
        this.mD = inX1;
        this.mV = 0;
        this.Setup(inX1, inX1, this.mV, this.mDefaultAcceleration);
    }

    /// <summary>
    /// The divisions by inA assume it is nonzero. Example from rest: d = 8 and inA = 2 give mTM =
    /// 2, mT = 4, mVM = 4 and mDM = 4.
    /// </summary>
    public void Setup(float inX1, float inX0, float inV0, float inA, int inDelayMillisecs = 0)
    {
        this.mD0 = inX0;
        this.mD = this.mD0;
        this.mV0 = inV0;
        this.mV = this.mV0;
        this.mD1 = inX1;
        this.mA = inA;

        this.mStartTime = Common.getTimer() + inDelayMillisecs;
        float d = this.mD1 - this.mD0;                            //Distance between start and end point
        float dSign = 0f;    //Sign of acceleration and distance
        this.mAccelerationSign = 0;
        if (d != 0)
        {
            dSign = d / Mathf.Abs(d);
        }
        this.mT = 0;       //Total lenght of the animation
        this.mTM = 0;
        this.mVM = 0;
        this.mDM = 0;
        // True when the starting velocity points the same way as d.
        bool isMovingAwayFromDestination = (this.mV0 > 0 && dSign > 0) || (this.mV0 < 0 && dSign < 0);
        if (d == 0)
        {
            //just return blank values already set
        }
        else if (this.mV0 == 0)
        {

            this.mTM = Mathf.Sqrt(Mathf.Abs(d / this.mA));     //s*a*t^2 = d
            this.mT = this.mTM * 2;
            this.mAccelerationSign = dSign;
            this.mVM = this.mV0 + this.mAccelerationSign * this.mA * this.mTM;  //v = v0 + sAt
            this.mDM = d / 2;
        }
        else
        {
            float acceleratedWayLength;
            float breakingWayLength;
            float initialWayLength;
            // Heading toward the target slowly enough to stop in time: keep accelerating, then
            // brake. Example: v0 = 2, inA = 2, d = 8 give mDM = 3.5, mVM ≈ 4.24, mTM ≈ 1.12 and mT
            // ≈ 3.24.
            if (isMovingAwayFromDestination && Mathf.Abs(this.mV0) <= Mathf.Sqrt(2 * this.mA * Mathf.Abs(d)))
            {
                acceleratedWayLength = dSign * (this.mV0 * this.mV0) / (2 * this.mA);
                this.mAccelerationSign = dSign;
                breakingWayLength = d - acceleratedWayLength;
                this.mDM = breakingWayLength / 2;
                float tempV2 = this.mV0 * Mathf.Abs(this.mV0) + 2 * this.mA * this.mDM;
                this.mVM = tempV2 / Mathf.Abs(tempV2) * Mathf.Sqrt(Mathf.Abs(tempV2));
                this.mTM = Mathf.Abs(this.mVM - this.mV0) / this.mA;

                float tempV = Mathf.Abs(this.mVM) / this.mA;
                this.mT = this.mTM + tempV;
            }
            else
            {
                // Otherwise the first phase pushes against v0: it stops, reverses and covers half
                // the remaining way. Example: v0 = -2, inA = 2, d = 8 give initialWayLength = -1,
                // mDM = 3.5 and mTM ≈ 3.12. An approach that is too fast also lands here, so it
                // overshoots and comes back.
                this.mAccelerationSign = -this.mV0 / Mathf.Abs(this.mV0);
                float tempT = Mathf.Abs(this.mV0) / this.mA;
                initialWayLength = this.mV0 * tempT * 0.5f;
                acceleratedWayLength = d - initialWayLength;
                float breakingPartAddition = acceleratedWayLength / 2;
                this.mDM = initialWayLength + breakingPartAddition;

                if (breakingPartAddition == 0)
                {
                    this.mVM = 0;
                }
                else
                {
                    this.mVM = breakingPartAddition / Mathf.Abs(breakingPartAddition) * Mathf.Sqrt(Mathf.Abs(2 * this.mA * (acceleratedWayLength / 2)));
                }
                this.mTM = Mathf.Abs(this.mVM - this.mV0) / this.mA;
                float tempV = Mathf.Abs(this.mVM) / this.mA;
                this.mT = this.mTM + tempV;
            }
        }
    }

    /// <summary>
    /// In seconds, counted from the start time, so any start delay is not included.
    /// </summary>
    public float TimeFromSetupToDestination { get { return this.mT; } }
}
