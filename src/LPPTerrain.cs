/*
 * Builds a low-poly, flat-shaded terrain mesh from the alpha channel of a heightmap texture, with
 * an optional flat water surface and scattered props. GenerateTerrain either meshes this object
 * directly or splits the area into a chunks-by-chunks grid of child LPPTerrain objects, each
 * meshing its own slice of the heightmap through heightMapRect. GenerateMesh walks a staggered
 * triangle grid, lifts each corner with GetHeight, and passes every triangle to BuildFaceLand and,
 * near sea level, to BuildFaceWater. GenerateMesh sets the width and spacing fields that GetHeight
 * and GridIrregularity read, so those two give meaningful results only after it has set them.
 */
using System.Collections.Generic;
using UnityEngine;

[System.Serializable]
[RequireComponent(typeof(MeshFilter))]
public class LPPTerrain : MonoBehaviour
{
	public bool generateOnStart;

	/// <summary>
	/// Normalized part of the heightmap that GetHeight samples; with chunks = 2 the chunk at grid
	/// (1,0) gets x 0.5, y 0, width and height 0.5.
	/// </summary>
	public Rect heightMapRect;

	public LPPTerrainAttributes attributes;

	public bool groundScatter = false;

	public ScatterObject[] scatterObjects;

	public int scatterSeed;

	public HeightMap heightMap;
	[SerializeField]
	private List<Transform> scatter;
	[SerializeField]
	Transform scatterParent;

	public float size = 100;
	public int chunks = 1;

	/// <summary>
	/// Cells per grid side and the distance between grid columns, set at the start of GenerateMesh;
	/// size 100 and detail 70 give spacing of about 1.43.
	/// </summary>
	int width;
	float spacing;

	public delegate void OnMeshWasUpdated();
	/// <summary>
	/// Raised at the end of GenerateMesh after the collider has the new mesh; in chunked mode it
	/// fires on each child chunk, not on this object.
	/// </summary>
	public event OnMeshWasUpdated MeshWasUpdated;

	[SerializeField]
	GameObject water;

	[SerializeField]
	List<LPPTerrain> childChunks;

	/// <summary>
	/// Shared by all instances and copied into attributes.detail on every GenerateTerrain call, so
	/// it overrides the detail stored in the attributes.
	/// </summary>
	public static int detailLevel = 70;

	void Start()
	{
		if (generateOnStart)
		{
			GenerateTerrain();
		}
	}

	void OnApplicationQuit()
	{
		Resources.UnloadUnusedAssets();
	}

	/// <summary>
	/// Maps local x, z in [-size/2, size/2] to a pixel inside heightMapRect. Example: size 100, a
	/// 512-pixel texture and a rect with xMin 0.5 and width 0.5 give, for x = 0, (0 + 50) / 100 =
	/// 0.5, times 512 times 0.5 is 128, plus 0.5 × 512 gives column 384.
	/// </summary>
	float GetHeight(float x, float z)
	{
		// sample heightmap
		// get the normalized pixel coord value
		var u = Mathf.FloorToInt((
			(x + (width * spacing) * 0.5f) / (width * spacing)
			* heightMap.heightMap.width 
			* heightMapRect.width) 
			+ heightMapRect.xMin * heightMap.heightMap.width);
		
		var v = Mathf.FloorToInt((
			(z + (width * spacing) * 0.5f) / (width * spacing)
			* heightMap.heightMap.height
			* heightMapRect.height) 
			+ heightMapRect.yMin * heightMap.heightMap.height);
		
		// sample heightmap height
		var height = heightMap.heightMap.GetPixel(u, v).a;

		// Snaps height down to the layer step below it, then nudges it by part of the remainder.
		// Example: layers 4 (step 0.25), height 0.3: the remainder 0.05 is under half a step, so
		// upDown is 1, and layerRoughness 1 gives 0.3 − (0.05 + 0.025) = 0.225. Remainders above
		// half a step flip the nudge upward.
		if (attributes.stratification)
		{
			var remainder = height % (1.0f/attributes.layers);
			var upDown = remainder > (1.0f / attributes.layers) * 0.5f ? -1 : 1;

			height -= remainder + (remainder * (attributes.layerRoughness * 0.5f) * upDown);
		}
		
		return height * attributes.amplitude;
	}

