/*
 * Shows or hides the GameObject it sits on by setting its active state.
 */
using UnityEngine;
using UnityEngine.UI;

public class ShowHideScript : MonoBehaviour
{
    public void Show() {
        gameObject.SetActive( true );
    }

    public void Hide() {
        gameObject.SetActive( false );
    }
}
