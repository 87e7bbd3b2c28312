/*
 * Flies an aircraft either straight ahead as flight leader or in formation behind a target. The
 * follower keeps the offset it started with, measured along the target's right and forward axes.
 * Each frame it builds up a turn rate toward that point, rotates, banks the model in proportion to
 * how hard it turned, and adjusts speed by distance to the formation point.
 */
using UnityEngine;
using System.Collections;

public class Wingman : MonoBehaviour {

    public float airSpeed;
    public float rollRate;
    public float turnRate;
    public Transform target;
    public Transform model;
    public bool flightLeader;

    float currentTurnRate;
    Vector3 followOffset;

    Transform trans;
    float adjustedSpeed;

    void Start() {
        trans = transform;
        if (flightLeader) {
            StartCoroutine(LeaderControl());
        } else {
            // The offset is taken in world space at start, then applied below along the target's
            // local axes; its y component is ignored.
            followOffset = trans.position - target.position;
            StartCoroutine(FlightControl());
        }
    }

    IEnumerator FlightControl() {
        Vector3 targetPosition;
        Vector3 currentPosition;
        Vector3 targetDirection;
        Vector3 previousForward = trans.forward;


        Quaternion currentRotation;
        Quaternion lookRotation;

        float sqrDist;
        float bankDirection;
        float dotLeft;
        float dotRight;
        float angle;
        float bank;

        Vector3 currentBank;
        Vector3 newBank;

        while (true) {
            while (Time.timeScale == 0) {
                yield return null;
            }
            currentPosition = trans.position;

            targetPosition = (target.position + target.right * followOffset.x + target.forward * followOffset.z);
            currentRotation = trans.rotation;
            targetDirection = targetPosition - currentPosition;

            lookRotation = Quaternion.LookRotation(targetDirection, Vector3.up);

            dotRight = Vector3.Dot(targetDirection, trans.right);
            dotLeft = Vector3.Dot(targetDirection, -trans.right);

            // Turn rate builds with rollRate, scaled by how far the point lies to that side, and
            // is clamped to -1..1. Only its magnitude is used when rotating.
            if (dotRight > dotLeft) {
                currentTurnRate += rollRate * dotRight * Time.deltaTime;
                bankDirection = -1;
            } else {
                currentTurnRate -= rollRate * dotLeft * Time.deltaTime;
                bankDirection = 1;
            }
            currentTurnRate = Mathf.Clamp(currentTurnRate, -1, 1);

            trans.rotation = Quaternion.RotateTowards(currentRotation, lookRotation, Mathf.Abs(currentTurnRate * turnRate) * Time.deltaTime);

            //to bank into turns
            angle = Vector3.Angle(trans.forward, previousForward);
            // The bank is the fraction of the maximum turn actually used, times 90 degrees, about
            // 180. For example, half the maximum turn with bankDirection 1 gives 45 + 180 = 225.
            bank = angle / (turnRate * Time.deltaTime) * 90 * bankDirection + 180;

            currentBank = model.localEulerAngles;
            newBank = new Vector3(0, 0, bank);
            if (currentBank.z != newBank.z) {
                // The model eases toward the bank angle rather than snapping to it.
                model.localEulerAngles = Vector3.Lerp(currentBank, newBank, Time.deltaTime * 2);
            }

            previousForward = trans.forward;

            sqrDist = Vector3.SqrMagnitude(targetDirection);
            // 900 is a squared distance, 30 units. Beyond it the speed rises to airSpeed + 5 by a
            // squared distance of 1000, where the lerp clamps. Inside it, for example, 450 gives
            // airSpeed - 10.
            if (sqrDist > 900) {
                adjustedSpeed = Mathf.Lerp(airSpeed, airSpeed + 5, (sqrDist - 900) / 100);
            } else {
                adjustedSpeed = Mathf.Lerp(airSpeed - 20, airSpeed, sqrDist / 900);
            }
            // When the formation point is behind, the aircraft flies at its slowest, airSpeed -
            // 20, so the leader can pull ahead.
            if (Vector3.Dot(targetDirection, trans.forward) < 0) {
                adjustedSpeed = airSpeed - 20;
            }

            trans.position += trans.forward * adjustedSpeed * Time.deltaTime;

            yield return null;
        }
    }

    IEnumerator LeaderControl() {
        while (true) {
            trans.position += trans.forward * airSpeed * Time.deltaTime;
            yield return null;
        }
    }
}