    /// <summary>
    /// Takes x, z relative to the terrain's center and adds the terrain's world y. Unlike GetHeight
    /// it spans the whole texture and ignores heightMapRect, and it skips stratification; size 100
    /// and a 256-pixel texture put x = 0 at column 128.
    /// </summary>
    public float GetHeightAt(float x, float z, bool clampToSeaLevel)
    {
        x += size * 0.5f;
        z += size * 0.5f;
        x = (x / size) * heightMap.heightMap.width;
        z = (z / size) * heightMap.heightMap.height;

        float h = heightMap.heightMap.GetPixel((int)x, (int)z).a * attributes.amplitude;

        float seaLevel = attributes.seaLevel * attributes.amplitude;
        if (clampToSeaLevel && h < seaLevel)
        {
            return seaLevel + transform.position.y;
        }
        return h + transform.position.y;
    }

    /// <summary>
    /// Child chunks go first, each clearing its own assets. DestroyImmediate takes effect at once,
    /// also outside play mode. scatterParent is left assigned, but a destroyed Unity object
    /// compares equal to null, so later checks see it as gone.
    /// </summary>
    public void ClearTerrain()
	{
		DestroyExtraChildChunks(0);

		// Destroy Mesh
		MeshFilter meshFilter = GetComponent<MeshFilter>();
		DestroyImmediate(meshFilter.sharedMesh);
		meshFilter.sharedMesh = null;

		// Destroy MeshCollider
		MeshCollider collider = GetComponent<MeshCollider>();
		if (collider != null)
		{
			DestroyImmediate(collider.sharedMesh);
			collider.sharedMesh = null;
		}

		// Destroy Scatter
		if (scatterParent != null)
		{
			MeshFilter[] scatters = scatterParent.GetComponentsInChildren<MeshFilter>();
			for (int i = 0; i < scatters.Length; i++)
			{
				DestroyImmediate(scatters[i].sharedMesh);
				scatters[i].sharedMesh = null;
			}
			DestroyImmediate( scatterParent.gameObject );
		}

		// Destroy water
		if (water != null)
		{
			DestroyImmediate(water.GetComponent<MeshFilter>().sharedMesh);
			DestroyImmediate(water.gameObject);
			water = null;
		}

		Resources.UnloadUnusedAssets();
	}

	/// <summary>
	/// With one chunk, leftover children are removed and this object is meshed. With more,
	/// childChunks is grown or trimmed to chunks², laid out around this object and each chunk is
	/// meshed, while this object's own mesh is left as it is.
	/// </summary>
	public void GenerateTerrain()
	{
		attributes.detail = detailLevel;

		if (groundScatter)
		{
			// Seeded before any mesh is built, so the color jitter in BuildFaceLand and the
			// scatter placement come from one repeatable random sequence.
			Random.seed = scatterSeed;
		}

		if (chunks <= 0)
		{
			Debug.LogError("Cannot create terrain. Chunks must be greater than 0.");
			return;
		}

		if (chunks == 1)
		{
			DestroyExtraChildChunks(0);
			GenerateMesh();
		}
		else
		{
			// if there is no chunk store, create it
			if (childChunks == null)
			{
				childChunks = new List<LPPTerrain>();
			}

			var numChunks = chunks * chunks;
			while (childChunks.Count < numChunks)
			{
				childChunks.Add(BuildChildObject());
			}
			// Trims from the front, so lowering chunks from 3 to 2 destroys the first five of nine
			// entries.
			DestroyExtraChildChunks(numChunks);
				
			var newRect = new Rect();

			// grid size variables
			// this side length of a chunk
			float smallSize = size / chunks;
			// offset to center of the chunk
			float localOffsetToChunk = smallSize * 0.5f;

			// offset to the beginning of the terrain, need to determine start value
			float startValue = size / 2;

			Vector3 pos = Vector3.zero;
			
			int index = 0;
			for (var x = 0; x < chunks; x++)
			{
				for (var z = 0; z < chunks; z++)
				{
					// With size 100 and chunks 2, smallSize is 50, so x = 0 lands at −50 + 25 =
					// −25 and x = 1 at 25.
					pos.x = -startValue + localOffsetToChunk + x * smallSize;
					pos.z = -startValue + localOffsetToChunk + z * smallSize;

					childChunks[index].transform.localPosition = pos;

					newRect.x = (float)x / chunks;
					newRect.y = (float)z / chunks;
					newRect.width = 1f / chunks;
					newRect.height = newRect.width;

					childChunks[index].heightMapRect = newRect;
					// Each chunk's size is its own side length, so its mesh, UVs and GetHeight
					// mapping span only that chunk.
					childChunks[index].size = smallSize;

					childChunks[index].GenerateMesh();

					index++;
				}
			}
		}
	}

