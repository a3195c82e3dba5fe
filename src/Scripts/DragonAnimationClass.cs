/*
 * Declares an empty component deriving from EasyMonoBehaviour, with no members of its own.
 */
using UnityEngine;

public class DragonAnimationClass : EasyMonoBehaviour
{
} // DragonAnimationClass
