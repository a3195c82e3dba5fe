/*
 * Declares an empty subclass of MovingObject that adds no fields or methods.
 */
using UnityEngine;

public class DragonControlClass : MovingObject
{
} // DragonControlClass
