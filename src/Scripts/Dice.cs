/*
 * A clickable UI die that, when a click is allowed by the game state, selects itself on the board
 * or in the hand and may roll. A roll picks 1 to 6, squashes the die's width to zero, swaps in the
 * matching face sprite from the board's DiceSkin, expands it back, waits a second and raises
 * FlipComplete. Setting IsFlipped to true starts that roll, and the roll sets it back to false
 * when it ends. A separate reveal spins the die and attaches a "?" callout, which MoveCalloutTo
 * later flies to a target and destroys.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.UI;
using System;
using UnityEngine.Events;


public class Dice : MonoBehaviour
{
    Loot _loot;
    public Loot Loot { get { return _loot; } set { _loot = value; } }

    int _number;
    public int Number { get { return _number; } set { _number = value; } }
    
    bool _isFlipped;
    /// <summary>
    /// The setter acts only on a change, and only the change to true starts DoFlip, so setting true
    /// during a roll does nothing until DoFlip clears the flag.
    /// </summary>
    public bool IsFlipped { get { return _isFlipped; } set {
            if (_isFlipped != value)
            {
                _isFlipped = value;
                if(_isFlipped)
                {
                    StartCoroutine(DoFlip());
                }
            }
        } }

    bool _selected;
    Button _button;
    Outline _outline;
    Scaler _scaler;

    public bool Selected
    {
        get { return _selected; }
        set
        {
            _selected = value;
            UpdateSelectedAppearance(_selected);
        }
    }


    bool _interactable;
    /// <summary>
    /// Pushes the value onto this die's Button and, when the parent object also has a Button, onto
    /// that one too.
    /// </summary>
    public bool Interactable { get { return _interactable; } set { _interactable = value; if (_button != null) _button.interactable = _interactable;
            if (this.transform.parent.GetComponent<Button>() != null) this.transform.parent.GetComponent<Button>().interactable = _interactable; } }

    CalloutHost _calloutHost;
    Callout _callout;

    public event Action<Dice> FlipStarted;
    public event Action<Dice> FlipComplete;
    public event Action<Dice> CalloutMoveComplete;
    public event Action<Dice> RevealTypeStarted;
    public event Action<Dice> RevealTypeComplete;

    /// <summary>
    /// Overwritten by each roll with the face sprite for the rolled Number.
    /// </summary>
    public Sprite FlippedSprite;
    /// <summary>
    /// Captured in Awake so Reset can put the unrolled face back.
    /// </summary>
    Sprite _startSprite;
    public bool FlipOverride;

    /// <summary>
    /// Starts at -1 in Awake, so the first roll can never match it and is never rerolled.
    /// </summary>
    int _lastRoll;
    public int LastRoll { get { return _lastRoll; } set { _lastRoll = value; } }

    /// <summary>
    /// Uses the Button, Image and Outline on this object without null checks, and needs
    /// GameManager.Instance set already.
    /// </summary>
    void Awake ()
    {
        _button = GetComponent<Button>();
        _button.interactable = _interactable;

        _calloutHost = GameManager.Instance.HudCalloutHost;
        _startSprite = gameObject.GetComponent<Image>().sprite;

        _outline = GetComponent<Outline>();
        _outline.enabled = false;

        _scaler = GetComponent<Scaler>();

        Number = 0;
        LastRoll = -1;

        FlipOverride = false;
    }

    void OnDisable()
    {
        if(_callout != null)
        {
            Destroy(_callout.gameObject);
        }
    }

    /// <summary>
    /// Does nothing when the hand holds one item or none. Otherwise it needs WaitingForPlayer or a
    /// special flip situation, selects the die, and rolls only if it is not already rolling and
    /// CompareReady or the special case allows it. Otherwise it just pulses and plays the select
    /// sound, which is silent during Init.
    /// </summary>
    public void OnClicked()
     {
        if (!IsLastHandCardSituation())
        {
            if (GameManager.Instance.State == GameManager.GameState.WaitingForPlayer || IsSpecialFlipSituation())
            {
                OnSelected();
                if (!IsFlipped)
                {
                    if (GameManager.Instance.GameBoard.CompareReady() || IsSpecialFlipSituation())
                    {
                        SoundEffectsController.Play(SoundType.DiceRoll, 1f, 1);
                        IsFlipped = true;
                        if (FlipStarted != null)
                            FlipStarted(this);
                    }
                    else
                    {
                        if (_scaler)
                            _scaler.Pulse();
                        if (GameManager.Instance.State != GameManager.GameState.Init)
                            SoundEffectsController.Play(SoundType.DiceSelect, .5f, 1);
                    }
                }
                else
                {
                    if (_scaler)
                        _scaler.Pulse();
                    if (GameManager.Instance.State != GameManager.GameState.Init)
                        SoundEffectsController.Play(SoundType.DiceSelect, .5f, 1);
                }

            }
        }
    }

    /// <summary>
    /// True when FlipOverride is set, the game is in Init, or the game is comparing and this die is
    /// the selected board pile.
    /// </summary>
    public bool IsSpecialFlipSituation()
    {
        if(FlipOverride || GameManager.Instance.State == GameManager.GameState.Init || (GameManager.Instance.State == GameManager.GameState.Comparing && gameObject == GameManager.Instance.GameBoard.PileSelected))
        {
            return true;
        }
        return false;
    }
    /// <summary>
    /// Also restyles the die as a side effect: grey plus a pulse when the hand has at most one
    /// item, white otherwise.
    /// </summary>
    public bool IsLastHandCardSituation()
    {
        if(GameManager.Instance.GameBoard.Hand.GetCount()<=1)
        {
            GetComponent<Image>().color = Color.grey;
            GetComponent<Scaler>().Pulse();
            return true;
        }
        else
        {
            GetComponent<Image>().color = Color.white;
        }
        return false;
    }

    /// <summary>
    /// A die under a "Board" parent toggles: clicking the selected pile clears it, and any other
    /// click clears all board piles and selects this one. A "Hand" die clears its Pile's selection
    /// first. Dice with another tag only trigger CompareReady.
    /// </summary>
    public void OnSelected()
    {
        if (transform.parent != null)
        {
            if (transform.parent.tag == "Board")
            {
                if (GameManager.Instance.GameBoard.PileSelected == gameObject)
                {
                    GameManager.Instance.GameBoard.ClearBoardSelected();
                }
                else
                {
                    GameManager.Instance.GameBoard.ClearAllBoardPilesSelected();
                    Selected = true;
                    GameManager.Instance.GameBoard.PileSelected = gameObject;
                }
            }
            else if (transform.parent.tag == "Hand")
            {
                transform.parent.gameObject.GetComponent<Pile>().ClearSelected();
                Selected = true;
                GameManager.Instance.GameBoard.HandSelected = gameObject;
            }
            GameManager.Instance.GameBoard.CompareReady();
        }
    }

    /// <summary>
    /// Random.Range with ints excludes 7, so Number is 1 to 6. Matching the previous roll gives
    /// exactly one reroll, which can still repeat the number.
    /// </summary>
    IEnumerator DoFlip()
    {
        Number = UnityEngine.Random.Range(1, 7);
        if(LastRoll == Number)
        {
            Debug.Log("Doing Another Roll Chance!");
            Number = UnityEngine.Random.Range(1, 7);
        }
        Debug.Log("Doing Dice Roll = " + Number);
        LastRoll = Number;
        
        Vector3 startScale = this.transform.localScale;
        Vector3 scale = startScale;
        float startTime = Time.time;
        while (scale.x > 0)
        {
            yield return null;
            float t = (Time.time - startTime);
            // Lerp clamps t, so each half of the flip lasts 0.1 s. For example, after 0.05 s t*10
            // is 0.5 and the width is half; at 0.1 s it is exactly 0 and the loop ends.
            scale.x = Mathf.Lerp(startScale.x, 0, t*10);
            this.transform.localScale = scale;
        }

        // Number 1 to 6 maps to DiceSides indices 0 to 5.
        FlippedSprite = GameManager.Instance.GameBoard.GetComponent<DiceSkin>().DiceSides[Number-1];
        this.gameObject.GetComponent<Image>().sprite = FlippedSprite;
        startTime = Time.time;
        while (scale.x < startScale.x)
        {
            yield return null;
            float t = (Time.time - startTime);
            scale.x = Mathf.Lerp(0, startScale.x, t*10);
            this.transform.localScale = scale;
        }

        yield return new WaitForSeconds(1);

        // Clearing the flag here is what lets a later click roll again.
        IsFlipped = false;

        if (FlipComplete != null)
            FlipComplete(this);
    }

    /// <summary>
    /// Only raises RevealTypeStarted. DoRevealType is public and is not started from here.
    /// </summary>
    public void RevealType()
    {
        if (RevealTypeStarted != null)
            RevealTypeStarted(this);
    }

    /// <summary>
    /// Plays the same squash and expand as a roll without changing the sprite, then creates a "?"
    /// callout for _loot, parented to the die at its position. MoveCalloutTo relies on this callout
    /// existing.
    /// </summary>
    public IEnumerator DoRevealType()
    {
        Vector3 startScale = this.transform.localScale;
        Vector3 scale = startScale;
        float startTime = Time.time;
        while (scale.x > 0)
        {
            yield return null;
            float t = (Time.time - startTime);
            scale.x = Mathf.Lerp(startScale.x, 0, t*10);
            this.transform.localScale = scale;
        }

        startTime = Time.time;
        while (scale.x < startScale.x)
        {
            yield return null;
            float t = (Time.time - startTime);
            scale.x = Mathf.Lerp(0, startScale.x, t*10);
            this.transform.localScale = scale;
        }

        _callout = _calloutHost.Add(_loot);
        _callout.StartSizeZero = false;
        _callout.transform.position = this.transform.position;
        _callout.transform.SetParent(this.transform);
        _callout.Text = "?";
        _callout.Scaler.Pulse();

        yield return new WaitForSeconds(1f);

        if (RevealTypeComplete != null)
            RevealTypeComplete(this);
    }

    public void MoveCalloutTo(Transform calloutTarget)
    {
        StartCoroutine(DoMoveCalloutTo(calloutTarget));
    }

    /// <summary>
    /// Each selection adds another random tilt of up to 20 degrees either way on top of the current
    /// rotation. Deselecting only hides the outline.
    /// </summary>
    public void UpdateSelectedAppearance(bool value)
    {
        if (value)
        {
            transform.Rotate(0f, 0f, UnityEngine.Random.Range(-20f, 20f));
            if(_outline)
                _outline.enabled = true;
        }
        else
        {
            if (_outline)
                _outline.enabled = false;
        }
    }

    /// <summary>
    /// Waits a random 0.5 to 1 s, then yields until the callout's MoveTo finishes. After that it
    /// destroys the callout and raises CalloutMoveComplete.
    /// </summary>
    IEnumerator DoMoveCalloutTo(Transform calloutTarget)
    {
        yield return new WaitForSeconds(UnityEngine.Random.Range(0.5f,1f));

        yield return _callout.MoveTo(calloutTarget, new Vector2(0, 0));
        Destroy(_callout.gameObject);

        if (CalloutMoveComplete != null)
            CalloutMoveComplete(this);
    }

    /// <summary>
    /// Clearing IsFlipped only sets the flag; a roll already running carries on. Stopping the
    /// Fader's colour lerp also resets its tints to white if one was running.
    /// </summary>
    public void Reset()
    {
        Interactable = true;
        IsFlipped = false;
        FlipOverride = false;

        if (_startSprite != null)
        {
            gameObject.GetComponent<Image>().sprite = _startSprite;
        }


        if (GetComponent<Fader>() != null)
        {
            GetComponent<Fader>().StopColorLerp();

        }

        if (GetComponent<Outline>() != null)
        {
                _outline = GetComponent<Outline>();
                _outline.enabled = false;
            
        }

        
    }
}
