/*
 * Declares an empty subclass of EasyMonoBehaviour with no members of its own.
 */
using UnityEngine;

public class SpaceDistortionField : EasyMonoBehaviour
{
} // SpaceDistortionField
