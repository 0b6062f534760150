/*
 * Animates an eye with two independent motions. Update counts time and, after a delay, runs a
 * blink that shrinks localScale.z to zero in fixed steps each frame, then grows it back. Awake
 * shifts the eye along z by zOffset, records that position and starts an endless bob that eases
 * the eye down and back up. The blink touches only scale, and the bob touches only x and y.
 */
using System;
using UnityEngine;
using System.Collections;

public class EyeScript : MonoBehaviour
{
    private float _blinkTimer;
    public float BlinkDelay = 3f;

    public bool isBlinkOn = true;

    private bool _isBlinking;
    /// <summary>
    /// -1 while the lid closes, +1 while it reopens.
    /// </summary>
    private float _blinkDir = -1f;
    private Vector3 _tempScale;
    private Vector3 _startingScale;

    private Transform _startingTransform;
    private Vector3 _startingPosition;

    public float BobSpeed = 4f;

    public float zOffset;

    private void Awake()
    {
        _blinkTimer = 0;

        _startingScale = transform.localScale;

        // zOffset is applied once here, and the bob keeps this z because DoMoveTo holds zPos.
        transform.position = new Vector3(transform.position.x, transform.position.y, transform.position.z + zOffset);
        _startingPosition = transform.position;

        StartBob();
    }

    void Update()
    {

        if (isBlinkOn)
        {
            _blinkTimer += Time.deltaTime;

            if (_blinkTimer > BlinkDelay && _isBlinking == false)
            {
                _isBlinking = true;

                _tempScale = _startingScale;
                transform.localScale = _tempScale;

                // After the first blink the Inspector value is replaced, so it only times the
                // first blink; later gaps are random between 2.5 and 6 s.
                BlinkDelay = UnityEngine.Random.Range(2.5f, 6f);
                _blinkTimer = 0;
            }

            Blink();
        }
    }

    public void Blink()
    {

        if (_isBlinking == true)
        {
            // The step is per frame, so blink speed follows frame rate. Closing from z = 1 takes
            // 63 frames (1 / 0.016 = 62.5).
            _tempScale.z = transform.localScale.z + 0.016f * _blinkDir;
            transform.localScale = _tempScale;

            if (_blinkDir == -1)
            {
                if (transform.localScale.z <= 0)
                {
                    _tempScale.z = 0;
                    transform.localScale = _tempScale;
                    _blinkDir = 1;
                }

            }
            else if (_blinkDir == 1)
            {

                if (transform.localScale.z >= _startingScale.z)
                {
                    _isBlinking = false;

                    _blinkDir = -1;

                    transform.localScale = _startingScale;
                }
            }
        }
    }

    public void StartBob()
    {
        // StopAllCoroutines also stops any other coroutine on this component. DoBob calls this at
        // the end of each cycle to restart from _startingPosition.
        StopAllCoroutines();
        StartCoroutine(DoBob());
    }
    IEnumerator DoBob ()
    {
        transform.position = _startingPosition;

        // Each offset is taken from where the eye is when that step starts, so the eye drops 0.035
        // and then rises back.
        yield return StartCoroutine(DoMoveTo(transform, new Vector2(0, -.035f)));
        yield return StartCoroutine(DoMoveTo(transform, new Vector2(0, .035f)));

        StartBob();
    }

    IEnumerator DoMoveTo(Transform targetTransform, Vector2 targetOffset)
    {
        float startTime = Time.time;

        float zPos = transform.position.z;

        Vector2 startPosition = transform.position;
        Vector2 targetPosition = (Vector2) targetTransform.position + targetOffset;

        while (Vector2.SqrMagnitude(transform.position - (Vector3) targetPosition) > 0.001f)
        {
            yield return null;

            // BobSpeed is the length of one step in seconds, and SmoothStep clamps, so the target
            // is reached once that time passes.
            float time = (Time.time - startTime) / BobSpeed;
            
            // The eye's own transform moves with the eye: its target stays where the step began.
            if (targetTransform != transform)
            {
                targetPosition = (Vector2) targetTransform.position + targetOffset;
            }
            Vector3 currentPosition = new Vector3(Mathf.SmoothStep(startPosition.x, targetPosition.x, time), Mathf.SmoothStep(startPosition.y, targetPosition.y, time), zPos);
            transform.position = currentPosition;
        }
    }
}
