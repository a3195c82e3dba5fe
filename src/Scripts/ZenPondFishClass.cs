/*
 * Extends FishControlClass with fields for a fish that lines up in a list or wanders the pond.
 * These cover a state that starts as LinedUp, list offsets, a target point, wander and attention
 * timers, and snap timing. It also exposes a delegate for a lined-up notification.
 */
using UnityEngine;
using lib.defs;
using init_ex_c;
using lib.utils;

public class ZenPondFishClass : FishControlClass
{
	public delegate void KoiLinedUpEventHandler() ;
	public KoiLinedUpEventHandler LinedUpEvent ;

	/// <summary>
	/// New fish start in LinedUp, the enum's zero value.
	/// </summary>
	private State _koiState = State.LinedUp ;

	private const float POS_X_ON_LIST = 50f ;

	private const float POS_Y_ON_LIST = -9f ;

	private PreyRawAttributesClass _speedEffect ;

	private PreyRawAttributesClass _agilityEffect ;

	private Transform _listItemObject = null ;
	private Vec2 _targetPoint ;
	private bool _hasInit = false ;
	private int _index ;


	private bool _fishWanderInPond = true ;
	private float _timeWhileWander = 0.0f ;
	private float _lastTimeTargetChanged = 0.0f ;
	private float _randomAttentionSpan = 7f ;

	/// <summary>
	/// The snap interval is one second, and _lastTimeSnapTriggered holds the time of the last snap.
	/// </summary>
	private const float SNAP_TIME_INTERVAL = 1.0f ;
	private float _snapDistanceOffset = 0.0f ;
	private float _lastTimeSnapTriggered = 0.0f ;

	/// <summary>
	/// The values are numbered in order: LinedUp is 0, Wander 1, FadeOut 2 and MoveToLineUpPosition
	/// 3.
	/// </summary>
	private enum State
	{
		LinedUp = 0,
		Wander,
		FadeOut,
		MoveToLineUpPosition,
	}
}
