/*
 * Builds a flat staggered triangle grid with the same layout as the LPPTerrain mesh, but with
 * every vertex at y = 0, one color and upward normals. The optional irregularity uses Perlin noise
 * sampled at the vertex plus a given world position. This lets separate grids line up where they
 * meet.
 */
using System.Collections.Generic;
using UnityEngine;

public static class LPPTerrainUtilities
{
	/// <summary>
	/// Returns a new Mesh each call, which the caller owns. detail 70 yields 70 × 70 × 6 + 70 × 3 =
	/// 29610 vertices, because each triangle gets its own three.
	/// </summary>
	public static Mesh BuildGridMesh(float size, int detail, float irregularity, Color color, Vector3 worldPosition)
	{
		var verts = new List<Vector3>();
		var uvs = new List<Vector2>();
		var tris = new List<int>();
		var normals = new List<Vector3>();
		var colors = new List<Color>();

		var spacing = size / detail;

		// Equals −size/2, so the grid is centred on the origin and UVs below run from 0 to 1.
		var offset = -spacing * detail * 0.5f;

		var botLeft = Vector3.zero;
		var botRight = Vector3.zero;
		var midLeft = Vector3.zero;
		var midRight = Vector3.zero;

		var botLeftUV = Vector2.zero;
		var botRightUV = Vector2.zero;
		var midLeftUV = Vector2.zero;
		var midRightUV = Vector2.zero;


		float noise;
		int index = 0;

		// generate the mesh vertex data
		for (var y = 0; y < detail; y++)
		{
			// how far right we should start this row since we're offsetting it based on where we are in the grid
			var xSpacing = spacing * 0.5f * (y % 2);

			// per row cols offset
			var perRowOffset = y % 2 == 0 ? 0 : -1;

			for (var x = 0; x < detail; x++)
			{
				// determine the vert positions
				botLeft =	new Vector3((x+perRowOffset)	  * spacing + xSpacing + offset, 0.0f, y * spacing + offset);
				botRight =	new Vector3((x+perRowOffset + 1) * spacing + xSpacing + offset, 0.0f, y * spacing + offset);
				midLeft =	new Vector3((x+perRowOffset)	  * spacing + spacing * 0.5f + xSpacing + offset, 0.0f, (y + 1) * spacing + offset);
				midRight =	new Vector3((x+perRowOffset + 1) * spacing + spacing * 0.5f + xSpacing + offset, 0.0f, (y + 1) * spacing + offset);

				botLeft.x = Mathf.Clamp(botLeft.x, -size * 0.5f, size * 0.5f);
				botRight.x = Mathf.Clamp(botRight.x, -size * 0.5f, size * 0.5f);
				midLeft.x = Mathf.Clamp(midLeft.x, -size * 0.5f, size * 0.5f);
				midRight.x = Mathf.Clamp(midRight.x, -size * 0.5f, size * 0.5f);

				// apply the grid irregularity modifier
				if (irregularity > 0)
				{
					// The raw noise is scaled by spacing × irregularity here, since
					// GridIrregularity returns only the roughly −1 to 1 value.
					noise = GridIrregularity(botLeft+worldPosition, size) * spacing * irregularity;
					botLeft.x += noise;
					botLeft.z += noise;
					               
					noise = GridIrregularity(botRight + worldPosition, size) * spacing * irregularity;
					botRight.x += noise;
					botRight.z += noise;
					               
					noise = GridIrregularity(midLeft + worldPosition, size) * spacing * irregularity;
					midLeft.x += noise;
					midLeft.z += noise;
					               
					noise = GridIrregularity(midRight + worldPosition, size) * spacing * irregularity;
					midRight.x += noise;
					midRight.z += noise;
				}

				botLeftUV = new Vector2((botLeft.x-offset) / size, (botLeft.z-offset) / size);
				botRightUV = new Vector2((botRight.x - offset) / size, (botRight.z - offset) / size);
				midLeftUV = new Vector2((midLeft.x - offset) / size, (midLeft.z - offset) / size);
				midRightUV = new Vector2((midRight.x - offset) / size, (midRight.z - offset) / size);

				verts.Add(botLeft);
				uvs.Add(botLeftUV);
				verts.Add(midLeft);
				uvs.Add(midLeftUV);
				verts.Add(botRight);
				uvs.Add(botRightUV);

				verts.Add(midLeft);
				uvs.Add(midLeftUV);
				verts.Add(midRight);
				uvs.Add(midRightUV);
				verts.Add(botRight);
				uvs.Add(botRightUV);

				// Six entries cover the two triangles of this cell; index advances once per
				// vertex.
				for (var i = 0; i < 6; i++)
				{
					// build our standard square tris / colors / normals
					tris.Add(index++);
					colors.Add(color);
					normals.Add(Vector3.up);
				}

				// build left side face
				if (y % 2 == 0 && x == 0)
				{
					// if even row, build left side face
					Vector3 extra = new Vector3(-size * 0.5f, 0.0f, (y + 1) * spacing + offset);
					if (irregularity > 0)
					{
						noise = GridIrregularity(extra + worldPosition, size) * spacing * irregularity;
						extra.x += noise;
						extra.z += noise;
					}

					Vector2 extraUV = new Vector2((extra.x - offset) / size, (extra.z - offset) / size);

					// Edge notch fillers as in LPPTerrain: even rows close the left edge with a
					// vertex one row up, and odd rows close the right edge.
					verts.Add(botLeft);
					uvs.Add(botLeftUV);
					verts.Add(extra);
					uvs.Add(extraUV);
					verts.Add(midLeft);
					uvs.Add(midLeftUV);

					for (var i = 0; i < 3; i++)
					{
						// build the side face tris / colors / normals
						tris.Add(index++);
						colors.Add(color);
						normals.Add(Vector3.up);
					}
				}
				else if (y % 2 != 0 && x == detail - 1)
				{
					// if odd row, build right side face
					Vector3 extra = new Vector3(size * 0.5f, 0.0f, y * spacing + offset);
					if (irregularity > 0)
					{
						noise = GridIrregularity(extra + worldPosition, size) * spacing * irregularity;
						extra.x += noise;
						extra.z += noise;
					}

					Vector2 extraUV = new Vector2((extra.x - offset) / size, (extra.z - offset) / size);

					verts.Add(midRight);
					uvs.Add(midRightUV);
					verts.Add(extra);
					uvs.Add(extraUV);
					verts.Add(botRight);
					uvs.Add(botRightUV);

					for (var i = 0; i < 3; i++)
					{
						// build the side face tris / colors / normals
						tris.Add(index++);
						colors.Add(color);
						normals.Add(Vector3.up);
					}
				}
			}
		}

		// Terrain Mesh
		var mesh = new Mesh();
		mesh.name = "Terrain";
			
		mesh.vertices = verts.ToArray();
		mesh.triangles = tris.ToArray();
		mesh.uv = uvs.ToArray();
		mesh.normals = normals.ToArray();
		mesh.colors = colors.ToArray();

		mesh.RecalculateBounds();

		return mesh;
	}

	/// <summary>
	/// Two Perlin samples at input scales of 100 and 10 per side; subtracting 1 centres the sum
	/// near zero.
	/// </summary>
	static float GridIrregularity(Vector3 point, float size)
	{
		// offset point to account for terrain center
		point.x += size * 0.5f;
		point.z += size * 0.5f;

		var x = Mathf.PerlinNoise((point.x / size) * 100, (point.z / size) * 100);
		var y = Mathf.PerlinNoise((point.x / size) * 10, (point.z / size) * 10);

		return x + y - 1;
	}
}
