// The terrain, its water and scatter, the clouds, the quality toggles and the two terrain library
// calls (J6, J20-J23).
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class TerrainTests : GameTest {
	/// <summary>
	/// Waits 3.2 seconds of game time through the Run command before the lookup, then takes the
	/// LPPTerrain on the same object as the TerrainQualityController.
	/// </summary>
	static LPPTerrain MenuTerrain () {
		Run("wait 3.2");
		return Find<TerrainQualityController>().GetComponent<LPPTerrain>();
	}

	/// <summary>
	/// Checks three things in turn. The 129-wide height map regenerates identically for the same
	/// seed and differently after the seed changes. A HeightMap with randomizeSeedOnAwake replaces
	/// the seed copied into it. The mesh colours follow the height gradient, blended toward the
	/// cliff colour on steep faces.
	/// </summary>
	[Fact]
	public void HeightMapRepeatsForItsSeedAndTerrainIsOneMeshColouredByHeightWithWaterAndScatter () {
		LPPTerrain terrain = MenuTerrain();
		HeightMap map = terrain.heightMap;
		Assert.Equal(129, map.heightMap.width);
		float[] first = Alphas(map.heightMap);
		map.GenerateHeightMap();
		Assert.Equal(first, Alphas(map.heightMap));
		map.seed += 1;
		map.GenerateHeightMap();
		Assert.NotEqual(first, Alphas(map.heightMap));
		GameObject other = new GameObject("Other");
		// The object is inactive while the component is configured, so its Awake runs only at
		// SetActive(true), after randomizeSeedOnAwake and seed are set.
		other.SetActive(false);
		HeightMap random = other.AddComponent<HeightMap>();
		random.randomizeSeedOnAwake = true;
		random.seed = map.seed;
		other.SetActive(true);
		Assert.NotEqual(map.seed, random.seed);

		LPPTerrainAttributes a = terrain.attributes;
		Mesh mesh = terrain.GetComponent<MeshFilter>().sharedMesh;
		Assert.Equal(LPPTerrain.detailLevel, a.detail);
		Vector3[] v = mesh.vertices;
		Color[] colors = mesh.colors;
		int cliffs = 0;
		// The mesh is read as separate triangles of three vertices each. So i steps by 3, and each
		// face normal comes from the cross product of two edges.
		for (int i = 0; i < v.Length; i += 3) {
			Vector3 normal = Vector3.Cross(v[i + 1] - v[i], v[i + 2] - v[i]).normalized;
			float up = Vector3.Dot(Vector3.up, normal);
			// The expected colour is the gradient sampled at the triangle's mean height over the
			// amplitude. For example, heights 2, 4 and 6 with amplitude 10 give a mean of 4, which
			// samples the gradient at 0.4.
			Color expected = a.colorGradient.Evaluate((v[i].y + v[i + 1].y + v[i + 2].y) / 3f / a.amplitude);
			// Faces whose up value is at or below cliffAngleCutoff are lerped from cliffColor by
			// up. An up of 0 gives pure cliffColor, and larger values keep more of the gradient
			// colour.
			if (up <= a.cliffAngleCutoff) {
				expected = Color.Lerp(a.cliffColor, expected, up);
				cliffs++;
			}
			// Only the green channel of each triangle's first vertex is compared, within 0.05
			// either way.
			Assert.InRange(colors[i].g, expected.g - 0.05f, expected.g + 0.05f);
		}
		// At least one face must take the cliff branch, so the blend is really exercised.
		Assert.True(cliffs > 0);

		Water water = terrain.GetComponentInChildren<Water>();
		Assert.Equal(a.seaLevel * a.amplitude, water.transform.localPosition.y);
		Assert.True(water.GetMesh().vertexCount > 0);
		MeshFilter[] scatter = System.Array.Find(terrain.GetComponentsInChildren<Transform>(), t => t.name == "Scatter").GetComponentsInChildren<MeshFilter>();
		Assert.True(scatter[0].sharedMesh.vertexCount > 0);
		// The scatter mesh's vertex count must be a whole multiple of the first prefab mesh's
		// count.
		Assert.Equal(0, scatter[0].sharedMesh.vertexCount % terrain.scatterObjects[0].scatterObjectPrefab.GetComponent<MeshFilter>().sharedMesh.vertexCount);
	}

	/// <summary>
	/// Reads alpha row by row, with index i at x = i % width and y = i / width. With width 129,
	/// index 130 reads pixel (1, 1).
	/// </summary>
	static float[] Alphas (Texture2D texture) {
		float[] values = new float[texture.width * texture.height];
		for (int i = 0; i < values.Length; i++)
			values[i] = texture.GetPixel(i % texture.width, i / texture.width).a;
		return values;
	}

	// The mean rise between neighbouring cells along x.
	static float Slope (float[] map, int width) {
		float sum = 0f;
		// Pairs that straddle a row end are skipped by the modulo check. The sum is still divided
		// by the full length, so the result is a per-cell mean.
		for (int i = 0; i + 1 < map.Length; i++)
			if ((i + 1) % width != 0)
				sum += Mathf.Abs(map[i + 1] - map[i]);
		return sum / map.Length;
	}

	// The mean difference between a map and another read that many cells further along x and z.
	static float Mismatch (float[] a, float[] b, int width, int shift) {
		float sum = 0f;
		// Only cells whose shifted partner stays inside the map are summed, which gives (width -
		// shift) squared terms. A shift of 0 compares cells in place.
		for (int x = 0; x + shift < width; x++)
			for (int z = 0; z + shift < width; z++)
				sum += Mathf.Abs(b[(z + shift) * width + x + shift] - a[z * width + x]);
		return sum / ((width - shift) * (width - shift));
	}

	/// <summary>
	/// Builds one seed three ways: eroded, raw, then smoothed. Erosion must lower the slope.
	/// Smoothing must match the raw map better in place than at a 3-cell shift, so features stay
	/// where they were.
	/// </summary>
	[Fact]
	public void ErosionWearsSteepSlopesAndSmoothingShiftsNothing () {
		HeightMap map = new GameObject("Map").AddComponent<HeightMap>();
		map.seed = 1944;
		map.mapWidth = 129;
		map.prominence = 0.1f;
		map.erosion = 1f;
		map.GenerateHeightMap();
		float[] eroded = Alphas(map.heightMap);
		// Erosion goes back to zero before smoothing is set, so the smoothed map differs from raw
		// only by smoothing.
		map.erosion = 0f;
		map.GenerateHeightMap();
		float[] raw = Alphas(map.heightMap);
		map.smoothing = 0.5f;
		map.GenerateHeightMap();
		float[] smoothed = Alphas(map.heightMap);
		// Scaled after erosion, the map still spans 0 to its height.
		Assert.Equal(0f, Mathf.Min(eroded));
		Assert.Equal(map.height, Mathf.Max(eroded), 4);
		Assert.True(Slope(eroded, 129) < Slope(raw, 129));
		Assert.True(Mismatch(raw, smoothed, 129, 0) < Mismatch(raw, smoothed, 129, 3));

		// The same in-place check is repeated on FaultMap directly; the two calls differ only in
		// the last argument, 0 against 10.
		raw = Alphas(HeightMapGenerator.FaultMap(null, 5, 50, 64, 0.8f, 0.1f, 0, 0));
		smoothed = Alphas(HeightMapGenerator.FaultMap(null, 5, 50, 64, 0.8f, 0.1f, 0, 10));
		Assert.True(Mismatch(raw, smoothed, 64, 0) < Mismatch(raw, smoothed, 64, 3));
		// Two faults leave flat ground, which erosion leaves as it is.
		raw = Alphas(HeightMapGenerator.FaultMap(null, 5, 2, 32, 0.8f, 0.1f, 0, 0));
		// This pair differs only in the second-last argument, 0 against 3. The eroded heights must
		// stay within 0 to 0.8.
		eroded = Alphas(HeightMapGenerator.FaultMap(null, 5, 2, 32, 0.8f, 0.1f, 3, 0));
		Assert.All(eroded, h => Assert.InRange(h, 0f, 0.8f));
		Assert.True(Slope(eroded, 32) < Slope(raw, 32));
	}

	/// <summary>
	/// Samples x from -990 to 980 in steps of 110, and z at -900, -300, 300 and 900.
	/// </summary>
	[Fact]
	public void GetHeightAtReadsTheMapAndClampsToSeaLevel () {
		LPPTerrain terrain = MenuTerrain();
		Texture2D map = terrain.heightMap.heightMap;
		float sea = terrain.attributes.seaLevel * terrain.attributes.amplitude;
		bool sawLow = false;
		for (float x = -990f; x < 1000f; x += 110f) {
			for (float z = -900f; z < 1000f; z += 600f) {
				float raw = terrain.GetHeightAt(x, z, false);
				// Maps world x in -1000 to 1000 onto pixel columns. For x = -990 with width 129,
				// 10 / 2000 * 129 = 0.645, which truncates to column 0.
				int u = (int)((x + 1000f) / 2000f * map.width);
				int v = (int)((z + 1000f) / 2000f * map.height);
				Assert.Equal(map.GetPixel(u, v).a * terrain.attributes.amplitude, raw, 3);
				// With true as the third argument, the raw height is raised to sea level. sawLow
				// proves that at least one sample was actually clamped.
				Assert.Equal(Mathf.Max(raw, sea), terrain.GetHeightAt(x, z, true), 3);
				sawLow |= raw < sea;
			}
		}
		Assert.True(sawLow);
	}

	[Fact]
	public void ChunkedTerrainBuildsChildChunksAndClearTerrainRemovesEverything () {
		// The five components include the parent itself. chunks[2] sits at local (-500, 0, 500),
		// spans 1000 and reads the quarter of the map starting at (0, 0.5).
		StartGame();
		LPPTerrain terrain = Find<HeightMap>().GetComponent<LPPTerrain>();
		LPPTerrain[] chunks = terrain.GetComponentsInChildren<LPPTerrain>();
		Assert.Equal(5, chunks.Length);
		Assert.Equal(new Vector3(-500f, 0f, 500f), chunks[2].transform.localPosition);
		Assert.Equal(new Rect(0f, 0.5f, 0.5f, 0.5f), chunks[2].heightMapRect);
		Assert.Equal(1000f, chunks[2].size);
		Assert.True(chunks[2].GetComponent<MeshFilter>().sharedMesh.vertexCount > 0);
		Assert.NotNull(chunks[2].GetComponentInChildren<Water>());
		// Back to one chunk, the old chunks go.
		terrain.chunks = 1;
		terrain.GenerateTerrain();
		Assert.Single(terrain.GetComponentsInChildren<LPPTerrain>());
		Assert.True(terrain.GetComponent<MeshFilter>().sharedMesh.vertexCount > 0);

		// After clearing, the show report must count zero terrain and water vertices.
		terrain.ClearTerrain();
		Assert.Equal(0, terrain.transform.childCount);
		Assert.Null(terrain.GetComponent<MeshFilter>().sharedMesh);
		Assert.Contains("terrain vertices 0, water vertices 0", Run("show"));
	}

	[Fact]
	public void WaterRisesAndFallsWithScrollingNoiseEveryFrame () {
		Water water = MenuTerrain().GetComponentInChildren<Water>();
		Vector3[] before = water.GetMesh().vertices;
		Run("wait 0.5");
		Vector3[] after = water.GetMesh().vertices;
		int moved = 0;
		for (int i = 0; i < before.Length; i++) {
			Assert.Equal(before[i].x, after[i].x);
			// Vertices keep their x, and their heights stay within half of waveScale.y on either
			// side of zero.
			Assert.InRange(after[i].y, -water.waveScale.y / 2, water.waveScale.y / 2);
			if (before[i].y != after[i].y)
				moved++;
		}
		// This uses integer division: with 9 vertices, at least 5 must have moved.
		Assert.True(moved > before.Length / 2);
	}

	[Fact]
	public void CloudsAreScatteredAsChildrenWithinTheArea () {
		StartGame();
		CloudScatter clouds = Find<CloudScatter>();
		// numToSpawn is truncated to int before it is compared with the child count.
		Assert.Equal((int)clouds.numToSpawn, clouds.transform.childCount);
		float yaw = clouds.transform.GetChild(0).eulerAngles.y;
		bool yawsDiffer = false;
		for (int i = 0; i < clouds.transform.childCount; i++) {
			Transform cloud = clouds.transform.GetChild(i);
			Assert.InRange(cloud.localPosition.x, -clouds.areaWidth / 2, clouds.areaWidth / 2);
			Assert.InRange(cloud.localPosition.z, -clouds.areaWidth / 2, clouds.areaWidth / 2);
			Assert.InRange(cloud.localPosition.y, clouds.minHeight, clouds.maxHeight);
			Assert.Contains(cloud.name, new[] { "CloudA(Clone)", "CloudB(Clone)" });
			// At least one cloud must face a different yaw from the first, so the rotations are
			// not all equal.
			yawsDiffer |= cloud.eulerAngles.y != yaw;
		}
		Assert.True(yawsDiffer);
	}

	[Fact]
	public void QualityToggleSetsTheLevelAndRegeneratesTheTerrainAtItsDetail () {
		LPPTerrain terrain = MenuTerrain();
		// The default is Good with detail 35. Toggling Fast must set quality level 1 and detail
		// 20, move the shown toggle and shrink the mesh.
		Assert.Contains("toggle Good on", Run("show"));
		Assert.Equal(35, LPPTerrain.detailLevel);
		int before = terrain.GetComponent<MeshFilter>().sharedMesh.vertexCount;
		string shown = Run("toggle Fast", "show");
		Assert.Equal(1, QualitySettings.GetQualityLevel());
		Assert.Equal(20, LPPTerrain.detailLevel);
		Assert.Contains("toggle Fast on", shown);
		Assert.DoesNotContain("toggle Good on", shown);
		Assert.True(terrain.GetComponent<MeshFilter>().sharedMesh.vertexCount < before);

		// A QualityToggle whose levelName is "Ultra" must be gone from its object after 0.1
		// seconds.
		GameObject unknown = new GameObject("Ultra");
		unknown.AddComponent<Toggle>();
		unknown.AddComponent<QualityToggle>().levelName = "Ultra";
		Run("wait 0.1");
		Assert.Null(unknown.GetComponent<QualityToggle>());
	}

	/// <summary>
	/// Changing the second argument from 5 to 6 must change the map, while repeating the same
	/// arguments must reproduce it exactly.
	/// </summary>
	[Fact]
	public void FaultMapFillsTheTextureAndBuildGridMeshIsAFlatOffsetGrid () {
		Texture2D texture = new Texture2D(32, 32);
		HeightMapGenerator.FaultMap(texture, 5, 50, 32, 0.8f, 0.1f, 1, 1);
		float[] first = Alphas(texture);
		Assert.All(first, h => Assert.InRange(h, -0.05f, 0.85f));
		Assert.InRange(Mathf.Max(first) - Mathf.Min(first), 0.7f, 0.9f);
		HeightMapGenerator.FaultMap(texture, 5, 50, 32, 0.8f, 0.1f, 1, 1);
		Assert.Equal(first, Alphas(texture));
		HeightMapGenerator.FaultMap(texture, 6, 50, 32, 0.8f, 0.1f, 1, 1);
		Assert.NotEqual(first, Alphas(texture));
		// Given no texture, it hands back the one it made.
		Assert.Equal(first, Alphas(HeightMapGenerator.FaultMap(null, 5, 50, 32, 0.8f, 0.1f, 1, 1)));

		Mesh grid = LPPTerrainUtilities.BuildGridMesh(100f, 10, 0f, Color.green, Vector3.zero);
		// For the arguments 100 and 10, the expected count is 10 * 63 = 630.
		Assert.Equal(10 * (10 * 6 + 3), grid.vertexCount);
		Assert.All(grid.vertices, p => {
			Assert.Equal(0f, p.y);
			// With a zero offset, x stays within half of the size 100 on either side.
			Assert.InRange(p.x, -50f, 50f);
		});
		Assert.All(grid.colors, c => Assert.Equal(Color.green, c));
		Assert.All(grid.normals, n => Assert.Equal(Vector3.up, n));
		// Raising the third argument to 0.5 must move vertices away from the flat grid.
		Mesh rough = LPPTerrainUtilities.BuildGridMesh(100f, 10, 0.5f, Color.green, Vector3.zero);
		Assert.NotEqual(grid.vertices, rough.vertices);
	}
}