	/// <summary>
	/// Every triangle gets three unshared vertices, which gives the flat shading. For detail 70
	/// with nothing cut out that makes 70 × 70 × 6 + 70 × 3 = 29610 vertices.
	/// </summary>
	protected void GenerateMesh()
	{
		// Generate Terrain Mesh
		var verts = new List<Vector3>();
		var uvs = new List<Vector2>();
		var tris = new List<int>();
		var normals = new List<Vector3>();
		var colors = new List<Color>();

		// Water Mesh
		var waterVerts = new List<Vector3>();
		var waterUvs = new List<Vector2>();
		var waterTris = new List<int>();
		var waterColors = new List<Color>();
		var waterNormals = new List<Vector3>();

		width = attributes.detail;
		spacing = size / width;

		Vector3 botLeft, botRight, midLeft, midRight, extra;
		float irregularity;
		int x, y;

		float offset = -size * 0.5f;

		// generate the mesh vertex data
		for (y = 0; y < width; y++)
		{
			// how far right we should start this row since we're offsetting it based on where we are in the grid
			var xSpacing = spacing * 0.5f * (y % 2);

			// per row cols offset
			var perRowOffset = y % 2 == 0 ? 0 : -1;

			// Odd rows start one cell early and half a cell right, so their first vertex falls
			// half a cell past the left edge; even rows overshoot the right edge the same way. The
			// clamps below pull these vertices back to ±size/2.
			for (x = 0; x < width; x++)
			{
				botLeft = new Vector3((x + perRowOffset) * spacing + xSpacing + offset, 0, y * spacing + offset);
				botRight = new Vector3((x + perRowOffset + 1) * spacing + xSpacing + offset, 0, y * spacing + offset);
				midLeft = new Vector3((x + perRowOffset) * spacing + spacing * 0.5f + xSpacing + offset, 0, (y + 1) * spacing + offset);
				midRight = new Vector3((x + perRowOffset + 1) * spacing + spacing * 0.5f + xSpacing + offset, 0, (y + 1) * spacing + offset);

				botLeft.x = Mathf.Clamp(botLeft.x, -size * 0.5f, size * 0.5f);
				botRight.x = Mathf.Clamp(botRight.x, -size * 0.5f, size * 0.5f);
				midLeft.x = Mathf.Clamp(midLeft.x, -size * 0.5f, size * 0.5f);
				midRight.x = Mathf.Clamp(midRight.x, -size * 0.5f, size * 0.5f);

				// x and z shift by the same amount, so points slide diagonally. The noise depends
				// only on position, so a vertex shared by neighbouring cells moves the same in
				// both and no gaps open.
				if (attributes.irregularity > 0)
				{
					irregularity = GridIrregularity(botLeft);
					botLeft.x += irregularity;
					botLeft.z += irregularity;

					irregularity = GridIrregularity(botRight);
					botRight.x += irregularity;
					botRight.z += irregularity;

					irregularity = GridIrregularity(midLeft);
					midLeft.x += irregularity;
					midLeft.z += irregularity;

					irregularity = GridIrregularity(midRight);
					midRight.x += irregularity;
					midRight.z += irregularity;
				}

				botLeft.y = GetHeight(botLeft.x, botLeft.z);
				botRight.y = GetHeight(botRight.x, botRight.z);
				midLeft.y = GetHeight(midLeft.x, midLeft.z);
				midRight.y = GetHeight(midRight.x, midRight.z);

				// The winding botLeft, midLeft, botRight makes the cross product in BuildFaceLand
				// point up; corners (0,0,0), (0.5,0,1), (1,0,0) give (0,1,0). New faces must keep
				// this order.
				BuildFaceLand(botLeft, midLeft, botRight, verts, uvs, tris, colors, normals);
				BuildFaceLand(midLeft, midRight, botRight, verts, uvs, tris, colors, normals);

				if (attributes.generateWater)
				{
					// Water is added when any corner is at or below sea level. With
					// seaFloorCutOut, land is dropped only when all corners are below it, so
					// shoreline triangles get both.
					if (Mathf.Min(botLeft.y, midLeft.y, botRight.y) <= attributes.seaLevel * attributes.amplitude)
					{
						BuildFaceWater(botLeft, midLeft, botRight, waterVerts, waterUvs, waterTris, waterColors, waterNormals);
					}
					if (Mathf.Min(midLeft.y, midRight.y, botRight.y) <= attributes.seaLevel * attributes.amplitude)
					{
						BuildFaceWater(midLeft, midRight, botRight, waterVerts, waterUvs, waterTris, waterColors, waterNormals);
					}
				}

				// build left side face
				if (y % 2 == 0 && x == 0)
				{
					// if even row, build left side face
					extra = new Vector3(-size * 0.5f, 0, (y + 1) * spacing + offset);
					if (attributes.irregularity > 0)
					{
						irregularity = GridIrregularity(extra);
						extra.x += irregularity;
						extra.z += irregularity;
					}
					extra.y = GetHeight(extra.x, extra.z);
					// Closes the notch that even rows leave at the left edge, between botLeft on
					// the edge and midLeft half a cell in, using an edge vertex one row up.
					BuildFaceLand(botLeft, extra, midLeft, verts, uvs, tris, colors, normals);

                    if (attributes.generateWater &&
                        Mathf.Min(botLeft.y, extra.y, midLeft.y) <= attributes.seaLevel * attributes.amplitude)
                    {
                        BuildFaceWater(botLeft, extra, midLeft, waterVerts, waterUvs, waterTris, waterColors, waterNormals);
                    }
				}
				else if (y % 2 != 0 && x == width - 1)
				{
					// if odd row, build right side face
					extra = new Vector3(size * 0.5f, 0, y * spacing + offset);
					if (attributes.irregularity > 0)
					{
						irregularity = GridIrregularity(extra);
						extra.x += irregularity;
						extra.z += irregularity;
					}
					extra.y = GetHeight(extra.x, extra.z);
					// Closes the mirrored notch in odd rows, between botRight half a cell short of
					// the edge and midRight on it.
					BuildFaceLand(midRight, extra, botRight, verts, uvs, tris, colors, normals);

                    if (attributes.generateWater &&
                        Mathf.Min(midRight.y, extra.y, botRight.y) <= attributes.seaLevel * attributes.amplitude)
                    {
                        BuildFaceWater(midRight, extra, botRight, waterVerts, waterUvs, waterTris, waterColors, waterNormals);
                    }
				}
			}
		}

		MeshFilter meshFilter = GetComponent<MeshFilter>();

		// Terrain Mesh
		var mesh = meshFilter.sharedMesh;
		// Refills the existing mesh asset when there is one rather than creating a new Mesh on
		// every regeneration.
		if (mesh == null)
		{
			mesh = new Mesh();
			mesh.name = "Terrain";
		}
		else
		{
			mesh.Clear();
		}
			
		// Vertices are set before triangles because Unity checks triangle indices against the
		// current vertex count.
		mesh.vertices = verts.ToArray();
		mesh.triangles = tris.ToArray();
		mesh.uv = uvs.ToArray();
		mesh.normals = normals.ToArray();
		mesh.colors = colors.ToArray();

		mesh.RecalculateBounds();

		meshFilter.mesh = mesh;

		if (attributes.generateWater)
		{
			// Water Objects
			if (water == null)
			{
				var waterTrans = Instantiate(attributes.waterPrefab) as Transform;
				water = waterTrans.gameObject;
				waterTrans.parent = transform;
			}

			// Water vertices lie at y = 0, and this offset lifts them to sea height in local
			// space. The water instance is created once and reused, and only its mesh is rebuilt.
			water.transform.localPosition = new Vector3(0, attributes.seaLevel * attributes.amplitude, 0);
			var waterScript = water.GetComponent<Water>();

			Mesh waterMesh = waterScript.GetMesh();
			if (waterMesh == null)
			{
				waterMesh = new Mesh();
			}

			waterMesh.name = "Water";
			waterMesh.Clear();
			waterMesh.vertices = waterVerts.ToArray();
			waterMesh.triangles = waterTris.ToArray();
			waterMesh.uv = waterUvs.ToArray();
			waterMesh.colors = waterColors.ToArray();
			waterMesh.normals = waterNormals.ToArray();

			waterMesh.RecalculateBounds();
				
			waterScript.UpdateMesh(waterMesh);
		}

		// Spawn scatter
		if (groundScatter)
		{
			// Scatter reads the freshly built land mesh, so nothing is placed on sea floor that
			// seaFloorCutOut removed.
			SpawnScatterMesh(mesh);
		}

		var collider = GetComponent<MeshCollider>();
		if (collider)
		{
			collider.sharedMesh = meshFilter.sharedMesh;
		}

		if (MeshWasUpdated != null)
		{
			MeshWasUpdated();
		}
	}

