/*
 * Holds inspector-assigned references to two cameras and a material and declares no behaviour.
 */
using UnityEngine;

public class SpaceDistortionEffect : MonoBehaviour
{
	[SerializeField]
	private Camera _dragonPondCam ;

	[SerializeField]
	private Camera _distortionCam ;

	[SerializeField]
	private Material _spaceDistortionMat ;
} // SpaceDistortionEffect
