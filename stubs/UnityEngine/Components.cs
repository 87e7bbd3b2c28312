// A plain stand-in for the Unity engine (not Unity's code): mesh holders, renderers, the camera's
// projection and audio sources. Nothing is drawn or heard; the host reads the state.
namespace UnityEngine {
    public class MeshFilter : Component {
        public Mesh sharedMesh;

        public Mesh mesh { get { return sharedMesh; } set { sharedMesh = value; } }
    }

    public class Material : Object {
    }

    public class Renderer : Component {
        public bool castShadows = true;
        public bool receiveShadows = true;
        public Material sharedMaterial;
    }

    public class MeshRenderer : Renderer {
    }

    public class Camera : Behaviour {
        public float fieldOfView = 60f;

        public static Camera main {
            get {
                foreach (Camera c in FindObjectsOfType<Camera>())
                    if (c.enabled && c.tag == "MainCamera") return c;
                return null;
            }
        }

        public int pixelWidth { get { return Screen.width; } }
        public int pixelHeight { get { return Screen.height; } }

        // Perspective projection: x and y in pixels from the bottom left, z the depth along the view.
        public Vector3 WorldToScreenPoint(Vector3 position) {
            Vector3 p = transform.InverseTransformPoint(position);
            float tan = (float)System.Math.Tan(fieldOfView * 0.5f * Mathf.Deg2Rad);
            float aspect = (float)pixelWidth / pixelHeight;
            float x = p.x / (p.z * tan * aspect);
            float y = p.y / (p.z * tan);
            return new Vector3((x + 1f) * 0.5f * pixelWidth, (y + 1f) * 0.5f * pixelHeight, p.z);
        }
    }

    public class AudioClip : Object {
        public float length { get; private set; }

        public static AudioClip Create(string name, int lengthSamples, int channels, int frequency, bool stream) {
            return new AudioClip { name = name, length = (float)lengthSamples / frequency };
        }
    }

    public class AudioSource : Behaviour {
        public AudioClip clip;
        public bool playOnAwake = true;
        public float time;
        [System.NonSerialized] public bool isPlaying;

        public void Play() {
            isPlaying = true;
            Engine.SoundsStarted.Add(gameObject.name);
        }
    }
}
