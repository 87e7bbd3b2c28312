/*
 * A one-shot crash: BeginCrashing starts one coroutine that moves the cached transform every
 * frame, then deactivates the object.
 */
using UnityEngine;
using System.Collections;

public class CrashAnimation : MonoBehaviour {
    public float airSpeed;
    
    Transform trans;
    bool hasCrashed;

    void Awake() {
        trans = transform;
    }

    public void BeginCrashing(float zRotation) {
        // Later calls are ignored, so only the first zRotation is used and only one coroutine ever
        // runs.
        if (hasCrashed)
            return;

        hasCrashed = true;
        StartCoroutine(CrashAnimationCoroutine(zRotation));
    }

    IEnumerator CrashAnimationCoroutine(float zRotation) {
        yield return new WaitForEndOfFrame();

        gameObject.tag = "Dead";
        float timer = 0f;
        Vector3 rotation = new Vector3(0f, 0f, zRotation);

        // Adding deltaTime each frame makes this twenty game seconds, about 1200 frames at 60 fps.
        while (timer < 20f) {
            trans.Rotate(rotation * Time.deltaTime);

            // Turns at most 10 degrees per second toward facing straight down, with the current up
            // as the hint.
            trans.rotation = Quaternion.RotateTowards(trans.rotation, Quaternion.LookRotation(Vector3.down, trans.up), 10f * Time.deltaTime);
            trans.position += trans.forward * airSpeed * Time.deltaTime;
            timer += Time.deltaTime;
            yield return null;
        }


        gameObject.SetActive(false);
    }
}