	/// <summary>
	/// For each scatter type it picks random points on terrain triangles that pass slope and
	/// altitude tests and records a matrix for each one. The prefab mesh is merged at those
	/// matrices into combined meshes, each put on a new prefab instance.
	/// </summary>
	void SpawnScatterMesh(Mesh mesh)
	{
		// Destroying the previous parent and its meshes first makes repeated calls replace the
		// scatter instead of stacking it.
		if (scatterParent != null)
		{
			MeshFilter[] oldScatters = scatterParent.GetComponentsInChildren<MeshFilter>();
			for (int i = 0; i < oldScatters.Length; i++)
			{
				DestroyImmediate(oldScatters[i].sharedMesh);
			}
			DestroyImmediate(scatterParent.gameObject);
		}

		if (scatter == null)
		{
			scatter = new List<Transform>();
		}
		else
		{
			scatter.Clear();
		}

		scatterParent = new GameObject("Scatter").transform;
		scatterParent.parent = transform;
		scatterParent.localPosition = Vector3.zero;

		// for each object type in the object list, scatter
		var count = scatterObjects.Length;
		for (var o = 0; o < count; o++)
		{
			var obj = scatterObjects[o];

			var meshFilter = obj.scatterObjectPrefab.GetComponent<MeshFilter>();
			
			var tris = new Vector3[3];

			var verts = mesh.vertices;
			var tri = mesh.triangles;
			var norms = mesh.normals;
			
			// Unparented helper posed at each placement to produce a matrix, so terrain-local
			// positions carry over unchanged into the combined mesh at scatterParent's origin.
			var combiner = new GameObject("OBJ");
			var combinerTrans = combiner.transform;
			
			var combine = new List<CombineInstance>();

			var objVertCount = 0;

			// CombineInstance is a struct, so each Add stores a copy with that moment's matrix.
			var combineInstance = new CombineInstance();
			combineInstance.mesh = meshFilter.sharedMesh;

			var vertCount = meshFilter.sharedMesh.vertexCount;

			// loop triangles
			for (int i = 0, len = mesh.triangles.Length; i < len; i += 3)
			{
				// Keeps a triangle with probability density; 0.2 tries about one in five.
				if (Random.value > obj.density)
				{
					continue;
				}

				// get the mesh spawn position
				tris[0] = verts[tri[i]];
				tris[1] = verts[tri[i + 1]];
				tris[2] = verts[tri[i + 2]];
				// Moves a random fraction of the way from the centroid toward one random corner,
				// which keeps the point inside the triangle.
				var avgPos = (tris[0] + tris[1] + tris[2]) / 3.0f;

				// interpolate it towards a random corner
				avgPos += (tris[Random.Range(0,3)] - avgPos) * Random.value;

				// if the normal is facing up and the altitude is within the min/max cutoff
				if (Vector3.Dot(norms[tri[i]], Vector3.up) >= obj.angleCutoff
					&& avgPos.y <= obj.maxAltitudeCutoff * attributes.amplitude
					&& avgPos.y >= obj.minAltitudeCutoff * attributes.amplitude)
				{
					// Reached only when the face passes both tests. Faces are flat-shaded, so the
					// first vertex's normal stands for the face; angleCutoff is a cosine, and 0.9
					// allows slopes up to about 26 degrees.
					combinerTrans.position = avgPos;

					var scale = Vector3.zero;
					scale.x = Mathf.Lerp(obj.minScale.x, obj.maxScale.x, Random.value);
					scale.y = Mathf.Lerp(obj.minScale.y, obj.maxScale.y, Random.value);
					scale.z = Mathf.Lerp(obj.minScale.z, obj.maxScale.z, Random.value);

					// Both flags copy x, so with both set the scale is uniform.
					if (obj.scaleUniformlyXZ)
					{
						scale.z = scale.x;
					}
					if (obj.scaleUniformlyY)
					{
						scale.y = scale.x;
					}
					combinerTrans.localScale = scale;
					
					if (obj.randomYRotation)
					{
						combinerTrans.Rotate(Vector3.up, Random.Range(0f, 360f));
					}
					if (obj.randomXZRotation)
					{
						combinerTrans.rotation = Random.rotation;
					}

					combineInstance.transform = combinerTrans.localToWorldMatrix;
					combine.Add(combineInstance);
					objVertCount += vertCount;
				}

				// if want to combine more than 65,535 verts, need to split
				if (objVertCount > 60000)
				{
					// Flushes once the pending count passes 60000; a 500-vertex prefab flushes
					// after 121 placements (60500).
					objVertCount = 0;

					// add the combiner, then recombine it
					var objTrans = Object.Instantiate(obj.scatterObjectPrefab) as Transform;
					objTrans.parent = scatterParent;
					objTrans.localPosition = Vector3.zero;

					var combinedMesh = new Mesh();
					combinedMesh.CombineMeshes(combine.ToArray(), true, true);
					objTrans.GetComponent<MeshFilter>().sharedMesh = combinedMesh;

					scatter.Add(objTrans);

					combine.Clear();
				}
			}

			// The remaining placements, possibly none, go into one last instance, so each scatter
			// type adds at least one child.
			Object.DestroyImmediate(combiner);

			// add the combiner, then recombine it
			var objectTrans = Object.Instantiate(obj.scatterObjectPrefab) as Transform;
			objectTrans.parent = scatterParent;
			objectTrans.localPosition = Vector3.zero;

			var cbMesh = new Mesh();
			cbMesh.CombineMeshes(combine.ToArray(), true, true);
			objectTrans.GetComponent<MeshFilter>().sharedMesh = cbMesh;

			scatter.Add(objectTrans);
		}
	}

