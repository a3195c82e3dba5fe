/*
 * Acts as a Graphic with an empty mesh that ignores dirty marks, so it occupies a UI rect without
 * drawing anything.
 */
using UnityEngine;
using UnityEngine.UI;

public class NonDrawableGraphic : Graphic
{
	public override void SetMaterialDirty() { }
	public override void SetVerticesDirty() { }

	protected override void OnPopulateMesh ( VertexHelper vh )
	{
		/* remove quads from mesh */
		vh.Clear() ;
	}
} // NonDrawableGraphic
