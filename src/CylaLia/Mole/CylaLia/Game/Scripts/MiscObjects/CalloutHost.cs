/*
 * Spawns Callout prefab instances under this UI object and runs short animated sequences with
 * them: coin chips flying to the board's coin icon, bonus icons flying to the flip board, floating
 * text, and loot reveals. Every sequence goes through Create and then Add, so each callout is
 * parented here and given the canvas's world camera before it moves. The public entry points start
 * coroutines on this component, so a sequence stops if this object is disabled. The coin sequence
 * is also the place where earned coins are actually credited.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.UI;

public class CalloutHost : MonoBehaviour
{
    public GameObject Callout;

    private Camera _camera;


    void Awake()
    {
        // The root of this hierarchy must hold a Canvas, because its world camera is handed to
        // every callout in Add.
        _camera = transform.root.GetComponent<Canvas>().worldCamera;
    }

    public Callout Create()
    {
        // The clone is left unparented and has no camera, so callers pass it to Add before using
        // it.
        return Instantiate(Callout).GetComponent<Callout>();
    }

    public void Add(Callout callout)
    {
        RectTransform rectTransform = callout.transform as RectTransform;
        // Passing false for worldPositionStays keeps the prefab's local layout instead of
        // converting its world position into this canvas's space.
        rectTransform.SetParent(transform, false);
        callout.Camera = _camera;
    }

    public Callout Add(Sprite icon, string text = null)
    {
        Callout callout = Create();
        callout.Icon = icon;
        callout.Text = text;
        Add(callout);

        return callout;
    }

    public Callout Add(Loot loot)
    {
        Callout callout = Create();
        callout.SetContent(loot);
        Add(callout);

        return callout;
    }

    public void GiveCoinToBank(Transform source, int amount)
    {
        StartCoroutine(DoGiveCoinToBank(source, amount));
    }

    private IEnumerator DoGiveCoinToBank(Transform sourceTransform, int amount)
    {
        Callout c = Add(Resources.Load<Sprite>("boardgamePack_v2/PNG/Chips/chipWhite"), string.Empty);
        c.transform.position = new Vector3(sourceTransform.position.x, sourceTransform.position.y, sourceTransform.position.z);

        // start the sound effect really fast before the visual callout appears
        SoundEffectsController.Play(SoundType.Coins1, 1f, 1f);

        yield return (c.MoveTo(GameManager.Instance.GameBoard.CoinsIcon.transform, new Vector2(0f, 0f)));

        // debug
        Debug.Log("DONE MOVING!!!");

        // Coins are credited only after MoveTo finishes, so a sequence cut short before arrival
        // adds nothing to the bank or to the per-game total.
        CurrencyManager.Instance.Coins += amount;
        GameManager.Instance.CoinsEarnedThisGame += amount;

        yield return (c.Scaler.Pulse());

        Destroy(c.gameObject, 0.1f);
    }


    public void ShowBigBonusFeedback(Transform source, Color col, string iconPath = "")
    {
        // Only the empty string is replaced by the default chip sprite; a null path is passed on
        // unchanged.
        if(iconPath == string.Empty)
        {
            iconPath = "boardgamePack_v2/PNG/Chips/chipWhite";
        }
        StartCoroutine(DoShowBigBonusFeedback(source, col, iconPath));
    }

    private IEnumerator DoShowBigBonusFeedback(Transform sourceTransform, Color col, string iconPath = "")
    {
        Callout c = Add(Resources.Load<Sprite>(iconPath), string.Empty);
        c.transform.position = new Vector3(sourceTransform.position.x, sourceTransform.position.y, sourceTransform.position.z);
        c.IconColor = col;
        c.GetComponent<Outline>().effectColor = ThemeManager.Instance.BuffColor;

        c.Scaler.Grow(7f, 0.85f);

        // start the sound effect really fast before the visual callout appears
        SoundEffectsController.Play(SoundType.PileBonus, 1f, 1f);

        yield return (c.MoveTo(GameManager.Instance.GameBoard.transform.Find("FlipBoard").transform, new Vector2(0f, 0f)));

        // debug
        Debug.Log("DONE MOVING!!!");

        yield return new WaitForSeconds(0.5f);

        yield return (c.Fader.Fade(Fader.FadeDirection.Out, 0.6f));

        Destroy(c.gameObject, 0.1f);
    }


    public void FloatingMessage(Transform source, string txt = "")
    {
        StartCoroutine(DoFloatingMessage(source, txt));
    }

    private IEnumerator DoFloatingMessage(Transform sourceTrans, string txt = "")
    {
        // The icon is null here, and the icon color is set to clear below, so only the text shows.
        Callout c = Add(null, txt);

        // dumb waypoint
        GameObject g = new GameObject();
        // This temporary target sits 0.45 units above the source, so the message drifts upward. It
        // is destroyed together with the callout after two seconds.
        g.transform.position = new Vector3(sourceTrans.position.x, sourceTrans.position.y + 0.45f, sourceTrans.position.z);

        c.transform.position = new Vector3(sourceTrans.position.x, sourceTrans.position.y, sourceTrans.position.z);

        c.IconColor = Color.clear;
        c.TextColor = ThemeManager.Instance.UIAccentColor;
        c.Size = new Vector2(0.75f, 0.75f);
        c.MoveTo(g.transform, new Vector2(0f, 0f));
        c.Scaler.Pulse();

        yield return new WaitForSeconds(2f);

        Destroy(c.gameObject);
        Destroy(g);
    }



    public Coroutine GiveToPlayer(Loot loot, Transform source = null)
    {
        // Returning the Coroutine lets callers yield on it and wait for the whole reveal to
        // finish.
        Coroutine result = StartCoroutine(DoGiveToPlayer(loot, source));

        return result;
    }

    private IEnumerator DoGiveToPlayer(Loot loot, Transform sourceTransform)
    {
        Callout callout = Add(loot);
        callout.Offset = new Vector2(0f, 1f);

        StatBonus statBonus = loot as StatBonus;

        yield return (callout.GrowUp(sourceTransform));
        yield return (callout.Scaler.Pulse());
        // Only a StatBonus of type From shrinks back toward the source; other loot stays grown
        // after the pulse.
        if ((statBonus != null) && (statBonus.Type == StatBonusType.From))
            yield return (callout.ShrinkDown(sourceTransform));
    }
}
