using UnityEngine;
using System.Collections;
using UnityEngine.UI;
using UnityEngine.SceneManagement;
using GooglePlayGames;
using UnityEngine.EventSystems;
using System;

/// <summary>
/// The pause menu displayed when the player is in-game (not in tutorial)
/// </summary>
public class PauseMenu : MonoBehaviour
{
    /// <summary>
    /// Raised with true as soon as the menu activates, but with false only after the fade-out ends
    /// and the object is deactivated.
    /// </summary>
    public event Action<bool> OpenChanged;

    /// <summary>
    /// Gets or sets a value indicating whether this <see cref="PauseMenu"/> is open
    /// </summary>
    public bool Open
    {
        get { return gameObject.activeSelf; }

        set
        {
            // Skips repeated sets, so fades and the event fire once per actual change.
            if (Open != value)
            {
                if (value)
                {
                    gameObject.SetActive(true);
                    OpenChanged?.Invoke(true);

                    _modeText.text = GameControl.Instance.GetActiveModeName();

                    EventSystem.current.SetSelectedGameObject(_buttons[_buttons.Length - 1].gameObject);

                    // Only fade in while time is running
                    if(Time.timeScale != 0)
                    {
                        _fader.Fade(Fader.FadeDirection.In, 0.25f);
                        _scaler.Pulse();
                    }
                    else
                    {
                        // With time stopped, the menu appears at full opacity at once.
                        _fader.SetAlpha(1);
                    }
                }
                else
                {
                    // Don't actually unpause if we're re-dealing
                    if(GameManager.Instance.State != GameManager.GameState.WaitingForPlayer)
                    {
                        Time.timeScale = _savedTimeScale;
                    }

                    // Open reads activeSelf, so it stays true until DoClose finishes the fade and
                    // deactivates the object.
                    StartCoroutine(DoClose());
                }
            }
        }
    }

    private Button[] _buttons; // when opening, set last button as selected

    private Fader _fader;
    private Scaler _scaler;
    private Text _modeText;

    private float _savedTimeScale = 1f;

    private void Awake()
    {
        _fader = GetComponentInChildren<Fader>();
        _scaler = GetComponentInChildren<Scaler>();

        _buttons = transform.Find("PauseMenuBackground").GetComponentsInChildren<Button>();
        _modeText = transform.Find("PauseMenuBackground").Find("ModeLabelText").GetComponent<Text>();

        gameObject.SetActive(false);
    }

    private void OnDisable()
    {
        // Every deactivation runs this, including the one at the end of DoClose, so the time scale
        // is restored there whatever the game state.
        Time.timeScale = _savedTimeScale;
    }

    /// <summary>
    /// Opens this instance of the pause menu
    /// </summary>
    public void Show()
    {
        // Show ignores the tutorial and an already open menu. ToggleMenu has no tutorial check.
        if(GameManager.Instance.State != GameManager.GameState.Tutorial && !this.Open)
        {
            Open = true;
        }        
    }

    /// <summary>
    /// Handles when the exit (to start menu) button is clicked
    /// </summary>
    public void OnExitClicked()
    {
        ReturnToMainMenu();
    }

    /// <summary>
    /// Causes the final fade, resets info after game ends, and loads the start menu
    /// </summary>
    public void ReturnToMainMenu()
    {
        StartCoroutine(DoReturnToMainMenu());
    }

    /// <summary>
    /// Runs on this menu's object, so deactivating the menu before the wait ends stops it and the
    /// scene never loads.
    /// </summary>
    private IEnumerator DoReturnToMainMenu()
    {
        if(GameManager.Instance.ScreenFader)
        {
            GameManager.Instance.ScreenFader.FadeTo(Color.white, 0.4f);
        }

        // Session flags are cleared before the scene switch so the next game starts without
        // tutorial or boosts.
        GameControl.Instance.Tutorial = false;
        GameControl.Instance.boostOption1Active = false;
        GameControl.Instance.boostOption2Active = false;
        GameControl.Instance.boostOption3Active = false;

        if (AdManager.Instance)
        {
            AdManager.Instance.AddGamePlayed();
        }

        // The 0.45 s wait outlasts the 0.4 s screen fade. The start menu is taken to sit one build
        // index below the current scene.
        yield return new WaitForSeconds(0.45f);

        // Load the start menu
        SceneManager.LoadScene(SceneManager.GetActiveScene().buildIndex - 1, LoadSceneMode.Single);
    }

    /// <summary>
    /// Closes the pause menu and returns to game
    /// </summary>
    public void OnResumeClicked()
    {
        Open = false;
    }

    private IEnumerator DoClose()
    {
        // Deactivation must wait for the fade, because deactivating stops coroutines running on
        // this object.
        yield return _fader.Fade(Fader.FadeDirection.Out, 0.25f);
        gameObject.SetActive(false);
        OpenChanged?.Invoke(false);
    }

    /// <summary>
    /// Toggles the menu on and off
    /// </summary>
    public void ToggleMenu()
    {
        Open = !Open;
    }
}
