/*
 * Drives one collection button for a Customizer asset. It shows either a locked placeholder or the
 * item's card back and portrait, and when unlocked it applies the item to ThemeManager on press.
 * Lock state is set with SetLockStatus but only appears after UpdateAppearance runs, which Start
 * does once. Outlines mark the selection; in the main menu, selecting a button first clears the
 * outlines on every button in the same list, so only one stays highlighted.
 */
using UnityEngine;
using UnityEngine.UI;
using I2.Loc;

public class CustomizeButton : MonoBehaviour {

	public Customizer CustomizerAsset;

	private Image _background;
	private Image _background2;
	private Image _icon;
	private Image _costIcon;
	private Text _costText;
	private Outline _outline;
	private Outline _outlineNamePanel;
	private Text _nameText;
	private Image _portrait;
	
	private bool _locked = true;

	void Awake()
	{
        // Every child looked up here must exist under exactly these names; otherwise Find returns
        // null and the GetComponent call on it throws.
        _background = transform.Find("BackgroundImage").GetComponent<Image>();
        _background2 = transform.Find("BackgroundImage_2").GetComponent<Image>();
        _icon = transform.Find("CardBack").GetComponent<Image>();
        _costIcon = transform.Find("NamePanel").Find("CostIcon").GetComponent<Image>();
        _costText = transform.Find("NamePanel").Find("CostIcon").transform.Find("CostText").GetComponent<Text>();
        _outline = transform.Find("CardBack").GetComponent<Outline>();
        _outlineNamePanel = transform.Find("NamePanel").GetComponent<Outline>();
        _nameText = transform.Find("NamePanel").Find("NameText").GetComponent<Text>();
        _portrait = transform.Find("Portrait").GetComponent<Image>();
	}


    /// <summary>
    /// Start is called just before any of the Update methods is called the
    /// first time.
    /// </summary>
    void Start()
    {
        UpdateAppearance();
    }

    public void UpdateAppearance()
    {
		// Both outlines are cleared on every refresh, and SetSelected or ToggleOutline turns them
		// back on.
		_outline.enabled = false;
		_outlineNamePanel.enabled = false;

        if (CustomizerAsset != null)
        {
            string name = I2.Loc.ScriptLocalization.Get(CustomizerAsset.NameKey);

            _nameText.text = name;
            _background.sprite = CustomizerAsset.BackgroundIcon;

            _background2.sprite = CustomizerAsset.BackgroundIcon;

            // Both background images are hidden whether or not the item is locked.
            _background.gameObject.SetActive(false);
            _background2.gameObject.SetActive(false);

            if (CustomizerAsset.PortraitThumbnail != null)
            {
                _portrait.gameObject.SetActive(true);
                _portrait.sprite = CustomizerAsset.PortraitThumbnail;
            }
            else
            {
                _portrait.gameObject.SetActive(false);
            }

            if (_locked)
            {
                _costText.text = string.Empty;
                _costIcon.gameObject.SetActive(false);

                // A locked item shows a numbered page instead of its name, so ItemID 0 shows as
                // page 1.
                _nameText.text = string.Format(I2.Loc.ScriptLocalization.Get("Page"), CustomizerAsset.ItemID + 1);

                GetComponent<Image>().sprite = Resources.Load<Sprite>("Portraits/Thumbnails/Locked_Door_Thumb");

                _portrait.gameObject.SetActive(false);

                // The card back area takes whatever sprite the cost icon currently holds.
                _icon.sprite = _costIcon.sprite;
            }
            else
            {
                _costText.text = string.Empty;
                _costIcon.gameObject.SetActive(false);

                GetComponent<Image>().sprite = Resources.Load<Sprite>("Cross9SliceSilver");

                _icon.sprite = CustomizerAsset.CardBack;
            }

            _costIcon.enabled = _locked;
        }
    }

    public void SetLockStatus(int value)
	{
		// Any value other than 1 locks the button. The display does not change until
		// UpdateAppearance is called.
		if(value == 1)
		{
			_locked = false;
		}
		else
		{
			_locked = true;
		}
	}
	