	/// <summary>
	/// UVs span 0 to 1 across this terrain's own size, and one color and one face normal are
	/// repeated for all three corners.
	/// </summary>
	void BuildFaceLand(Vector3 v1, Vector3 v2, Vector3 v3, List<Vector3> verts, List<Vector2> uvs, List<int> tris, List<Color> colors, List<Vector3> normals)
	{
		if (attributes.seaFloorCutOut && Mathf.Max(v1.y, v2.y, v3.y) < attributes.seaLevel * attributes.amplitude)
		{
			return;
		}

		int count = verts.Count;

		verts.Add(v1);
		verts.Add(v2);
		verts.Add(v3);

		float halfSize = size * 0.5f;

		uvs.Add(new Vector2((v1.x + halfSize) / size, (v1.z + halfSize) / size));
		uvs.Add(new Vector2((v2.x + halfSize) / size, (v2.z + halfSize) / size));
		uvs.Add(new Vector2((v3.x + halfSize) / size, (v3.z + halfSize) / size));
		for (int i = 0; i < 3; i++)
		{
			tris.Add(count++);
		}

		Color color;

		var height = (v1.y + v2.y + v3.y) / 3.0f;

		// Samples the gradient at average height divided by amplitude, shifted randomly within
		// ±randomColorOffset.
		color = attributes.colorGradient.Evaluate(height / attributes.amplitude + Random.Range(-attributes.randomColorOffset, attributes.randomColorOffset));

		var left = v2-v1;
		var right = v3-v1;

		var normal = Vector3.Cross(left, right).normalized;
		var normalDotProduct = Vector3.Dot(Vector3.up, normal);

		// At a dot of 0.3 the face is 70% cliff color; a dot of 0 or less gives pure cliff color
		// because Color.Lerp clamps its factor.
		if (normalDotProduct <= attributes.cliffAngleCutoff)
		{
			color = Color.Lerp(attributes.cliffColor, color, normalDotProduct);
		}

		for (int i = 0; i < 3; i++)
		{
			colors.Add(color);
			normals.Add(normal);
		}
	}

