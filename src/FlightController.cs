/*
 * Flies the player's plane from the horizontal input axis: each frame it turns toward an aim point
 * ahead and to the side, rolls the child model for a visual bank, and moves along the model's
 * forward axis. Outside a square of half-width boundarySize around the origin it steers back
 * toward the center, with boundaryBankHelper ramping the bank in and out over about a second. Two
 * coroutines add a small random bank and pitch drift to the model.
 */
using System.Collections;
using UnityEngine;

public class FlightController : MonoBehaviour
{
    public float airSpeed;
    public float turnRate;
    public float rollRate;
    public float maxBank;
    public float minAltitude = 10f;

    public Transform modelTrans;
    public float boundarySize;

    private float currentTurnRate;
    private Transform trans;
    private float randBank;
    private float randPitch;
    private float boundaryBankHelper;

    private void Awake()
    {
        trans = transform;

        StartCoroutine(BankTurbulence());
        StartCoroutine(PitchTurbulence());
    }

    private void Update()
    {
        if (Time.timeScale == 0f)
            return;

        // use easings for more fluid banking of the plane
        float h = -Input.GetAxis("Horizontal");
        // Easing shapes the stick input for smoother banking; Mathf.Sign then sets the turn's side
        // from h.
        currentTurnRate = Easing.Sinusoidal.easeInOut(h);
        currentTurnRate *= Mathf.Sign(h);

        // plane steers toward the target, but turns back toward the center
        // of the arena once it leaves the boundary
        bool withinBoundary = Mathf.Abs(trans.position.x) < boundarySize &&
                              Mathf.Abs(trans.position.z) < boundarySize;

        Vector3 target = Target();

        // Outside the boundary the aim point's x and z go to zero, steering toward the center, and
        // the turn rate comes from boundaryBankHelper, reaching 1 when the helper hits 30.
        if (!withinBoundary)
        {
            target.x = 0f;
            target.z = 0f;
            currentTurnRate = boundaryBankHelper / 30f;
        }

        // use quaternion to turn plane to look at target
        trans.localRotation = Quaternion.RotateTowards(trans.rotation, Quaternion.LookRotation(target - trans.position, Vector3.up), Mathf.Abs(turnRate * currentTurnRate) * Time.deltaTime);

        // do animated roll of plane flight model
        Vector3 bank = modelTrans.localEulerAngles;

        // Inside the boundary, or outside but already heading within about 37 degrees of the
        // center (dot above 0.8), the helper decays at 30 per second.
        if (withinBoundary || Vector3.Dot(trans.forward, -trans.position.normalized) > 0.8f)
        {
            boundaryBankHelper -= 30f * Time.deltaTime;
            boundaryBankHelper = Mathf.Clamp(boundaryBankHelper, 0f, 30f);

            // Stick banking resumes only once the helper is fully zero; until then the model keeps
            // a shrinking bank toward the center side.
            if (boundaryBankHelper == 0f)
                bank.z = -maxBank * currentTurnRate + randBank;
            else
            {
                float bankDirection = 0f;

                if (Vector3.Dot(-trans.position.normalized, trans.right) > Vector3.Dot(-trans.position.normalized, -trans.right))
                    bankDirection = -1f;
                else
                    bankDirection = 1f;

                bank.z = boundaryBankHelper * bankDirection + randBank;
            }
        }
        else
        {
            // While turning back the helper rises at 30 per second, taking one second to reach its
            // 30-degree cap.
            boundaryBankHelper += 30f * Time.deltaTime;
            boundaryBankHelper = Mathf.Clamp(boundaryBankHelper, 0f, 30f);

            float bankDirection = 0f;

            if (Vector3.Dot(-trans.position.normalized, trans.right) > Vector3.Dot(-trans.position.normalized, -trans.right))
                bankDirection = -1f;
            else
                bankDirection = 1f;

            bank.z = boundaryBankHelper * bankDirection + randBank;
        }

        // Yaw on the model is zeroed and its pitch is only the drift, so steering rotation stays
        // on the parent.
        bank.y = 0f;
        bank.x = randPitch;

        // Travel then follows the model's forward axis, so the drift pitch nudges the plane
        // slightly up or down.
        modelTrans.localEulerAngles = bank;

        // this is what makes us actually travel in the direction we are facing
        trans.position += modelTrans.forward * airSpeed * Time.deltaTime;
    }

    // Calculates target based on where the joystick is located
    Vector3 Target()
    {
        // The aim point is 100 units ahead, shifted sideways by the raw stick; e.g. input +1 moves
        // it 100 units along -trans.right.
        Vector3 target = trans.position + trans.forward * 100f;

        target -= trans.right * 100f * Input.GetAxis("Horizontal");

        return target;
    }

    IEnumerator BankTurbulence()
    {
        while (true)
        {
            while (Time.timeScale == 0f)
                yield return null;

            // Each cycle eases randBank from where the last one ended to a new value within ±2
            // degrees over 0.5 to 1.5 seconds, so it never jumps.
            float bankTarget = Random.Range(-2f, 2f);
            float startBank = randBank;
            float t = 0f;
            float duration = Random.Range(0.5f, 1.5f);

            while (t < duration)
            {
                randBank = Mathf.Lerp(startBank, bankTarget, Easing.Sinusoidal.easeInOut(t / duration));
                t += Time.deltaTime;
                yield return null;
            }
        }
    }

    IEnumerator PitchTurbulence()
    {
        while (true)
        {
            while (Time.timeScale == 0f)
                yield return null;

            // Same drift as the bank, within ±1 degree of pitch.
            float pitchTarget = Random.Range(-1f, 1f);
            float startPitch = randPitch;
            float t = 0f;
            float duration = Random.Range(0.5f, 1.5f);

            while (t < duration)
            {
                randPitch = Mathf.Lerp(startPitch, pitchTarget, Easing.Sinusoidal.easeInOut(t / duration));
                t += Time.deltaTime;
                yield return null;
            }
        }
    }
}
