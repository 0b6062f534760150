/*
 * Places a small icon-and-text marker near a target transform and animates it: it can grow in,
 * shrink out, follow the target, or glide to a new offset. Its size is stored as fractions of the
 * root CanvasScaler reference resolution. Only one animation coroutine runs at a time, and each
 * public motion method stops the previous one first. When the target sits on a different layer
 * from the marker, positions are taken through Camera.main to screen space and back out through
 * this marker's Camera.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.UI;

public class Callout : MonoBehaviour
{
    /// <summary>
    /// Fractions of the reference resolution: 0.08 by 0.08 on an 800 by 600 reference gives 64 by
    /// 48 units.
    /// </summary>
    [SerializeField]
    private Vector2 _size = new Vector2(0.08f, 0.08f);

    public bool StartSizeZero = true;
    /// <summary>
    /// World-space displacement from the target, added before any camera conversion.
    /// </summary>
    public Vector2 Offset = new Vector2(0, 0.25f);

    private RectTransform _rectTransform;
    private Vector2 _referenceResolution;

    private Image _icon;
    private Text _text;
    private Shadow _textShadow;

    private Coroutine _coroutine;
    /// <summary>
    /// Kept by StartTracking and never cleared by the other motions, so OnEnable resumes following
    /// this target after any later re-enable.
    /// </summary>
    private Transform _trackingTransform;

    public Sprite Icon
    {
        get
        {
            return _icon.sprite;
        }
        set
        {
            _icon.sprite = value;
        }
    }

    public Color IconColor
    {
        get
        {
            return _icon.color;
        }
        set
        {
            _icon.color = value;
        }
    }

    public string Text
    {
        get
        {
            return _text.text;
        }
        set
        {
            _text.text = value;
        }
    }

    public Color TextColor
    {
        get
        {
            return _text.color;
        }
        set
        {
            _text.color = value;
        }
    }

    public bool TextShadow
    {
        get
        {
            return _textShadow.enabled;
        }
        set
        {
            _textShadow.enabled = value;
        }
    }

    public Vector2 Size
    {
        get
        {
            return _size;
        }
        set
        {
            // Before Start has read the reference resolution, that resolution is still zero, so
            // the size applied here is zero.
            _size = value;
            SetSize(_size);
        }
    }

    public Camera Camera { get; set; }

    public Scaler Scaler { get; private set; }
    public Fader Fader { get; private set; }

    /// <summary>
    /// Expects an Image on this object and a Text with a Shadow among its children.
    /// </summary>
    private void Awake()
    {
        _rectTransform = this.transform as RectTransform;
        Camera = Camera.main;

        Scaler = GetComponent<Scaler>();
        Fader = GetComponent<Fader>();

        _icon = GetComponent<Image>();
        _text = GetComponentInChildren<Text>();
        _textShadow = _text.GetComponent<Shadow>();
    }

    private void OnEnable()
    {
        // Unity stops coroutines when the object is deactivated, so tracking has to be restarted
        // here.
        if (_trackingTransform != null)
        {
            StartTracking(_trackingTransform);
        }
    }

    private void Start()
    {
        _referenceResolution = transform.root.GetComponent<CanvasScaler>().referenceResolution;

        // Starting at zero lets GrowUp animate from nothing without a visible jump.
        if (StartSizeZero)
        {
            SetSize(Vector2.zero);
        }
        else
        {
            SetSize(Size);
        }
    }

    public void SetContent(Loot loot)
    {
        Icon = loot.CalloutIcon;

        StatBonus statBonus = loot as StatBonus;
        if (statBonus != null)
        {
            // Gives "+5" for 5, "-3" for -3 and "0" for zero.
            Text = statBonus.Value.ToString("+#;-#;0");
            TextColor = Color.white;
            TextShadow = true;
        }
        else
        {
            // Other loot shows only the icon; text color and shadow keep their earlier values.
            Text = null;
        }
    }

    private void SetSize(Vector2 size)
    {
        _rectTransform.sizeDelta = new Vector2(_referenceResolution.x * size.x, _referenceResolution.y * size.y);
    }

    public Coroutine GrowUp(Transform targetTransform)
    {
        if (_coroutine != null)
        {
            StopCoroutine(_coroutine);
        }

        _coroutine = null;

        if (gameObject.activeInHierarchy)
        {
            // When the object is inactive no coroutine starts and null is returned.
            _coroutine = StartCoroutine(DoGrowUp(targetTransform));
        }

        return _coroutine;
    }

    private IEnumerator DoGrowUp(Transform targetTransform)
    {
        float startTime = Time.time;
        Vector2 currentSize = Vector2.zero;

        while (currentSize != Size)
        {
            // Scaling by 4 makes the growth take 0.25 seconds: at 0.125 seconds t is 0.5, giving
            // half the size and half the offset. Lerp clamps t at 1, so the size then equals Size
            // exactly and the loop ends.
            float time = (Time.time - startTime) * 4;

            Vector3 currentOffset = Vector2.Lerp(Vector2.zero, Offset, time);
            transform.position = targetTransform.position + currentOffset;
            if (targetTransform.gameObject.layer != gameObject.layer)
            {
                // The target lives in the main camera's world, so its point is mapped into this
                // marker's camera space.
                transform.position = MainToUICamera(transform.position);
            }

            currentSize = Vector2.Lerp(Vector2.zero, Size, time);
            SetSize(currentSize);

            yield return null;
        }
    }

    public Coroutine ShrinkDown(Transform targetTransform)
    {
        if (_coroutine != null)
        {
            StopCoroutine(_coroutine);
        }

        _coroutine = null;

        if (gameObject.activeInHierarchy)
        {
            _coroutine = StartCoroutine(DoShrinkDown(targetTransform));
        }

        return _coroutine;
    }

    private IEnumerator DoShrinkDown(Transform targetTransform)
    {
        float startTime = Time.time;
        // The starting size is fixed so the shrink always runs from the same value over 0.25
        // seconds.
        Vector2 startSize = Size;
        Vector2 currentSize = Size;

        while (currentSize != Vector2.zero)
        {
            float time = (Time.time - startTime) * 4;

            Vector3 currentOffset = Vector2.Lerp(Offset, Vector2.zero, time);
            transform.position = targetTransform.position + currentOffset;
            if (targetTransform.gameObject.layer != gameObject.layer)
            {
                transform.position = MainToUICamera(transform.position);
            }

            currentSize = Vector2.Lerp(startSize, Vector2.zero, time);
            SetSize(currentSize);

            yield return null;
        }
    }

    public void StartTracking(Transform targetTransform)
    {
        if (_coroutine != null)
        {
            StopCoroutine(_coroutine);
        }

        _coroutine = null;

        _trackingTransform = targetTransform;

        if (gameObject.activeInHierarchy)
        {
            _coroutine = StartCoroutine(DoStartTracking(targetTransform));
        }
    }

    private IEnumerator DoStartTracking(Transform targetTransform)
    {
        if (targetTransform != null)
        {
            // This loop never ends on its own; it stops only when another motion stops it or the
            // object is deactivated. A null target ends the coroutine at once.
            while (true)
            {
                Vector2 targetPosition = (Vector2)targetTransform.position + Offset;
                if (targetTransform.gameObject.layer != gameObject.layer)
                {
                    targetPosition = MainToUICamera(targetPosition);
                }
                transform.position = targetPosition;

                yield return null;
            }
        }
    }

    public Coroutine MoveTo(Transform targetTransform, Vector2 targetOffset)
    {
        if (_coroutine != null)
        {
            StopCoroutine(_coroutine);
        }

        _coroutine = null;

        if (gameObject.activeInHierarchy)
        {
            _coroutine = StartCoroutine(DoMoveTo(targetTransform, targetOffset));
        }

        return _coroutine;
    }

    private IEnumerator DoMoveTo(Transform targetTransform, Vector2 targetOffset)
    {
        float startTime = Time.time;

        Vector2 startPosition = transform.position;
        Vector2 targetPosition = (Vector2)targetTransform.position + targetOffset;

        while (Vector2.SqrMagnitude((Vector2)transform.position - targetPosition) > 0.001f)
        {
            // The wait comes first, so each step reads the target again and follows it if it
            // moves.
            yield return null;

            // The glide lasts 0.5 seconds. SmoothStep clamps t, so after that the position snaps
            // to the target each frame until it is within about 0.03 units, the square root of
            // 0.001.
            float time = ((Time.time - startTime) / 0.5f);

            targetPosition = (Vector2)targetTransform.position + targetOffset;

            if (targetTransform.gameObject.layer != gameObject.layer)
            {
                targetPosition = MainToUICamera(targetPosition);
            }

            Vector2 currentPosition;
            currentPosition.x = Mathf.SmoothStep(startPosition.x, targetPosition.x, time);
            currentPosition.y = Mathf.SmoothStep(startPosition.y, targetPosition.y, time);

            transform.position = currentPosition;
        }

        // The new offset is adopted only after arrival, so later tracking and growth use it. A
        // move that is stopped early leaves Offset unchanged.
        Offset = targetOffset;
    }

    private Vector3 MainToUICamera(Vector3 position)
    {
        // The screen point's depth from the main camera is reused as its depth in front of Camera.
        return Camera.ScreenToWorldPoint(Camera.main.WorldToScreenPoint(position));
    }
}
