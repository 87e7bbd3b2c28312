/*
 * Builds or refreshes a greyscale height texture with the fault-line method in a single static
 * call. FaultMap reseeds UnityEngine.Random, shifts a flat grid along random lines and smooths it.
 * It then normalises and shapes the heights, erodes them, and writes the result into the texture
 * it was given. A new texture is made when none is given or the given one's width differs. All
 * settings arrive as arguments, so nothing is kept between calls.
 */
using UnityEngine;

public static class HeightMapGenerator {
    /// <summary>
    /// erosion and smoothing are integer pass counts used as given, so 3 means three rounds.
    /// </summary>
    public static Texture2D FaultMap(Texture2D heightMap, int seed, int iterations, int mapWidth, float height, float prominence, int erosion, int smoothing) {
        float startTime = Time.realtimeSinceStartup;
        // Setting the global seed makes the sequence of Random calls, and so the map, repeat for
        // the same arguments.
        Random.seed = seed;
        float[,] terrain = new float[mapWidth, mapWidth];

        float delta = 1.25f;
        for (int i = 0; i < mapWidth; i++) {
            for (int j = 0; j < mapWidth; j++) {
                terrain[i, j] = 10;
            }
        }
        for (int i = 0; i < iterations; i++) {
            int x1 = Random.Range(0, mapWidth + 1);
            int z1 = Random.Range(0, mapWidth + 1);
            int x2 = Random.Range(0, mapWidth + 1);
            int z2 = Random.Range(0, mapWidth + 1);
            for (int j = 0; j < mapWidth; j++) {
                for (int k = 0; k < mapWidth; k++) {
                    if ((x2 - x1) * (k - z1) - (z2 - z1) * (j - x1) > 0) {
                        terrain[j, k] += delta;
                    }
                    else {
                        terrain[j, k] -= delta;
                    }
                }
            }
            delta = Mathf.Lerp(1.25f, 0.25f, (float)i / iterations);
        }
        float weight = 0.75f;
        for (int j = 0; j < smoothing; j++) {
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
        // Normalisation happens before erosion here, so erosion works on heights already in the
        // 0..height range.
        float heightRange = maxHeight - minHeight;
        for (int k = 0; k < mapWidth; k++) {
            for (int l = 0; l < mapWidth; l++) {
                terrain[k, l] = (terrain[k, l] - minHeight) / heightRange;
                if (terrain[k, l] > 0)
                    terrain[k, l] = Mathf.Pow(terrain[k, l], 1 + prominence / terrain[k, l]);
                terrain[k, l] *= height;
            }
        }
        // The threshold 12 / mapWidth, e.g. 12 / 256 ≈ 0.047, is compared against those scaled
        // heights.
        float talus = 12f / mapWidth;
        for (int j = 0; j < erosion; j++) {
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
        // The passed texture is reused when its width matches mapWidth. Otherwise a new one is
        // made, and the old one is neither destroyed nor changed.
        if (heightMap == null || heightMap.width != mapWidth) {
            heightMap = new Texture2D(mapWidth, mapWidth);
        }

        for (int k = 0; k < mapWidth; k++) {
            for (int l = 0; l < mapWidth; l++) {
                heightMap.SetPixel(k, l, new Color(terrain[k, l], terrain[k, l], terrain[k, l], terrain[k, l]));
            }
        }
        heightMap.wrapMode = TextureWrapMode.Clamp;
        heightMap.Apply();
        Debug.Log("Height map generation took " + (Time.realtimeSinceStartup - startTime) + "seconds");
        // Callers need the return value, because it can be a different object from the heightMap
        // argument.
        return heightMap;
    }
}
