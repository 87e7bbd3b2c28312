/*
 * Easing curves that map a progress value to an eased one.
 */
using UnityEngine;

public static class Easing {
    public static class Sinusoidal {
        /// <summary>
        /// Slow at both ends and fastest in the middle: 0 at 0, 0.5 at 0.5, 1 at 1.
        /// </summary>
        public static float easeInOut(float k) {
            return 0.5f * (1f - Mathf.Cos(Mathf.PI * k));
        }
    }
}
