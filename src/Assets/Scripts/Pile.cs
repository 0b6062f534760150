/*
 * Holds one board or hand stack of FlipCard objects, lays them out with optional offsets, and
 * shows the stack's bonus icon. Cards is kept in bottom-to-top order: OrganizeStack drops entries
 * that were destroyed or reparented, positions each card from the first card's position, and then
 * RefreshSiblingIndexes reorders the children so the last card draws on top. The bonus image is
 * revealed in Awake, then shown as a question mark from Start until RevealBonusType or
 * DoPileComplete shows it again. DoPileComplete applies the bonus through the shared game board
 * and reports whether a final card sweep is needed.
 */
using UnityEngine;
using System.Collections.Generic;
using UnityEngine.UI;

/// <summary>
/// A pile is an array of cards. There is one on the board for each sequence
/// </summary>
[RequireComponent(typeof(Image))]
public class Pile : MonoBehaviour
{
    /// <summary>
    /// Order matters: index 0 is the bottom card that anchors the layout, and the last entry is
    /// what GetTopCard returns.
    /// </summary>
    public List<FlipCard> Cards;            // The cards in the pile

    public bool VerticalStack;              // Whether to offset cards so the top `cards.Count` cards are visible
    public bool HorizontalStack;            // Whether to offset cards so the right `cards.Count` cards are visible
    public float xOffset = 0.1f;            // How many cards to the right to offset (automatically orients itself to face right direction)
    public float yOffset = -0.1f;           // How many cards to the down to offset (automatically orients itself to face down direction)

    public enum PileBonusType { None, ScoreX2, CoinsSmall, CoinsBig, ExtraCard, StaticPointsSmall, StaticPointsBig }
    public PileBonusType PileBonus;

    private Image _pileBonusImage;
    private Image _pileBonusIconImage;
    private Image _starIcon;

    public int GetCount()
    {
        // Null-safe count, unlike the other members, which assume Cards was created in Awake.
        return Cards != null ? Cards.Count : 0;
    }

    public void AddCard(FlipCard fcard)
    {
        Cards.Add(fcard);
    }

    /// <summary>
    /// Organizes all cards depending on this pile's stack settings (eg. vertical, horizondal)
    /// </summary>
    public void OrganizeStack()
    {
        // Drops cards destroyed since they were added; Unity's overloaded null check makes
        // destroyed objects compare equal to null.
        Cards.RemoveAll(item => item == null);

        for(int i = 0; i < Cards.Count; i++)
        {
            // A card moved under another parent no longer belongs here; i is stepped back after
            // RemoveAt so the element shifted into slot i is still checked.
            if(Cards[i].transform.parent != this.transform)
            {
                Cards.RemoveAt(i);
                i--;
            }
        }

        if(Cards.Count > 0 && Cards[0] != null)
        {
            // The first card is snapped to the pile's own position so every other offset is
            // measured from it.
            Cards[0].transform.position = this.transform.position;
        }

        for (int i = 0; i < Cards.Count; i++)
        {
            // Index 0 maps back to the first card's own position, so it stays at the pile origin.
            Cards[i].transform.position = GetOrganizedPositionOfCardAtIndex(i);
        }

        // Done last so the draw order matches the final list order.
        RefreshSiblingIndexes();
    }

    /// <summary>
    /// Gets the offset position for a card according to the position/index in the stack
    /// </summary>
    public Vector3 GetOrganizedPositionOfCardAtIndex(int cardIndex)
    {
        // With both stacks on and the default offsets, index 3 lands 0.3 right of and 0.3 below
        // the first card, at the same z.
        float x = xOffset;
        float y = yOffset;

        if(!HorizontalStack)
        {
            x = 0;
        }

        if(!VerticalStack)
        {
            y = 0;
        }

        // Reads Cards[0], so the pile must hold at least one card before this is called.
        return new Vector3(Cards[0].transform.position.x + cardIndex * x, Cards[0].transform.position.y + cardIndex * y, Cards[0].transform.position.z);
    }

    public Vector2 GetOffsetVector2FromPileAtIndex(int cardIndex)
    {
        // Negative indexes yield no offset instead of a reversed one.
        if(cardIndex < 0)
        {
            return new Vector2(0, 0);
        }

        float x = xOffset;
        float y = yOffset;

        if (!HorizontalStack)
        {
            x = 0;
        }

        if (!VerticalStack)
        {
            y = 0;
        }

        // Unlike GetOrganizedPositionOfCardAtIndex this is relative to the pile and never reads
        // Cards, so it works on an empty pile; index 2 with both stacks gives (0.2, -0.2).
        return new Vector2(cardIndex * x, cardIndex * y);
    }

