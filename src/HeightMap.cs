/*
 * Builds a greyscale height texture from seeded random terrain and tells listeners when the
 * texture is replaced. GenerateHeightMap runs DiamondSquareMap, which fills a square float grid
 * through recursive DiamondSquareStep calls. It then smooths and erodes the grid for pass counts
 * taken from the smoothing and erosion fields, normalises it, shapes it with prominence and
 * height, and writes it into a new Texture2D held in heightMap. FaultMap and CircleMap use the
 * same post-processing on different starting shapes. Each generator reseeds UnityEngine.Random
 * from seed first, so the same settings give the same map.
 */
using UnityEngine;

public class HeightMap : MonoBehaviour {
    public delegate void OnHeightMapUpdated();
    /// <summary>
    /// GenerateHeightMap raises this after the new texture is assigned to heightMap, so handlers
    /// can read the field directly.
    /// </summary>
    public event OnHeightMapUpdated HeightMapUpdated;

    /// <summary>
    /// Output texture. Each generator destroys whatever texture is held here, including one set in
    /// the inspector, and assigns a newly built one.
    /// </summary>
    public Texture2D heightMap;
    public bool generateOnAwake;
    public bool randomizeSeedOnAwake;
    /// <summary>
    /// Seed for UnityEngine.Random, read at the start of every generator, so changing it between
    /// calls changes the map.
    /// </summary>
    public int seed;
    /// <summary>
    /// Side length of the square grid in cells. DiamondSquareMap overwrites this field with a power
    /// of two plus one, so 256 becomes 257, and the new value persists.
    /// </summary>
    public int mapWidth = 256;
    /// <summary>
    /// Number of random faults or circles placed by FaultMap and CircleMap; DiamondSquareMap does
    /// not read it.
    /// </summary>
    public int iterations;
    /// <summary>
    /// Final multiplier on the normalised heights, so texture values lie between 0 and height.
    /// </summary>
    public float height = 0.7f;
    /// <summary>
    /// Used in the exponent 1 + prominence / h applied to each normalised height; a value of 0
    /// leaves heights unchanged.
    /// </summary>
    public float prominence;
    /// <summary>
    /// Erosion passes run while the pass index is below erosion * 5, so 1 gives five passes and 0
    /// disables erosion.
    /// </summary>
    public float erosion;
    /// <summary>
    /// Smoothing rounds run while the index is below smoothing * 20. The comparison is in floats,
    /// so 0.26 (5.2) gives six rounds.
    /// </summary>
    public float smoothing;

    void Awake() {
        if (randomizeSeedOnAwake)
            seed = (int)System.DateTime.Now.Ticks;

        if (generateOnAwake)
            GenerateHeightMap();
    }
    public void GenerateHeightMap() {
        DiamondSquareMap();
        // The null check skips raising the event when nothing has subscribed.
        if (HeightMapUpdated != null)
            HeightMapUpdated.Invoke();
    }

