/*
 * Declares an empty subclass of DragonControlClass that adds nothing to what it inherits.
 */
using UnityEngine;

public class PlayerDragonClass : DragonControlClass
{
} // PlayerDragonClass