    /// <summary>
    /// Returns if this pile has run out of cards
    /// </summary>
    public bool IsPileComplete()
    {
        if (Cards.Count > 0)
        {
            return false;
        }
        return true;
    }

    /// <summary>
    /// Gets the uppermost card of the pile
    /// </summary>
    public FlipCard GetTopCard()
    {
        if (Cards.Count > 0)
        {
            // The last list entry is the top card, matching the sibling order set by
            // RefreshSiblingIndexes.
            return Cards[Cards.Count - 1];
        }
        else
        {
            Debug.Log("Can't get top card of pile, Count is: " + Cards.Count);
        }
        // An empty pile gives null, so callers must check for it.
        return null;
    }

    public void HideBonusType()
    {
        // Shows a grey question mark so the bonus stays unknown until revealed.
        _pileBonusIconImage.color = Color.white;
        _pileBonusImage.color = new Color(0.7f, 0.7f, 0.7f);
        _pileBonusIconImage.sprite = Resources.Load<Sprite>("icons/Question_Mark");
    }

    public void MarkMissed()
    {
        // Greys the background without changing the icon, unlike HideBonusType.
        _pileBonusImage.color = new Color(0.7f, 0.7f, 0.7f);
    }

    public void RevealBonusType(bool isCompleted = false)
    {
        _pileBonusIconImage.color = Color.white;
        // Each bonus type picks a theme colour and icon; both coin sizes share the same look, and
        // None still shows the extra point icon.
        switch (PileBonus)
        {
            case PileBonusType.None:
                _pileBonusImage.color = ThemeManager.Instance.UIAccentColor;
                _pileBonusIconImage.sprite = Resources.Load<Sprite>("icons/extra_point_512");
                break;
            case PileBonusType.ScoreX2:
                _pileBonusImage.color = ThemeManager.Instance.BuffColor;
                _pileBonusIconImage.sprite = Resources.Load<Sprite>("icons/2X_icon_512");
                break;
            case PileBonusType.CoinsSmall:
                _pileBonusImage.color = ThemeManager.Instance.CoinColor;
                _pileBonusIconImage.sprite = Resources.Load<Sprite>("icons/coin_icon_512");
                break;
            case PileBonusType.CoinsBig:
                _pileBonusImage.color = ThemeManager.Instance.CoinColor;
                _pileBonusIconImage.sprite = Resources.Load<Sprite>("icons/coin_icon_512");
                break;
            case PileBonusType.ExtraCard:
                _pileBonusImage.color = ThemeManager.Instance.BuffColor;
                _pileBonusIconImage.sprite = Resources.Load<Sprite>("icons/extra_card_512");
                break;
            case PileBonusType.StaticPointsSmall:
                _pileBonusImage.color = ThemeManager.Instance.BuffColor;
                _pileBonusIconImage.sprite = Resources.Load<Sprite>("icons/bonus_small_icon_512");
                break;
            case PileBonusType.StaticPointsBig:
                _pileBonusImage.color = ThemeManager.Instance.BuffColor;
                _pileBonusIconImage.sprite = Resources.Load<Sprite>("icons/bonus_big_icon_512");
                break;
            default:
                break;
        }

        if (!isCompleted)
        {
            // An uncompleted pile keeps the bonus colour at 35 percent opacity; only a completed
            // pile shows it fully.
            _pileBonusImage.color = new Color(_pileBonusImage.color.r, _pileBonusImage.color.g, _pileBonusImage.color.b, 0.35f);
        }
        _pileBonusIconImage.GetComponent<Scaler>().Pulse();
    }

    private void Awake()
    {
        Cards = new List<FlipCard>();
        // PileBonus is reset here, so a value set in the Inspector is overwritten when the object
        // wakes.
        PileBonus = PileBonusType.None;
        _pileBonusImage = transform.Find("BonusImage").GetComponent<Image>();
        _pileBonusIconImage = transform.Find("BonusImage").Find("Icon").GetComponent<Image>();
        _starIcon = transform.Find("StarIcon").GetComponent<Image>();
        // Reveals once during setup; Start then replaces it with the hidden question mark.
        RevealBonusType();
    }

    private void Start()
    {
        HideBonusType();
        // The star stays hidden until ChangeIcon is called.
        _starIcon.enabled = false;
    }

    public void ChangeIcon(string iconResourcePath)
    {
        _starIcon.enabled = true;
        _starIcon.sprite = Resources.Load<Sprite>(iconResourcePath);
        _starIcon.GetComponent<Scaler>().Pulse();
    }