	/// <summary>
	/// Flattens the corners to y = 0 with upward normals; the water object's height supplies sea
	/// level.
	/// </summary>
	void BuildFaceWater(Vector3 v1, Vector3 v2, Vector3 v3, List<Vector3> verts, List<Vector2> uvs, List<int> tris, List<Color> colors, List<Vector3> normals)
	{
		int count = verts.Count;

		verts.Add(new Vector3(v1.x, 0, v1.z));
		verts.Add(new Vector3(v2.x, 0, v2.z));
		verts.Add(new Vector3(v3.x, 0, v3.z));
		float halfSize = size * 0.5f;

		uvs.Add(new Vector2((v1.x + halfSize) / size, (v1.z + halfSize) / size));
		uvs.Add(new Vector2((v2.x + halfSize) / size, (v2.z + halfSize) / size));
		uvs.Add(new Vector2((v3.x + halfSize) / size, (v3.z + halfSize) / size));
		for (int i = 0; i < 3; i++)
		{
			tris.Add(count++);
			colors.Add(attributes.waterColor);
			normals.Add(Vector3.up);
		}
	}

	/// <summary>
	/// Two Perlin samples at input scales of 100 and 10 per terrain side, each roughly 0 to 1, sum
	/// to roughly −1 to 1 after subtracting 1. Adding the world position makes the shared edge of
	/// two adjacent chunks map to the same point: chunk A's right edge and chunk B's left edge both
	/// reach B's position x.
	/// </summary>
	float GridIrregularity(Vector3 point)
	{
		// offset point to account for terrain center
		point.x += size * 0.5f;
		point.z += size * 0.5f;

		// account for relative position of terrain in world
		point += transform.position;

		// calculate noise to get irregularity
		var x = Mathf.PerlinNoise((point.x / size) * 100, (point.z / size) * 100);
		var y = Mathf.PerlinNoise((point.x / size) * 10, (point.z / size) * 10);
		return (x + y - 1) * spacing * attributes.irregularity;
	}

