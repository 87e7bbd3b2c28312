/*
 * Flies an enemy plane with two coroutines started in Start: FlightControl alternates between
 * chasing a target drawn at random from the shared static targets array and breaking off toward a
 * point above and beside it, while FireControl waits for a chase and then fires alternating guns
 * when the target is near and nearly dead ahead. The coroutines share target and breakingOff.
 * Crash raises the static OnCrash once, stops both coroutines and destroys the object twenty
 * seconds later. Both loops stall while the time scale is zero.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.Events;

public class Enemy : MonoBehaviour
{
    public delegate void CrashEvent();

    /// <summary>
    /// Static, so one subscriber list serves every enemy; each enemy raises it at most once, on its
    /// first Crash.
    /// </summary>
    public static event CrashEvent OnCrash;

    public float airSpeed;
    public float rollRate;
    public float turnRate;
    public float shootInterval;
    public float breakOffDistance;
    public float maxShootDistance;

    public Transform model;
    public Transform bulletSpawn1;
    public Transform bulletSpawn2;
    public LayerMask dontFireAt;

    public UnityEvent onShoot;
    public UnityEvent onBreakOff;

    /// <summary>
    /// Shared by all enemies and must be non-empty before any FlightControl runs, since an index is
    /// drawn from it on the first pass.
    /// </summary>
    public static GameObject[] targets;

    private bool crashed;
    private Transform target;
    private float currentTurnRate;
    private float sqrShootDistance;
    /// <summary>
    /// Starts true so the first flight pass picks a target rather than breaking off from none.
    /// </summary>
    private bool breakingOff = true;
    private Transform trans;
    private Vector3 targetPosition;

    public bool isDead { get { return crashed; } }

    private void Start()
    {
        trans = transform;

        // Squared in place so it can be compared with SqrMagnitude in the chase loop; e.g. 50
        // becomes 2500, and the field keeps the squared value from then on.
        breakOffDistance = breakOffDistance * breakOffDistance;
        sqrShootDistance = maxShootDistance * maxShootDistance;

        StartCoroutine(FlightControl());
        StartCoroutine(FireControl());
    }

    public void Crash()
    {
        // The crashed check makes OnCrash fire only on the first call, so a listener's live count
        // drops once per plane.
        if (!crashed && OnCrash != null)
            OnCrash();

        crashed = true;

        // Invoke is not a coroutine, so the delayed destroy still runs after both loops are
        // stopped.
        StopAllCoroutines();

        Invoke("DestroyAfterDelay", 20f);
    }

    private void DestroyAfterDelay()
    {
        Destroy(gameObject);
    }

    private IEnumerator FlightControl()
    {
        float breakOffTimer = 0f;

        Vector3 previousForward = trans.forward;

        while (!crashed)
        {
            while (Time.timeScale == 0f)
                yield return null;

            // Each outer pass flips the mode. If the random pick is tagged Dead, breakingOff stays
            // true, the inner loop exits after one frame and the next pass picks again.
            if (breakingOff)
            {
                breakOffTimer = 0f;

                target = targets[Random.Range(0, targets.Length)].transform;

                if (target.gameObject.tag != "Dead")
                    breakingOff = false;
            }
            else
            {
                // onBreakOff is skipped when the chase ended because the target died.
                if (target.tag != "Dead")
                    onBreakOff.Invoke();

                breakingOff = true;

                float breakDirection = 1f;

                // Breaks to the side opposite the last aim point: if it lay to the right,
                // breakDirection becomes -1 and the exit point goes to the target's left.
                if (Vector3.Dot(targetPosition - trans.position, trans.right) > 0f)
                    breakDirection = -1f;

                // Exit point is 100 units behind the target, 200 to 500 above and 500 to 1000 to
                // one side, in the target's own axes.
                targetPosition = target.position - target.forward * 100f + target.up * Random.Range(200f, 500f) + target.right * Random.Range(500f, 1000f) * breakDirection;
            }

            // Runs once per frame until the plane is within breakOffDistance of its aim point, a
            // break-off lasts ten seconds, it crashes, or the target is tagged Dead.
            do
            {
                while (Time.timeScale == 0f)
                    yield return null;

                if (!breakingOff)
                    targetPosition = target.position + target.forward * 75f * Time.deltaTime;
                else
                    breakOffTimer += Time.deltaTime;

                Quaternion currentRotation = trans.rotation;
                Vector3 targetDirection = targetPosition - trans.position;
                Quaternion lookRotation = Quaternion.LookRotation(targetDirection, Vector3.up);

                float dotRight = Vector3.Dot(targetDirection, trans.right);
                float dotLeft = Vector3.Dot(targetDirection, -trans.right);
                float bankDirection;

                // The turn rate builds toward the side the target is on, faster the further
                // sideways it lies, and is clamped to ±1 so turnRate is the most degrees per
                // second the plane can turn.
                if (dotRight > dotLeft)
                {
                    currentTurnRate += rollRate * dotRight * Time.deltaTime;
                    bankDirection = -1f;
                }
                else
                {
                    currentTurnRate -= rollRate * dotLeft * Time.deltaTime;
                    bankDirection = 1f;
                }

                currentTurnRate = Mathf.Clamp(currentTurnRate, -1f, 1f);

                trans.rotation = Quaternion.RotateTowards(currentRotation, lookRotation, Mathf.Abs(currentTurnRate * turnRate) * Time.deltaTime);

                float angle = Vector3.Angle(trans.forward, previousForward);
                // Bank is the share of the maximum turn used this frame times 90 degrees, around a
                // rest roll of 180; e.g. half the maximum turn to the right gives 0.5 × 90 × -1 +
                // 180 = 135.
                float bank = angle / (turnRate * Time.deltaTime) * 90f * bankDirection + 180f;
                Vector3 currentBank = model.localEulerAngles;
                Vector3 newBank = new Vector3(0f, 0f, bank);

                // Skips frames where the division yields NaN, as when both the angle and turnRate
                // × deltaTime are zero.
                if (!float.IsNaN(bank))
                    model.localEulerAngles = Vector3.Lerp(currentBank, newBank, Time.deltaTime * 2f);

                previousForward = trans.forward;

                trans.position += trans.forward * airSpeed * Time.deltaTime;

                yield return null;

            } while ((Vector3.SqrMagnitude(targetPosition - trans.position) > breakOffDistance) && breakOffTimer < 10f && !crashed && target.tag != "Dead");
        }
    }

    private IEnumerator FireControl()
    {
        bool leftGun = false;
        Ray ray = new Ray();

        while (!crashed)
        {
            while (Time.timeScale == 0f)
                yield return null;

            // Firing holds here while the enemy breaks off, as a new enemy starts out doing; the loop
            // below fires only during a chase of a live target.
            while (breakingOff)
                yield return null;

            while (target != null && target.gameObject.activeSelf && !crashed && !breakingOff && target.tag != "Dead")
            {
                Vector3 direction = (target.position + target.forward * 75f * Time.deltaTime) - trans.position;
                // dot product determines whether the target is within about 18º of the enemy's heading
                // sqrMagnitude determines whether the target is within the shootDistance

                if (Vector3.Dot(direction.normalized, trans.forward) > 0.95f && direction.sqrMagnitude < sqrShootDistance)
                {
                    if (leftGun)
                    {
                        ray.origin = bulletSpawn1.position;
                        ray.direction = bulletSpawn1.forward;
                        // The shot is skipped when the gun's ray hits anything on the dontFireAt
                        // layers within 9999 units.
                        if (!Physics.Raycast(ray, 9999f, dontFireAt))
                        {
                            BulletPool.FireBullet(bulletSpawn1.position, bulletSpawn1.forward, trans.forward * airSpeed, false);
                            onShoot.Invoke();
                        }
                    }
                    else
                    {
                        ray.origin = bulletSpawn2.position;
                        ray.direction = bulletSpawn2.forward;
                        if (!Physics.Raycast(ray, 9999f, dontFireAt))
                        {
                            BulletPool.FireBullet(bulletSpawn2.position, bulletSpawn2.forward, trans.forward * airSpeed, false);
                            onShoot.Invoke();
                        }
                    }

                    // Guns alternate after every aimed frame, whether or not the shot went out.
                    leftGun = !leftGun;

                    float t = 0f;

                    // Waits shootInterval seconds of scaled time before the next check; a crash
                    // ends the wait early.
                    while (t < shootInterval && !crashed)
                    {
                        t += Time.deltaTime;
                        yield return null;
                    }
                }
                else
                    yield return null;
            }

            yield return null;
        }
    }
}