    void OnApplicationQuit() {
        Resources.UnloadUnusedAssets();
    }
    /// <summary>
    /// Starts from a flat grid at height 10 and repeatedly splits it along random lines, raising
    /// one side and lowering the other.
    /// </summary>
    void FaultMap() {
        float startTime = Time.realtimeSinceStartup;
        Random.seed = seed;
        float[,] terrain = new float[mapWidth, mapWidth];

        float delta = 1.25f;
        for (int i = 0; i < mapWidth; i++) {
            for (int j = 0; j < mapWidth; j++) {
                terrain[i, j] = 10;
            }
        }
        for (int i = 0; i < iterations; i++) {
            // Integer Random.Range excludes its upper bound, so endpoints fall in 0..mapWidth.
            // They are only used in the side test, never as array indices.
            int x1 = Random.Range(0, mapWidth + 1);
            int z1 = Random.Range(0, mapWidth + 1);
            int x2 = Random.Range(0, mapWidth + 1);
            int z2 = Random.Range(0, mapWidth + 1);
            for (int j = 0; j < mapWidth; j++) {
                for (int k = 0; k < mapWidth; k++) {
                    // The sign of the 2D cross product of the line direction and the vector from
                    // (x1, z1) to the cell picks the cell's side. If both endpoints coincide, the
                    // product is 0 everywhere and the whole grid drops by delta, a uniform shift
                    // that normalisation removes.
                    if ((x2 - x1) * (k - z1) - (z2 - z1) * (j - x1) > 0) {
                        terrain[j, k] += delta;
                    } else {
                        terrain[j, k] -= delta;
                    }
                }
            }
            // The step shrinks linearly from 1.25 towards 0.25. With 100 iterations it is 0.75
            // after iteration 50, so later faults move heights less.
            delta = Mathf.Lerp(1.25f, 0.25f, (float)i / iterations);
        }
        float weight = 0.75f;
        // Each round makes four in-place sweeps (+x, -x, +z, -z). Each cell becomes 0.25 of its
        // already-updated predecessor plus 0.75 of itself, so values bleed along the sweep.
        // Sweeping both ways on each axis balances that drift.
        for (int j = 0; j < smoothing * 20; j++) {
            for (int k = 1; k < mapWidth; k++) {
                for (int l = 0; l < mapWidth; l++) {
                    terrain[k, l] = terrain[k - 1, l] * (1 - weight) + terrain[k, l] * weight;
                }
            }
            for (int k = mapWidth - 2; k > -1; k--) {
                for (int l = 0; l < mapWidth; l++) {
                    terrain[k, l] = terrain[k + 1, l] * (1 - weight) + terrain[k, l] * weight;
                }
            }
            for (int k = 0; k < mapWidth; k++) {
                for (int l = 1; l < mapWidth; l++) {
                    terrain[k, l] = terrain[k, l - 1] * (1 - weight) + terrain[k, l] * weight;
                }
            }
            for (int k = 0; k < mapWidth; k++) {
                for (int l = mapWidth - 2; l > -1; l--) {
                    terrain[k, l] = terrain[k, l + 1] * (1 - weight) + terrain[k, l] * weight;
                }
            }
        }
        // The talus threshold falls as resolution rises, e.g. 16 / 256 = 0.0625. It is compared
        // against raw heights that are not yet normalised.
        float talus = 16f / mapWidth;
        for (int j = 0; j < erosion * 5; j++) {
            for (int k = 0; k < mapWidth; k++) {
                for (int l = 0; l < mapWidth; l++) {
                    float d = 0;
                    float tempD;
                    int n1 = 0, n2 = 0;
                    // Scans the 3x3 block around the cell, clamped to the grid: a start index of
                    // -1 is moved to 0, and the bound stops at mapWidth - 1. The cell itself gives
                    // a difference of 0 and is never chosen.
                    for (int x = k - 1; x < k + 2 && x < mapWidth; x++) {
                        if (x < 0)
                            x = 0;
                        for (int z = l - 1; z < l + 2 && z < mapWidth; z++) {
                            if (z < 0)
                                z = 0;
                            tempD = terrain[x, z] - terrain[k, l];
                            // Keeps the neighbour with the largest absolute difference, whether
                            // higher or lower; on a tie the first one found stays.
                            if (Mathf.Abs(tempD) > Mathf.Abs(d)) {
                                d = tempD;
                                n1 = x;
                                n2 = z;
                            }
                        }
                    }
                    // Half of the excess over talus moves between the two cells. Example: d = 1.0
                    // and talus 0.0625 give d = 0.46875, so the cell rises and the higher
                    // neighbour drops by that much, leaving a gap of exactly 0.0625. Updates are
                    // in place, so later cells in the pass see them.
                    if (Mathf.Abs(d) > talus) {
                        d = (d - talus * Mathf.Sign(d)) * 0.5f;
                        terrain[k, l] += d;
                        terrain[n1, n2] -= d;
                    }
                }
            }
        }
        float minHeight = float.MaxValue;
        float maxHeight = float.MinValue;
        for (int k = 0; k < mapWidth; k++) {
            for (int l = 0; l < mapWidth; l++) {
                if (terrain[k, l] > maxHeight)
                    maxHeight = terrain[k, l];
                if (terrain[k, l] < minHeight)
                    minHeight = terrain[k, l];
            }

        }

        // The old texture is destroyed before the new one is assigned, so each call leaves one
        // generated texture.
        if (heightMap != null)
            Destroy(heightMap);
        heightMap = new Texture2D(mapWidth, mapWidth);

        float heightRange = maxHeight - minHeight;
        for (int k = 0; k < mapWidth; k++) {
            for (int l = 0; l < mapWidth; l++) {
                // Maps heights to 0..1: the minimum becomes 0 and the maximum becomes 1.
                terrain[k, l] = (terrain[k, l] - minHeight) / heightRange;
                // Zero is skipped because prominence / 0 would divide by zero, so it stays 0. For
                // h in (0,1] the exponent grows as h falls: with prominence 0.1, 0.5 becomes
                // 0.5^1.2 ≈ 0.435 while 1 stays 1, so low ground is pressed down more than peaks.
                if (terrain[k, l] > 0)
                    terrain[k, l] = Mathf.Pow(terrain[k, l], 1 + prominence / terrain[k, l]);
                terrain[k, l] *= height;
                // The height goes into all four channels, so any channel can be sampled. The pixel
                // x is the first grid index and y is the second.
                heightMap.SetPixel(k, l, new Color(terrain[k, l], terrain[k, l], terrain[k, l], terrain[k, l]));
            }
        }
        heightMap.wrapMode = TextureWrapMode.Clamp;
        // Apply uploads the SetPixel changes to the GPU; without it the texture would not show
        // them.
        heightMap.Apply();
        Debug.Log("Height map generation took " + (Time.realtimeSinceStartup - startTime) + "seconds");
    }
    /// <summary>
    /// Sums random cosine-shaped bumps on a zero grid, then smooths, erodes and normalises like
    /// FaultMap.
    /// </summary>
    void CircleMap() {
        float startTime = Time.realtimeSinceStartup;
        Random.seed = seed;
        float[,] terrain = new float[mapWidth, mapWidth];

        // The scan extends circleSize cells each way from the centre; integer division makes this
        // 25 for mapWidth 256.
        int circleSize = mapWidth / 10;
        for (int k = 0; k < iterations; k++) {
                float d;
                float startingHeight = 10;
                int randomX = Random.Range(0, mapWidth);
                int randomY = Random.Range(0, mapWidth);
                Vector2 randPoint = Vector2.zero;
                randPoint.x = randomX;
                randPoint.y = randomY;

                for (int i = randomX - circleSize; i < randomX + circleSize; i++) {
                    // Cells outside the grid are skipped, so bumps near an edge are cut off rather
                    // than wrapped.
                    if (i >= 0 && i < mapWidth) {
                        for (int j = randomY - circleSize; j < randomY + circleSize; j++) {
                            if (j >= 0 && j < mapWidth) {
                                d = Vector2.Distance(randPoint, new Vector2(i, j));
                                // fr measures distance against circleSize / 2, so only cells
                                // within half of circleSize of the centre are raised.
                                float fr = d * 2 / circleSize;
                                if (fr <= 1.0f) {
                                    // A raised-cosine profile: fr 0 adds 10, fr 0.5 adds 5 +
                                    // 5·cos(π/2) = 5, and fr 1 adds 0. Each bump meets the ground
                                    // around it smoothly, and overlapping bumps add up.
                                    terrain[i, j] += startingHeight / 2 + Mathf.Cos(fr * Mathf.PI) * startingHeight / 2;
                                }
                            }
                        }
                    }
                }
            }

        float weight = 0.75f;
        for (int j = 0; j < smoothing * 20; j++) {
            for (int k = 1; k < mapWidth; k++) {
                for (int l = 0; l < mapWidth; l++) {
                    terrain[k, l] = terrain[k - 1, l] * (1 - weight) + terrain[k, l] * weight;
                }
            }
            for (int k = mapWidth - 2; k > -1; k--) {
                for (int l = 0; l < mapWidth; l++) {
                    terrain[k, l] = terrain[k + 1, l] * (1 - weight) + terrain[k, l] * weight;
                }
            }
            for (int k = 0; k < mapWidth; k++) {
                for (int l = 1; l < mapWidth; l++) {
                    terrain[k, l] = terrain[k, l - 1] * (1 - weight) + terrain[k, l] * weight;
                }
            }
            for (int k = 0; k < mapWidth; k++) {
                for (int l = mapWidth - 2; l > -1; l--) {
                    terrain[k, l] = terrain[k, l + 1] * (1 - weight) + terrain[k, l] * weight;
                }
            }
        }
        float talus = 16f / mapWidth;
        for (int j = 0; j < erosion * 5; j++) {
            for (int k = 0; k < mapWidth; k++) {
                for (int l = 0; l < mapWidth; l++) {
                    float d = 0;
                    float tempD;
                    int n1 = 0, n2 = 0;
                    for (int x = k - 1; x < k + 2 && x < mapWidth; x++) {
                        if (x < 0)
                            x = 0;
                        for (int z = l - 1; z < l + 2 && z < mapWidth; z++) {
                            if (z < 0)
                                z = 0;
                            tempD = terrain[x, z] - terrain[k, l];
                            if (Mathf.Abs(tempD) > Mathf.Abs(d)) {
                                d = tempD;
                                n1 = x;
                                n2 = z;
                            }
                        }
                    }
                    if (Mathf.Abs(d) > talus) {
                        d = (d - talus * Mathf.Sign(d)) * 0.5f;
                        terrain[k, l] += d;
                        terrain[n1, n2] -= d;
                    }
                }
            }
        }
        float minHeight = float.MaxValue;
        float maxHeight = float.MinValue;
        for (int k = 0; k < mapWidth; k++) {
            for (int l = 0; l < mapWidth; l++) {
                if (terrain[k, l] > maxHeight)
                    maxHeight = terrain[k, l];
                if (terrain[k, l] < minHeight)
                    minHeight = terrain[k, l];
            }

        }

        if (heightMap != null)
            Destroy(heightMap);
        heightMap = new Texture2D(mapWidth, mapWidth);

        float heightRange = maxHeight - minHeight;
        for (int k = 0; k < mapWidth; k++) {
            for (int l = 0; l < mapWidth; l++) {
                terrain[k, l] = (terrain[k, l] - minHeight) / heightRange;
                if (terrain[k, l] > 0)
                    terrain[k, l] = Mathf.Pow(terrain[k, l], 1 + prominence / terrain[k, l]);
                terrain[k, l] *= height;
                heightMap.SetPixel(k, l, new Color(terrain[k, l], terrain[k, l], terrain[k, l], terrain[k, l]));
            }
        }
        heightMap.wrapMode = TextureWrapMode.Clamp;
        heightMap.Apply();
        Debug.Log("Height map generation took " + (Time.realtimeSinceStartup - startTime) + "seconds");
    }

