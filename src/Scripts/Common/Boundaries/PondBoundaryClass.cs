/*
 * Builds a flat, ring-shaped mesh from a list of distances and textures it as a pond boundary.
 * Initialise runs once and adds the MeshFilter that Generate writes into, so it must come before
 * any RunTimeReset call. RunTimeReset swaps in a new pond index and distance list, then rebuilds
 * the mesh. Generate turns the distances into nested circles and stitches each neighbouring pair
 * of circles into a band of triangles.
 */
using UnityEngine;

public class PondBoundaryClass : EasyMonoBehaviour
{
	bool _hasInit;

	public void Initialise()
	{
		// This guard makes repeat calls do nothing, so a second MeshFilter is never added.
		if(!_hasInit)
		{

			_hasInit = true;
			
			_meshFilter = gameObject.AddComponent<MeshFilter>();
			
			// With no distances set there is nothing to build yet, and RunTimeReset builds the
			// mesh later.
			if(_distances != null)
			{
				Generate();
			}	
			
			gameObject.GetComponent<MeshRenderer>().sharedMaterial.SetTexture("_MainTex", BoundaryTexture);
		}

	}

	protected virtual Texture BoundaryTexture
	{
		get
		{
			return AssetBundles.AssetBundleManager.LoadAssetVariant<Texture>("zkpond", "PondBoundary", false);
		}
	}
	
	public void RunTimeReset(int inPondIndex, int[] inDistances)
	{
		_pondIndex = inPondIndex;

		_distances = inDistances;

		scaleXY = 1f;
		
		Generate();
	}
	
	int _pondIndex;
	
	int[] _distances;
	
	MeshFilter _meshFilter;
	
	void Generate()
	{
		float sum = 0;
		int distCount = _distances.Length;
		var distList = new float[distCount];
		// Running sums turn the distances into ring radii, so {2,3,5} gives radii 2, 5 and 10.
		for(int i = 0; i < distCount; ++i)
		{
			sum += _distances[i];
			distList[i] = sum;
		}
		
        Mesh m = new Mesh();
        _meshFilter.mesh = m;
        int index = 0;
        int edges = 100;
        var vertices = new Vector3[distCount*edges];
        var normals = new Vector3[vertices.Length];
        var uv = new Vector2[vertices.Length];
        
		// An empty distance list throws here, because the index is -1.
		float l = _distances[_distances.Length-1];
		for(int i = 0; i < distCount; ++i)
        {
			float radius = distList[i];
			const float yUvOffset = 0.5f;
			// V is measured from the innermost ring and divided by the last distance: with
			// {2,3,5}, l is 5 and v comes out as 0, 0.6 and 1.6.
			float v = (radius - _distances[0]) / l;
            for(int k = 0; k < edges; ++k)
            {
                const float two_PI = (Mathf.PI * 2f);
                float a = k * (two_PI / edges);
                float cosA = Mathf.Cos(a), sinA = Mathf.Sin(a);

                vertices[index].Set(radius * cosA, sinA * radius, 0);
                normals[index] = -Vector3.forward;
                uv[index] = new Vector2(yUvOffset, v);
                index++;
            }
        }
        m.vertices = vertices;
        m.normals = normals;
        m.uv = uv;
        // Each pair of adjacent rings forms a band of edges quads, with two triangles per quad.
        int rings = distCount - 1;
        int trisNum = (rings * edges * 2) * 3;
        int[] triangles = new int[trisNum];
        int x = 1;
        int t = 0;
        for (; x < distCount; ++x)
        {
            int y = 0;
            for (; y < edges - 1; ++y)
            {
                triangles[t++] = y + (x - 1) * edges;
                triangles[t++] = y + x * edges;
                triangles[t++] = y + 1 + x * edges;
                triangles[t++] = y + (x - 1) * edges;
                triangles[t++] = y + 1 + x * edges;
                triangles[t++] = y + 1 + (x - 1) * edges;
            }
            // The last quad of each band wraps back to the ring's first vertex, which closes the
            // circle.
            triangles[t++] = y + (x - 1) * edges;
            triangles[t++] = y + x * edges;
            triangles[t++] = x * edges;
            triangles[t++] = y + (x - 1) * edges;
            triangles[t++] = x * edges;
            triangles[t++] = (x - 1) * edges;
        }
        m.triangles = triangles;
	}
	
	public void ExpandBoundary()
	{
	}
	
	public int PondIndex
	{
		get
		{
			return _pondIndex;	
		}
	}
}
