/*
 * A three-layer plant decoration that adds no behaviour of its own.
 */
using UnityEngine;

public class DecorationStingingPlantClass : DecorationThreeLayerPlantClass
{
    public DecorationStingingPlantClass()
    {

    }
}
