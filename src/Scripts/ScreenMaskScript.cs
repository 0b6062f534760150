/*
 * Controls a tutorial-style mask made of named child objects, plus an invisible Image on the same
 * object that can block clicks. Awake looks up the children by name, and ToggleMaskPiece shows or
 * hides one of them.
 */
using UnityEngine;
using UnityEngine.UI;

public class ScreenMaskScript : MonoBehaviour {
    Image _invisibleClickBlocker;

    public enum MaskPiece {
        Hand, Deck, Board, Pile1, Top, Bottom
    }

    GameObject _handPiece;
    GameObject _deckPiece;
    GameObject _boardPilePiece;
    GameObject _bottomPiece;

    void Awake() {
        // The Image starts disabled, so clicks pass through until
        // ToggleInvisibleClickBlocker(true) is called.
        _invisibleClickBlocker = GetComponent<Image>();
        ToggleInvisibleClickBlocker( false );

        // Each child must exist under these exact names, because Find returns null and the
        // .gameObject access would throw.
        _handPiece =  transform.Find("HandMask").gameObject;
        _deckPiece =  transform.Find("DeckMask").gameObject;
        _boardPilePiece =  transform.Find("BoardPile1Mask").gameObject;
        _bottomPiece =  transform.Find("BottomBorderMask").gameObject;
    }

    public void ToggleMaskPiece(MaskPiece mp, bool value) {
        // Only Hand, Deck, Pile1 and Bottom are matched to a child; any other value leaves every
        // piece unchanged.
        switch (mp) {
            case MaskPiece.Hand:
                _handPiece.SetActive( value );
                break;
            case MaskPiece.Deck:
                _deckPiece.SetActive( value );
                break;
            case MaskPiece.Pile1:
                _boardPilePiece.SetActive( value );
                break;
            case MaskPiece.Bottom:
                _bottomPiece.SetActive( value );
                break;
        }
    }

    public void ToggleInvisibleClickBlocker( bool value ) {
        _invisibleClickBlocker.enabled = value;
    }
}
