/*
 * Declares an empty subclass of PondBoundaryClass with no members of its own.
 */
using UnityEngine;

public class DragonPondBoundaryClass : PondBoundaryClass
{
} // DragonPondBoundaryClass
