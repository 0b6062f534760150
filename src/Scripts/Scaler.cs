/*
 * Animates a transform's scale relative to the scale it had in Awake. A pulse grows from the base
 * scale to MaxScale and back, a grow scales once to a given factor, and a bounce repeats pulses
 * with a delay until Stop is called. All three share one coroutine slot, so starting one cancels
 * whatever was running.
 */
using UnityEngine;
using System.Collections;

public class Scaler : MonoBehaviour {
    public float MaxScale = 1.2f;
    public float PulseDuration = 1;

    public float BounceDelay;

    Coroutine _animationCoroutine;

    public bool BounceOnStart;

    private Vector3 _startScale;
    bool _bouncing;

    void Awake() {
        // Every animation multiplies this base scale, and OnEnable restores it.
        _startScale = transform.localScale;
    }

    /// <summary>
    /// Unity stops coroutines when the object is deactivated, so a bounce that was running before
    /// is restarted here.
    /// </summary>
    void OnEnable() {
        transform.localScale = _startScale;
        if (_bouncing) {
            Bounce();
        }
    }

    void Start() {
        if (BounceOnStart) {
            Bounce();
        }
    }

    void OnDisable() {
        // The stopped coroutine's handle is dropped so that Bounce sees no running animation and
        // will start a new one.
        _animationCoroutine = null;
    }

    public Coroutine Pulse() {
        if (_animationCoroutine != null)
            StopCoroutine(_animationCoroutine);
        if (gameObject.activeInHierarchy)
            _animationCoroutine = StartCoroutine(DoPulse());
        return _animationCoroutine;
    }

    /// <summary>
    /// With MaxScale 1.2 and PulseDuration 1, each half takes 0.5 s; at 0.25 s t is 0.5, SmoothStep
    /// gives 1.1, and the scale is 1.1 times the base. SmoothStep clamps t, so it returns MaxScale
    /// exactly once t reaches 1, and that ends each loop.
    /// </summary>
    IEnumerator DoPulse() {
        var startTime = Time.time;
        var scaleRatio = 1f;
        var halfDuration = PulseDuration/2;

        while (scaleRatio != MaxScale) {
            yield return null;
            var t = (Time.time - startTime) / halfDuration;
            scaleRatio = Mathf.SmoothStep(1, MaxScale, t);
            transform.localScale = _startScale * scaleRatio;
        }

        startTime = Time.time;
        while (scaleRatio != 1) {
            yield return null;
            var t = (Time.time - startTime) / halfDuration;
            scaleRatio = Mathf.SmoothStep(MaxScale, 1, t);
            transform.localScale = _startScale * scaleRatio;
        }
    }

    public Coroutine Grow(float growSize, float duration) {
        if (_animationCoroutine != null)
            StopCoroutine(_animationCoroutine);
        if (gameObject.activeInHierarchy)
            _animationCoroutine = StartCoroutine(DoGrow(growSize, duration));
        return _animationCoroutine;
    }

    private IEnumerator DoGrow(float growSize, float duration)
    {
        var startTime = Time.time;
        var scaleRatio = 1f;

        while (scaleRatio != growSize) {
            yield return null;
            var t = (Time.time - startTime) / duration;
            scaleRatio = Mathf.SmoothStep(1, growSize, t);
            transform.localScale = _startScale * scaleRatio;
        }
    }

    /// <summary>
    /// Does nothing if a bounce is already running; it starts a new bounce when none is flagged or
    /// when the coroutine handle was cleared.
    /// </summary>
    public Coroutine Bounce() {
        if (!_bouncing || _animationCoroutine == null) {
            _bouncing = true;
            if (_animationCoroutine != null) {
                StopCoroutine(_animationCoroutine);
            }
            if (gameObject.activeInHierarchy) {
                _animationCoroutine = StartCoroutine( DoBounce() );
            }
        }

        return _animationCoroutine;
    }

    /// <summary>
    /// The nested DoPulse runs to the end before the delay, so Stop takes effect only after the
    /// current pulse and delay finish.
    /// </summary>
    IEnumerator DoBounce() {
        _bouncing = true;

        while ( _bouncing ) {
            yield return DoPulse();
            yield return new WaitForSeconds(BounceDelay);
        }
    }

    public void Stop() {
        _bouncing = false;
    }
}
