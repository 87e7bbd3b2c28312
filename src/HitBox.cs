/*
 * Counts trigger contacts and raises events. Bullet-layer contacts report the remaining health
 * fraction, and any other contact, or the last bullet, raises onFatalHit.
 */
using UnityEngine;
using UnityEngine.Events;

public class HitBox : MonoBehaviour {
    [System.Serializable]
    public class NonFatalHit : UnityEvent<float> {
    }

    public NonFatalHit onNonFatalHit;
    public UnityEvent onFatalHit;
    public int numHitsToKill = 5;
    int hit = 0;

    void OnTriggerEnter(Collider col) {
        if (col.gameObject.layer == LayerMask.NameToLayer("Bullet")) {
            hit += 1;
            // With 5 hits to kill, this reports 0.8 after the first hit and 0 on the fifth.
            onNonFatalHit.Invoke((float)(numHitsToKill - hit) / numHitsToKill);
        }
        else {
            hit = numHitsToKill;
        }
        if (hit == numHitsToKill) {
            onFatalHit.Invoke();
        }
    }
}