    /// <summary>
    /// Seeds the two rows at the z edges, then fills the grid by recursive midpoint displacement in
    /// four quadrants before the shared smoothing, erosion and normalisation.
    /// </summary>
    void DiamondSquareMap() {
        float startTime = Time.realtimeSinceStartup;
		Random.seed = seed;
		// The grid must be 2^n + 1 cells wide so that quarter and half widths stay integers
		// through the recursion. For 256, NextPowerOfTwo(254) is 256, giving 257.
		mapWidth = Mathf.NextPowerOfTwo (mapWidth - 2) + 1;
        int x, z;
        float[,] terrain = new float[mapWidth, mapWidth];
        // Zero marks a cell that DiamondSquareStep has not filled yet, so every cell starts at 0.
        for (x = 0; x < mapWidth; x++) {
            for (z = 0; z < mapWidth; z++) {
                terrain[x, z] = 0;
            }
        }

        // With mapWidth 257 the step is 64. This seeds columns 0, 64, 128, 192 and 256 on rows 0
        // and 256 with heights from 100 to 200.
        for (x = 0; x < mapWidth; x += mapWidth / 4) {
            terrain[x, 0] = Random.Range(100f, 200f);
            terrain[x, mapWidth - 1] = Random.Range(100f, 200f);
        }

    	// Each quadrant is 128 cells across, with its centre 64 cells from its corners, e.g.
    	// centres (64, 64) and (192, 192).
    	int halfSquareWidth = mapWidth / 4;
        // The random offset range at the top level; DiamondSquareStep scales it by 0.9 at each
        // level down.
        float roughness = 10000;

        // The quadrants share edges. A cell is filled only while it is 0, so the call order
        // decides which call computes a shared edge, and changing the order changes the map for a
        // given seed.
        DiamondSquareStep(terrain, halfSquareWidth * 3, halfSquareWidth, halfSquareWidth, roughness);
        DiamondSquareStep(terrain, halfSquareWidth, halfSquareWidth, halfSquareWidth, roughness);
        DiamondSquareStep(terrain, halfSquareWidth, halfSquareWidth * 3, halfSquareWidth, roughness);
        DiamondSquareStep(terrain, halfSquareWidth * 3, halfSquareWidth * 3, halfSquareWidth, roughness);

        float weight = 0.75f;
		for (int i = 0; i < smoothing * 20; i++) {
			for (x = 1; x < mapWidth; x++) {
				for (z = 0; z < mapWidth; z++) {
					terrain [x, z] = terrain [x - 1, z] * (1 - weight) + terrain [x, z] * weight;
				}
			}
			for (x = mapWidth - 2; x > -1; x--) {
				for (z = 0; z < mapWidth; z++) {
					terrain [x, z] = terrain [x + 1, z] * (1 - weight) + terrain [x, z] * weight;
				}
			}
			for (x = 0; x < mapWidth; x++) {
				for (z = 1; z < mapWidth; z++) {
					terrain [x, z] = terrain [x, z - 1] * (1 - weight) + terrain [x, z] * weight;
				}
			}
			for (x = 0; x < mapWidth; x++) {
				for (z = mapWidth - 2; z > -1; z--) {
					terrain [x, z] = terrain [x, z + 1] * (1 - weight) + terrain [x, z] * weight;
				}
			}
		}
        // Talus uses the adjusted width, e.g. 16 / 257 ≈ 0.0623.
        float talus = 16f / mapWidth;
        for (int j = 0; j < erosion * 5; j++) {
            for (x = 0; x < mapWidth; x++) {
                for (z = 0; z < mapWidth; z++) {
                    float d = 0;
                    float tempD;
                    int n1 = 0, n2 = 0;
                    for (int curX = x - 1; curX < x + 2 && curX < mapWidth; curX++) {
                        if (curX < 0)
                            curX = 0;
                        for (int curZ = z - 1; curZ < z + 2 && curZ < mapWidth; curZ++) {
                            if (curZ < 0)
                                curZ = 0;
                            tempD = terrain[curX, curZ] - terrain[x, z];
                            if (Mathf.Abs(tempD) > Mathf.Abs(d)) {
                                d = tempD;
                                n1 = curX;
                                n2 = curZ;
                            }
                        }
                    }
                    if (Mathf.Abs(d) > talus) {
                        d = (d - talus * Mathf.Sign(d)) * 0.5f;
                        terrain[x, z] += d;
                        terrain[n1, n2] -= d;
                    }
                }
            }
        }

		float minHeight = float.MaxValue;
		float maxHeight = float.MinValue;
		for (x = 0; x < mapWidth; x++) {
			for (z = 0; z < mapWidth; z++) {
				if (terrain[x, z] > maxHeight)
					maxHeight = terrain[x, z];
				if (terrain[x, z] < minHeight)
					minHeight = terrain[x, z];
			}

		}

		if (heightMap != null)
			Destroy(heightMap);
		heightMap = new Texture2D(mapWidth, mapWidth);

		float heightRange = maxHeight - minHeight;
		for (x = 0; x < mapWidth; x++) {
			for (z = 0; z < mapWidth; z++) {
				terrain[x, z] = (terrain[x, z] - minHeight) / heightRange;
                if (terrain[x, z] > 0)
                    terrain[x, z] = Mathf.Pow(terrain[x, z], 1 + prominence / terrain[x, z]);
                terrain[x, z] *= height;
				heightMap.SetPixel(x, z, new Color(terrain[x, z], terrain[x, z], terrain[x, z], terrain[x, z]));
			}
		}
		heightMap.wrapMode = TextureWrapMode.Clamp;
		heightMap.Apply ();
        Debug.Log("Diamond square terrain generation took " + (Time.realtimeSinceStartup - startTime).ToString() + " seconds.");
    }