	public void HandleCustomize()
	{
		if(!_locked)
		{
			SetAsSelectedOption();
			SaveLoadManager.Save(GameControl.Instance.SaveSlotIndex);
			SoundEffectsController.Play(SoundType.TurnPage, SettingsMenu.SfxVolume * 0.7f, UnityEngine.Random.Range(0.82f, 1.01f));
		}
		

		// The pulse plays even when the button is locked, giving feedback without applying the
		// item.
		_icon.GetComponent<Scaler>().Pulse();		
		
	}

    public void SetAsSelectedOption()
    {

		ThemeManager.Instance.ThemeSurface = CustomizerAsset.BackgroundTexture;
		ThemeManager.Instance.CardBack = CustomizerAsset.CardBack;
		// ColorList must hold at least two entries. The first color also becomes the accent and
		// outline color, and the second becomes the disabled color.
		ThemeManager.Instance.ColorList[0] = CustomizerAsset.ColorValue1;
		ThemeManager.Instance.ColorList[1] = CustomizerAsset.ColorValue2;
		ThemeManager.Instance.Portrait = CustomizerAsset.PortraitTexture;
		
		ThemeManager.Instance.UIAccentColor = CustomizerAsset.ColorValue1;
		ThemeManager.Instance.OutlineColor = CustomizerAsset.ColorValue1;
		ThemeManager.Instance.DisabledColor = CustomizerAsset.ColorValue2;
		
		ThemeManager.Instance.ThemeID = CustomizerAsset.ItemID;
		
		ThemeManager.Instance.SpecialEffect = CustomizerAsset.SpecialEffect;
		
		ThemeManager.Instance.RefreshTheme();	

        // Handle Scene labels.
        if (GameObject.Find("CollectionInfoText"))
        {
            // The progress count comes from CurrencyManager's UnlockedThemes, which changes only
            // when its recount method runs.
            GameObject.Find("CollectionInfoText").GetComponent<Text>().text = string.Empty + I2.Loc.ScriptLocalization.Get(CustomizerAsset.NameKey) + " - " + CurrencyManager.Instance.GetCollectionProgressString(); ;
        }

        // Handle multiple customizers in the same scene
        ToggleOutline(true);
    }

    // Used when one button in a list is selected
    public void ToggleOutline(bool value)
    {
        // We only toggle the outline in the main menu as that is the
        // only place the player is allowed to change the current selection.
        if (UnityEngine.SceneManagement.SceneManager.GetActiveScene().name == "MainMenu")
        {
            // Find all the other customizers in the collections list and de-select if found.
            if (GameObject.Find("CollectionPanel"))
            {
                string listName = "CollectionPanel";

                if (CustomizerAsset.Type == CustomizeType.Pattern)
                {
                    // I know it's hard-coded but there's only two Customizable Buttons:
                    // board patterns and portrait patterns. 
                    listName = "ScrollList_Pattern";

                    if(value)
                    {
                        // Only pattern items record their ItemID as the active pattern, and only
                        // when they are being selected.
                        CurrencyManager.Instance.ActivePattern = CustomizerAsset.ItemID;
                    }
                }

                // The list object must exist whenever CollectionPanel does. Every Outline under
                // it, including this button's own, is turned off before SetSelected re-enables
                // this one.
                Outline[] buttons = GameObject.Find(listName).GetComponentsInChildren<UnityEngine.UI.Outline>();

                for (int i = 0; i < buttons.Length; i++)
                {
                    buttons[i].enabled = (false);
                }
            }

            SetSelected(value);
        }
    }

    public void SetSelected(bool value)
    {
        // Unity's bool check on objects skips outlines that were never found or have since been
        // destroyed.
        if (_outline)
        {
            _outline.enabled = value;
        }

        if (_outlineNamePanel)
        {
            _outlineNamePanel.enabled = value;
        }
    }
}
