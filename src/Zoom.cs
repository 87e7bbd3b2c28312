/*
 * Blends the camera between its starting local position and field of view and the zoomed ones
 * while the right mouse button is held.
 */
using UnityEngine;
using System.Collections;

public class Zoom : MonoBehaviour {

    public float zoomedFOV;
    public Vector3 zoomedPosition;
    public float transitionTime;
    float defaultFOV;
    Vector3 defaultPosition;
    Transform trans;
    Camera cam;

	// Use this for initialization
	void Awake () {
        trans = transform;
        cam = GetComponent<Camera>();

        defaultFOV = cam.fieldOfView;
        // The defaults are read once in Awake, so later changes to the camera are overwritten by
        // the blend.
        defaultPosition = trans.localPosition;

        StartCoroutine(ZoomCoroutine());
	}

    IEnumerator ZoomCoroutine() {
        Vector3 pos = Vector3.zero;
        float fov = 0;
        float t = 0;
        float i = 0;

        while (true) {
            // The coroutine keeps running while the component is disabled or the game is paused,
            // but it does nothing until both end.
            while(Time.timeScale == 0 || !enabled) {
                yield return null;
            }
            if (Input.GetMouseButton(1)) {
                t += Time.deltaTime;
            } else {
                t -= Time.deltaTime;
            }
            // t is how far into the transition the zoom is. Holding adds time and releasing
            // removes it, so a half-finished zoom reverses smoothly.
            t = Mathf.Clamp(t, 0, transitionTime);

            // For example, with transitionTime 0.5 and the button held for 0.25 s, i is 0.5 and
            // the camera sits halfway between the two settings.
            i = t / transitionTime;
            pos = Vector3.Lerp(defaultPosition, zoomedPosition, i);
            fov = Mathf.Lerp(defaultFOV, zoomedFOV, i);

            trans.localPosition = pos;
            cam.fieldOfView = fov;

            yield return null;
        }
    }
}