    /// <summary>
    /// Fills the centre and four edge midpoints of the square with corners (centerX ± halfWidth,
    /// centerY ± halfWidth), then recurses into its four sub-squares. The corners must lie inside
    /// map.
    /// </summary>
    void DiamondSquareStep(float[,] map, int centerX, int centerY, int halfWidth, float roughness) {
        int left = centerX - halfWidth;
        int right = centerX + halfWidth;
        int down = centerY - halfWidth;
        int up = centerY + halfWidth;

        // A cell is written only while still 0, so a point on an edge shared with an earlier
        // square keeps its first value. The centre gets the average of the four corners plus a
        // random offset in [-roughness, roughness].
        if (map[centerX, centerY] == 0)
            map[centerX, centerY] = ((map[left, down] + map[left, up] + map[right, down] + map[right, up]) / 4) + Random.Range(-roughness, roughness);
        if (map[left, centerY] == 0)
            map[left, centerY] = (map[left, up] + map[left, down]) / 2 + Random.Range(-roughness, roughness);
        if (map[right, centerY] == 0)
            map[right, centerY] = (map[right, up] + map[right, down]) / 2 + Random.Range(-roughness, roughness);
        if (map[centerX, up] == 0)
            map[centerX, up] = (map[left, up] + map[right, up]) / 2 + Random.Range(-roughness, roughness);
        if (map[centerX, down] == 0)
            map[centerX, down] = (map[left, down] + map[right, down]) / 2 + Random.Range(-roughness, roughness);

        // Integer halving runs 64, 32, 16, 8, 4, 2, 1, and then 0 ends the recursion, so the last
        // level fills the 3x3 block around each centre. Roughness goes 10000, 9000, 8100 and so
        // on.
        halfWidth /= 2;
        roughness *= 0.9f;

        if (halfWidth >= 1) {
            // Each child draws from Random in turn, so this call order fixes the output for a
            // given seed.
            DiamondSquareStep(map, centerX - halfWidth, centerY - halfWidth, halfWidth, roughness);
            DiamondSquareStep(map, centerX + halfWidth, centerY + halfWidth, halfWidth, roughness);
            DiamondSquareStep(map, centerX - halfWidth, centerY + halfWidth, halfWidth, roughness);
            DiamondSquareStep(map, centerX + halfWidth, centerY - halfWidth, halfWidth, roughness);
        }
    }
}
