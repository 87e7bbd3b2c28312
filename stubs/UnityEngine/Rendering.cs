// Part of a plain stand-in for the Unity engine (not Unity's code): meshes, textures and gradients
// that keep their data and compute with it; nothing is drawn.
using System;
using System.Collections.Generic;

namespace UnityEngine {
    /// <summary>
    /// Mesh arrays are copied on every get and set, and the mesh recomputes normals and bounds from
    /// its triangles on request; textures keep a flat color array read through the wrap mode, and
    /// gradients blend between their nearest keys.
    /// </summary>
    public struct Bounds {
        public Vector3 center, size;
        public Bounds(Vector3 center, Vector3 size) { this.center = center; this.size = size; }
    }

    public struct CombineInstance {
        public Mesh mesh;
        public Matrix4x4 transform;
    }

    public class Mesh : Object {
        Vector3[] verts = new Vector3[0], norms = new Vector3[0];
        Vector2[] uvs = new Vector2[0];
        Color[] cols = new Color[0];
        int[] tris = new int[0];

        static T[] Copy<T>(T[] a) => a == null ? new T[0] : (T[])a.Clone();

        public Vector3[] vertices { get { return Copy(verts); } set { verts = Copy(value); } }
        /// <summary>
        /// Any array length is kept for normals, UVs and colors here; Unity logs an error and
        /// ignores an array whose size differs from the vertex count.
        /// </summary>
        public Vector3[] normals { get { return Copy(norms); } set { norms = Copy(value); } }
        public Vector2[] uv { get { return Copy(uvs); } set { uvs = Copy(value); } }
        public Color[] colors { get { return Copy(cols); } set { cols = Copy(value); } }
        /// <summary>
        /// Indices are not checked against the vertex count here, so an out-of-range index only
        /// fails later, in RecalculateNormals; Unity rejects such triangles when they are set.
        /// </summary>
        public int[] triangles { get { return Copy(tris); } set { tris = Copy(value); } }
        public int vertexCount => verts.Length;
        public Bounds bounds { get; set; }

        public void Clear() {
            verts = new Vector3[0]; norms = new Vector3[0]; uvs = new Vector2[0]; cols = new Color[0]; tris = new int[0];
            bounds = new Bounds();
        }

        // A hint for the GPU upload; there is no GPU here, so the mesh stays as it is.
        public void MarkDynamic() { }

        // Per-vertex normal: the area-weighted face normals of the triangles using that vertex, normalized.
        public void RecalculateNormals() {
            var n = new Vector3[verts.Length];
            for (int i = 0; i + 2 < tris.Length; i += 3) {
                int a = tris[i], b = tris[i + 1], c = tris[i + 2];
                Vector3 f = Vector3.Cross(verts[b] - verts[a], verts[c] - verts[a]);
                n[a] += f; n[b] += f; n[c] += f;
            }
            for (int i = 0; i < n.Length; i++) n[i] = n[i].normalized;
            norms = n;
        }

        public void RecalculateBounds() {
            if (verts.Length == 0) { bounds = new Bounds(); return; }
            Vector3 min = verts[0], max = verts[0];
            foreach (Vector3 v in verts) {
                min = new Vector3(Math.Min(min.x, v.x), Math.Min(min.y, v.y), Math.Min(min.z, v.z));
                max = new Vector3(Math.Max(max.x, v.x), Math.Max(max.y, v.y), Math.Max(max.z, v.z));
            }
            bounds = new Bounds((min + max) * 0.5f, max - min);
        }

