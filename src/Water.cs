/*
 * Animates a mesh's vertex heights with scrolling Perlin noise to make waves. The vertices are
 * cached from the shared mesh at Start or when UpdateMesh swaps in a new one. Each frame the noise
 * sample offset advances by scrollVector. The heights are recomputed only when the water is
 * visible, scrolling, and the frame is short.
 */
using UnityEngine;
using UnityEngine.Events;

[RequireComponent(typeof(MeshFilter))]
public class Water : MonoBehaviour {
    float size = 10f;
    int detail = 10;
    float irregularity;
    /// <summary>
    /// Size is kept non-negative, Detail within 4 to 100, and Irregularity within 0 to 1.
    /// </summary>
    public float Size { get { return size; } set { size = Mathf.Abs(value); } }
    public int Detail { get { return detail; } set { detail = Mathf.Clamp(value, 4, 100); } }
    public float Irregularity { get { return irregularity; } set { irregularity = Mathf.Clamp(value, 0f, 1f); } }

    public Color waterColor = new Color(0f, 0f, 0.5f, 0.8f);

    public Vector2 scrollVector = new Vector2(0.25f, 0.25f);
    public Vector3 waveScale = new Vector3(1f, 0.5f, 1f);

    MeshFilter meshFilter;
    Mesh mesh;
    Vector2 sampleVector;
    Vector3[] verts;
    float perlin;
    Vector3 positionOffset;
    bool isVisible;
    
    // Use this for initialization
    void Start () {
        meshFilter = GetComponent<MeshFilter>();
        mesh = meshFilter.sharedMesh;
        verts = mesh.vertices;
        sampleVector = Vector2.zero;
        // The start position is added to vertex x and z, so the noise is sampled in world-space
        // terms.
        positionOffset = transform.position;
    }

	// Update is called once per frame
	void Update () {
        // The offset keeps advancing even when the waves are not recomputed, so they jump ahead
        // when updates resume.
        sampleVector += scrollVector * Time.deltaTime;
        // Frames of 0.02 s or longer, about 50 fps or below, skip the wave update.
        if (isVisible && scrollVector != Vector2.zero && Time.deltaTime < 0.02f) {
            IterateWaves();
        }
	}

    void OnBecameVisible() {
        isVisible = true;
    }

    void OnBecameInvisible() {
        isVisible = false;
    }

    public void UpdateMesh(Mesh newMesh) {
        // The mesh is marked dynamic because its vertices are rewritten often.
        newMesh.MarkDynamic();
        // The filter is fetched here because this can be called before Start.
        if(meshFilter == null) {
            meshFilter = GetComponent<MeshFilter>();
        }
        meshFilter.sharedMesh = newMesh;
        mesh = newMesh;
        verts = mesh.vertices;
        IterateWaves();
    }

    void IterateWaves() {
        int vertCount = verts.Length;
        for (int i = 0; i < vertCount; i++) {
            perlin = Mathf.PerlinNoise((verts[i].x + positionOffset.x) / waveScale.x + sampleVector.x, (verts[i].z + positionOffset.z) / waveScale.z + sampleVector.y);
            // Perlin output is roughly 0 to 1, so heights centre on zero; with waveScale.y 0.5
            // they span about -0.25 to 0.25.
            verts[i].y = (perlin - 0.5f) * waveScale.y ;
        }
        mesh.vertices = verts;
        // Normals are recalculated so lighting follows the new heights.
        mesh.RecalculateNormals();
    }

    public Mesh GetMesh() {
        if(meshFilter == null) {
            meshFilter = GetComponent<MeshFilter>();
        }
        return meshFilter.sharedMesh;
    }
}
