using UnityEngine;

/// <summary>
/// Object which stores metadata for a specific object to be scattered in a terrain.
/// </summary>
[System.Serializable]
public class ScatterObject {
    /// <summary>
    /// The prefab to be instantiated.
    /// </summary>
    public Transform scatterObjectPrefab;
    /// <summary>
    /// How steep a specific land vertex should be before not instantiating a prefab on it.
    /// </summary>
    [Range(0.0f, 1.0f)] public float angleCutoff;
    /// <summary>
    /// Density of the object: how many objects should be instantiated.
    /// </summary>
    [Range(0.0f, 1.0f)] public float density;
    /// <summary>
    /// The minimum allowed altitude for a prefab to be instantiated.
    /// </summary>
    [Range(0.0f, 1.0f)] public float minAltitudeCutoff;
    /// <summary>
    /// The maximum allowed altitude for a prefab to be instantiated.
    /// </summary>
    [Range(0.0f, 1.0f)] public float maxAltitudeCutoff;
    /// <summary>
    /// The minmum  scale offset to use when instantiating an object.
    /// </summary>
    public Vector3 minScale;
    /// <summary>
    /// The maximum scale offset to use when instantiating an object.
    /// </summary>
    public Vector3 maxScale;
    /// <summary>
    /// Whether to scale the x and z directions with the same value.
    /// </summary>
    public bool scaleUniformlyXZ;
    /// <summary>
    /// Whether to scale the y direction with the same value as x and z.
    /// </summary>
    public bool scaleUniformlyY;
    /// <summary>
    /// Whether to randomly rotate objects in their local y-direction.
    /// </summary>
    public bool randomYRotation;
    /// <summary>
    /// Whether to randomly rotate objects in their local x- and z-directions.
    /// </summary>
    public bool randomXZRotation;
    /// <summary>
    /// Whether to show this object in the scatter list in the inspector or not.
    /// </summary>
    public bool drawInInspector;
}
