/*
 * Slides a UI panel between its starting on-screen position and a point just past one screen edge.
 * Start measures the panel's world corners against the view of the "GUI Camera" to find that
 * off-screen point, then applies StartOpen without animation and optionally animates open. SetOpen
 * either jumps or runs a 0.3 s SmoothStep slide. OpenChanged fires when an opening slide starts
 * and when a closing slide ends.
 */
using UnityEngine;
using System;
using System.Collections;

public enum SlideDirection {
    Right,
    Up,
    Left,
    Down
}

public class SlidingPanel : MonoBehaviour {
    public SlideDirection SlideDirection = SlideDirection.Right;
    public bool StartOpen;
    public bool OpenOnStart;

    public event Action<bool> OpenChanged;

    /// <summary>
    /// Starts as true, so SetOpen(StartOpen, false) in Start changes nothing when StartOpen is true
    /// and the panel stays where it was placed.
    /// </summary>
    bool _open = true;
    public bool Open {
        get {
            return _open;
        }
        set {
            SetOpen( value, true );
        }
    }

    Vector2 _onScreenLocation;
    Vector2 _offScreenLocation;

    Coroutine _slideCoroutine;

    RectTransform _rectTransform;

    void Start() {
        _rectTransform = transform as RectTransform;

        // The panel's position when Start runs is taken as its open position.
        _onScreenLocation = transform.position;
        Vector3[] worldCorners = new Vector3[4];
        _rectTransform.GetWorldCorners( worldCorners );
        var cam = GameObject.Find("GUI Camera").GetComponent<Camera>();

        var leftEdge = worldCorners[0].x;
        var topEdge = worldCorners[2].y;
        var rightEdge = worldCorners[2].x;
        var bottomEdge = worldCorners[0].y;

        var screenBottomLeft = cam.ViewportToWorldPoint( new Vector2( 0, 0 ) );
        var screenTopRight = cam.ViewportToWorldPoint( new Vector2( 1, 1 ) );
        var distanceToTravel = Vector2.zero;

        switch ( SlideDirection ) {
            case SlideDirection.Left:
                distanceToTravel.x = rightEdge - screenBottomLeft.x;
                break;
            case SlideDirection.Up:
                distanceToTravel.y = bottomEdge - screenTopRight.y;
                break;
            case SlideDirection.Right:
                // The panel is moved far enough that its near edge sits on the screen edge. For
                // Right, with a left edge at x 2 and the screen's right edge at 5, the distance is
                // -3, so the off-screen x is 3 units to the right.
                distanceToTravel.x = leftEdge - screenTopRight.x;
                break;
            case SlideDirection.Down:
                distanceToTravel.y = topEdge - screenBottomLeft.y;
                break;
        }

        _offScreenLocation = _onScreenLocation - distanceToTravel;

        // Init
        SetOpen( StartOpen, false );
        if ( OpenOnStart ) {
            Open = true;
        }
    }

    public void ToggleOpen() {
        Open = !Open;
    }

    public Coroutine SetOpen( bool open, bool animate = true ) {
        // Repeated calls with the current state do nothing and return the slide already running,
        // or null if there is none.
        if ( _open != open ) {
            _open = open;
            if ( _slideCoroutine != null ) {
                StopCoroutine( _slideCoroutine );
                _slideCoroutine = null;
            }

            if ( _open ) {
                // The object is activated before any animation starts, because a coroutine cannot
                // run on an inactive object.
                gameObject.SetActive( true );
            }

            // With no animation, or when a parent is inactive, the panel jumps straight to its
            // target and its active state matches open; OpenChanged is not raised on this path.
            if ( !animate || !gameObject.activeInHierarchy ) {
                if ( open ) {
                    transform.position = _onScreenLocation;
                }
                else {
                    transform.position = _offScreenLocation;
                }

                gameObject.SetActive( open );
            }
            else {
                if ( _open ) {
                    _slideCoroutine = StartCoroutine( DoSlide( _onScreenLocation ) );
                    if ( OpenChanged != null )  OpenChanged( _open );
                }
                else {
                    _slideCoroutine = StartCoroutine( DoSlide( _offScreenLocation ) );
                }
            }
        }

        return _slideCoroutine;
    }

    IEnumerator DoSlide( Vector2 targetPosition ) {
        float slideDuration = 0.3f;
        var startTime = Time.time;
        var startPosition = transform.position;

        // SmoothStep reaches the target exactly once t is 1, which ends the loop.
        while ( (Vector2)transform.position != targetPosition ) {
            yield return null;
            var time = (Time.time - startTime) / slideDuration;

            Vector2 pos = Vector2.zero;
            pos.x = Mathf.SmoothStep( startPosition.x, targetPosition.x, time );
            pos.y = Mathf.SmoothStep( startPosition.y, targetPosition.y, time );
            transform.position = pos;
        }

        // A closed panel is deactivated only after it has slid out, so the closing motion stays
        // visible.
        gameObject.SetActive( Open );
        if (!Open && OpenChanged != null)  OpenChanged( _open );
    }
        
}