	/// <summary>
	/// Clears each chunk's meshes, scatter and water before destroying its object; passing 0
	/// removes every chunk.
	/// </summary>
	void DestroyExtraChildChunks(int numToKeep)
	{
		if (childChunks == null) return;

		while (childChunks.Count > numToKeep)
		{
			var toDestroy = childChunks[0].gameObject;
			toDestroy.GetComponent<LPPTerrain>().ClearTerrain();
			childChunks.RemoveAt(0);
				
			DestroyImmediate(toDestroy);
		}
	}
		
	/// <summary>
	/// Copies renderer shadow settings, layer, material, collider presence, heightmap, attributes
	/// and scatter settings. chunks = 1 makes the child mesh itself, and generateOnStart stays
	/// false, so Start doesn't rebuild it.
	/// </summary>
	LPPTerrain BuildChildObject()
	{
		// build the new child object and return the LPPTerrain
		var newObj = new GameObject("Terrain Chunk");
		newObj.transform.parent = transform;
		newObj.AddComponent<MeshFilter>();
		var render = newObj.AddComponent<MeshRenderer>();
		render.castShadows = renderer.castShadows;
		render.receiveShadows = renderer.receiveShadows;
		newObj.layer = gameObject.layer;

		if (GetComponent<MeshCollider>() != null)
		{
			newObj.AddComponent<MeshCollider>();
		}

		newObj.renderer.sharedMaterial = renderer.sharedMaterial;

		var lppTerrain = newObj.AddComponent<LPPTerrain>();
		lppTerrain.heightMap = heightMap;
		lppTerrain.attributes = attributes;
		lppTerrain.groundScatter = groundScatter;
		lppTerrain.scatterObjects = scatterObjects;
		lppTerrain.scatterSeed = scatterSeed;
		lppTerrain.chunks = 1;

		return lppTerrain;
	}
}
