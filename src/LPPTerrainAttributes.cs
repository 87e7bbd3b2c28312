using UnityEngine;

/// <summary>
/// Additional terrain attributes useful for Land PCG.
/// </summary>
[System.Serializable]
public class LPPTerrainAttributes {
    /// <summary>
    /// Amount of detail to generate in the terrain at the cost of performance.
    /// </summary>
    [Range(10, 100)] public int detail = 50;
    /// <summary>
    /// How bumpy the terrain should be. Lower values result in smoother terrains, while higher values result in bumpier terrains.
    /// </summary>
    [Range(0.0f, 1.0f)] public float irregularity;
    /// <summary>
    /// Amplitude of the terrain.
    /// </summary>
    public float amplitude = 3;
    /// <summary>
    /// Whether the terrain should be plateau-like or interdigetated.
    /// </summary>
    public bool stratification;
    /// <summary>
    /// How many layers the generated terrain should have.
    /// </summary>
    public int layers = 10;
    /// <summary>
    /// How rough the transition between each layer should be.
    /// Lower values result in smoother transitions, while higher values result in more sudden transitions.
    /// </summary>
    [Range(0.0f, 1.0f)] public float layerRoughness;
    /// <summary>
    /// Color gradient which specifies the base color of the terrain. Keys going right represent high altitude while keys going left represent low altitudes.
    /// </summary>
    public Gradient colorGradient;
    /// <summary>
    /// Amount of color variation within a gradient. Higher values produce more varied color.
    /// </summary>
    [Range(0.0f, 1.0f)] public float randomColorOffset = 0.01f;
    /// <summary>
    /// Color of cliffs or steep parts of the terrain.
    /// </summary>
    public Color cliffColor;
    /// <summary>
    /// Angle in which an area must have for it to be considered a cliff. Lower values allow for more steeper terrains, while higher values will produce cliffs only in really steep areas.
    /// </summary>
    [Range(0.0f, 1.0f)] public float cliffAngleCutoff;
    /// <summary>
    /// Sea level altitude of the terrain. Lower values encourage land, while higher values encourage sea.
    /// </summary>
    [Range(0.0f, 1.0f)] public float seaLevel = 0.1f;
    /// <summary>
    /// Prefab used to instantiate the generated water. Leave as null for no water to be generated.
    /// </summary>
    public Transform waterPrefab;
    /// <summary>
    /// Whether to generate a water mesh on game start.
    /// </summary>
    public bool generateWater;
    /// <summary>
    /// Color of the water generated.
    /// </summary>
    public Color waterColor;
    /// <summary>
    /// Whether land below the seaLevel altitude should be cut off.
    /// </summary>
    public bool seaFloorCutOut;
}
