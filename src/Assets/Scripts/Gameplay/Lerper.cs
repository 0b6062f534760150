/*
 * Moves its transform in a straight line over a one-second duration, shaping progress with a
 * chosen easing curve. Begin sets the endpoints and resets the timer. Update then advances the
 * timer each frame and places the object using GetNextLerpPosition. The in-then-out routine chains
 * two Begin calls so the object slides in across the screen and later slides on out.
 */
using UnityEngine;
using System.Collections;

public class Lerper : MonoBehaviour
{
    public enum LerpStyle { EaseOut, EaseIn, Exponential, Smoothstep, Smootherstep, SmoothDash }

    public bool LerpOnStart;
    public LerpStyle Style = LerpStyle.Exponential;

    private float lerpTime = 1.0f;
    private float moveDistance = 10f;
    private Vector3 direction = Vector3.right;

    private float currentLerpTime;

    private Vector3 startPos;
    private Vector3 endPos;

    private bool _on;
    private float t;

    protected void Start()
    {
        if (LerpOnStart)
        {
            Begin(Style, direction, transform.position, moveDistance);
        }
    }

    protected void Update()
    {
        if (_on)
        {
            currentLerpTime += Time.deltaTime;

            // Clamping to lerpTime makes the final frame land exactly on endPos before movement
            // stops.
            if (currentLerpTime > lerpTime)
            {
                currentLerpTime = lerpTime;
                _on = false;
            }

            transform.position = Vector3.Lerp(startPos, endPos, GetNextLerpPosition());
        }
    }

    public float GetNextLerpPosition()
    {
        // t is the elapsed fraction from 0 to 1; for example, at 0.5 s Exponential gives 0.25,
        // placing a 10-unit move 2.5 units along, while Smoothstep gives 0.5.
        t = currentLerpTime / lerpTime;

        switch (Style)
        {
            case LerpStyle.EaseIn:
                t = 1f - Mathf.Cos(t * Mathf.PI * 0.5f);
                break;
            case LerpStyle.EaseOut:
                t = Mathf.Sin(t * Mathf.PI * 0.5f);
                break;
            case LerpStyle.Exponential:
                t = t * t;
                break;
            case LerpStyle.Smoothstep:
                t = t * t * (3f - 2f * t);
                break;
            case LerpStyle.Smootherstep:
                t = t * t * t * (t * (6f * t - 15f) + 10f);
                break;
            // Feeding Smoothstep into Smootherstep gives a steeper middle and flatter ends than
            // either curve alone.
            case LerpStyle.SmoothDash:
                t = t * t * (3f - 2f * t);
                t = t * t * t * (t * (6f * t - 15f) + 10f);
                break;
            default:
                break;
        }

        return t;
    }

    public void Begin(LerpStyle pStyle, Vector3 pDirection, Vector3 pStartPos, float pDistance = 10f)
    {
        Style = pStyle;
        direction = pDirection;
        moveDistance = pDistance;
        startPos = pStartPos;
        endPos = startPos + direction * moveDistance;
        transform.position = startPos;
        t = 0.0f;
        currentLerpTime = 0.0f;
        _on = true;
    }

    public void InThenOutLerp()
    {
        StartCoroutine(DoInThenOutLerp(Screen.width / 2f, Screen.height / 2f));
    }

    public void InThenOutLerpCustom(float entryX, float entryY, float waitTime = 2f)
    {
        StartCoroutine(DoInThenOutLerp(entryX, entryY, waitTime));
    }

    IEnumerator DoInThenOutLerp(float entryX, float entryY, float waitTime = 2f)
    {
        // Starts entryX left of the origin and travels 2*entryX to the right; with entryX 400 it
        // runs from x -400 to 400, then after the wait it runs from its current position, 400, on
        // to 1200.
        Begin(LerpStyle.SmoothDash, Vector3.right, new Vector3(-entryX, entryY, 0f), entryX * 2f);
        yield return new WaitForSeconds(waitTime);
        Begin(LerpStyle.SmoothDash, Vector3.right, transform.position, entryX * 2f);
    }
}
