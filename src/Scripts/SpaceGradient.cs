/*
 * Holds two serialized floats, _gradientWidth and _gradientHeight, and declares no behaviour.
 */
using UnityEngine;

public class SpaceGradient : EasyMonoBehaviour
{
	[SerializeField]
	private float _gradientWidth ;

	[SerializeField]
	private float _gradientHeight ;
} // SpaceGradient
