/*
 * Each frame, resets this object to its stored rest pose, then tilts it around the parent's
 * forward axis by up to maxLean degrees with the horizontal input.
 */
using UnityEngine;

public class HeadLean: MonoBehaviour
{
    public float maxLean;

    private Vector3 offset;
    private Transform trans;

    private void Awake()
    {
        trans = transform;
        offset = trans.localPosition;
    }

    private void Update()
    {
        trans.localPosition = offset;
        trans.localRotation = Quaternion.identity;
        trans.RotateAround(trans.parent.position, trans.parent.forward, Input.GetAxis("Horizontal") * maxLean);
    }
}