        // All instances become one mesh (a single sub-mesh); attributes a source lacks are filled with defaults.
        public void CombineMeshes(CombineInstance[] combine, bool mergeSubMeshes, bool useMatrices) {
            var v = new List<Vector3>(); var n = new List<Vector3>(); var u = new List<Vector2>();
            var c = new List<Color>(); var t = new List<int>();
            bool hasN = false, hasU = false, hasC = false;
            foreach (CombineInstance ci in combine) {
                Mesh m = ci.mesh;
                if (m == null) continue;
                Matrix4x4 mat = useMatrices ? ci.transform : Matrix4x4.identity;
                int start = v.Count, count = m.verts.Length;
                foreach (Vector3 p in m.verts) v.Add(mat.MultiplyPoint3x4(p));
                if (m.norms.Length == count) { hasN |= count > 0; foreach (Vector3 d in m.norms) n.Add(mat.MultiplyVector(d).normalized); }
                else for (int i = 0; i < count; i++) n.Add(Vector3.zero);
                if (m.uvs.Length == count) { hasU |= count > 0; u.AddRange(m.uvs); }
                else for (int i = 0; i < count; i++) u.Add(Vector2.zero);
                if (m.cols.Length == count) { hasC |= count > 0; c.AddRange(m.cols); }
                else for (int i = 0; i < count; i++) c.Add(Color.white);
                foreach (int i in m.tris) t.Add(start + i);
            }
            verts = v.ToArray(); tris = t.ToArray();
            norms = hasN ? n.ToArray() : new Vector3[0];
            uvs = hasU ? u.ToArray() : new Vector2[0];
            cols = hasC ? c.ToArray() : new Color[0];
            RecalculateBounds();
        }
    }

    public enum TextureWrapMode { Repeat, Clamp }

    public class Texture2D : Object {
        readonly Color[] pixels;
        public int width { get; private set; }
        public int height { get; private set; }
        public TextureWrapMode wrapMode { get; set; }

        public Texture2D(int width, int height) {
            this.width = width; this.height = height;
            pixels = new Color[width * height];
        }

        public void SetPixel(int x, int y, Color color) {
            if (x >= 0 && y >= 0 && x < width && y < height) pixels[y * width + x] = color;
        }

        public Color GetPixel(int x, int y) {
            if (pixels.Length == 0) return Color.clear;
            return pixels[Fit(y, height) * width + Fit(x, width)];
        }

        int Fit(int i, int size) {
            if (wrapMode == TextureWrapMode.Clamp) return i < 0 ? 0 : i >= size ? size - 1 : i;
            return (i % size + size) % size;
        }

        // Uploads the pixels to the GPU in Unity; here GetPixel already reads what SetPixel wrote.
        public void Apply() { }
    }

    public struct GradientColorKey {
        public Color color;
        public float time;
        public GradientColorKey(Color color, float time) { this.color = color; this.time = time; }
    }

    public struct GradientAlphaKey {
        public float alpha, time;
        public GradientAlphaKey(float alpha, float time) { this.alpha = alpha; this.time = time; }
    }

    [Serializable]
    public class Gradient {
        public GradientColorKey[] colorKeys = { new GradientColorKey(Color.white, 0f), new GradientColorKey(Color.white, 1f) };
        public GradientAlphaKey[] alphaKeys = { new GradientAlphaKey(1f, 0f), new GradientAlphaKey(1f, 1f) };

        public void SetKeys(GradientColorKey[] colorKeys, GradientAlphaKey[] alphaKeys) {
            this.colorKeys = (GradientColorKey[])colorKeys.Clone();
            this.alphaKeys = (GradientAlphaKey[])alphaKeys.Clone();
        }

        public Color Evaluate(float time) {
            time = Mathf.Clamp01(time);
            Color c = Color.white;
            int n = colorKeys.Length;
            if (n > 0) {
                int i = 0;
                while (i < n - 1 && colorKeys[i + 1].time < time) i++;
                GradientColorKey k0 = colorKeys[i], k1 = i + 1 < n ? colorKeys[i + 1] : k0;
                c = Color.Lerp(k0.color, k1.color, Between(k0.time, k1.time, time));
            }
            float a = 1f;
            n = alphaKeys.Length;
            if (n > 0) {
                int i = 0;
                while (i < n - 1 && alphaKeys[i + 1].time < time) i++;
                GradientAlphaKey k0 = alphaKeys[i], k1 = i + 1 < n ? alphaKeys[i + 1] : k0;
                a = Mathf.Lerp(k0.alpha, k1.alpha, Between(k0.time, k1.time, time));
            }
            c.a = a;
            return c;
        }

        static float Between(float t0, float t1, float t) {
            return t1 > t0 ? Mathf.Clamp01((t - t0) / (t1 - t0)) : (t >= t1 ? 1f : 0f);
        }
    }
}