    /// <summary>
    /// Triggers the bonus and returns true if the bonus needed one last card sweep
    /// </summary>
    public bool DoPileComplete()
    {
        // Completion shows the bonus at full opacity, swaps the star icon and tints the pile
        // background.
        RevealBonusType(true);
        ChangeIcon("icons/menu_rate");
        GetComponent<Image>().color = new Color(94 / 255f, 207 / 255f, 255 / 255f, 74 / 255f);
        // A true result asks the caller for one more card sweep: the double score, both coin and
        // the extra card bonuses return true, while static point bonuses only add to the points
        // held and return false.
        switch (PileBonus) // this needs to be set to false or true if you want a final card sweep
        {
            case PileBonusType.None:
                break;
            case PileBonusType.ScoreX2:
                Debug.Log("X2! total added " + GameManager.Instance.GameBoard.GetPointsPayoutIfCashedInNow(false, true) + " static: " + GameManager.Instance.GameBoard.BonusStaticPointsInHolding);
                GameManager.Instance.GameBoard.ChangeBannerText(string.Format(I2.Loc.ScriptLocalization.Get("Point Multiplier Description"), ColorUtility.ToHtmlStringRGBA(ThemeManager.Instance.CoinColor), GameManager.Instance.GameBoard.GetPointsEarnedString()));
                GameManager.Instance.GameBoard.GameCalloutHost.ShowBigBonusFeedback(this.gameObject.transform, Color.white, "icons/2X_icon_512");
                GameManager.Instance.GameBoard.AddBonusStaticPointsInHolding(GameManager.Instance.GameBoard.GetPointsPayoutIfCashedInNow(false));
                return true;
            case PileBonusType.CoinsSmall:
                GameManager.Instance.GameBoard.GameCalloutHost.GiveCoinToBank(this.gameObject.transform, 5);
                GameManager.Instance.GameBoard.GameCalloutHost.ShowBigBonusFeedback(this.gameObject.transform, Color.white, string.Empty);
                GameManager.Instance.GameBoard.ChangeBannerText(string.Format(I2.Loc.ScriptLocalization.Get("Add Coins Description"), ColorUtility.ToHtmlStringRGBA(ThemeManager.Instance.CoinColor), 5));
                return true;
            case PileBonusType.CoinsBig:
                GameManager.Instance.GameBoard.GameCalloutHost.GiveCoinToBank(this.gameObject.transform, 10);
                GameManager.Instance.GameBoard.GameCalloutHost.ShowBigBonusFeedback(this.gameObject.transform, Color.white, string.Empty);
                GameManager.Instance.GameBoard.ChangeBannerText(string.Format(I2.Loc.ScriptLocalization.Get("Add Coins Description"), ColorUtility.ToHtmlStringRGBA(ThemeManager.Instance.CoinColor), 10));
                return true;
            case PileBonusType.ExtraCard:
                // The extra card is granted by discarding and then drawing through the game board,
                // in that order.
                GameManager.Instance.GameBoard.DiscardAndClear();
                GameManager.Instance.GameBoard.DrawCard();
                GameManager.Instance.GameBoard.GameCalloutHost.ShowBigBonusFeedback(this.gameObject.transform, Color.white, "icons/extra_card_512");
                GameManager.Instance.GameBoard.ChangeBannerText(string.Format(I2.Loc.ScriptLocalization.Get("Extra Card Bonus Description"), ColorUtility.ToHtmlStringRGBA(ThemeManager.Instance.CoinColor)));
                return true;
            case PileBonusType.StaticPointsSmall:
                GameManager.Instance.GameBoard.AddBonusStaticPointsInHolding(25);
                return false;
            case PileBonusType.StaticPointsBig:
                GameManager.Instance.GameBoard.AddBonusStaticPointsInHolding(50);
                return false;
            default:
                return false;
        }
        return false;
    }

    /// <summary>
    /// Clears the selected card for player selection
    /// </summary>
    public void ClearSelected()
    {
        for (int i = 0; i < Cards.Count; i++)
        {
            Cards[i].Selected = false;
        }

        // The pile's tag decides which board selection slot is cleared; a pile tagged neither way
        // only deselects its cards.
        if (this.gameObject.tag == "Board")
        {
            GameManager.Instance.GameBoard.PileSelected = null;
        }
        else if (this.gameObject.tag == "Hand")
        {
            GameManager.Instance.GameBoard.HandSelected = null;
        }
    }

    /// <summary>
    /// Sorts the displayed cards so that the top card is actually the last in the list of children
    /// </summary>
    public void RefreshSiblingIndexes()
    {
        // Children 0 and 1 are reserved for the bonus image and star icon so they render beneath
        // every card; card i goes to sibling i + 2, so the third card goes to index 4.
        _pileBonusImage.transform.SetSiblingIndex(0);
        _starIcon.transform.SetSiblingIndex(1);
        for(int i =0; i < Cards.Count; i ++)
        {
            Cards[i].transform.SetSiblingIndex(i + 2);
        }
    }
}
