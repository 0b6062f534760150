/*
 * A UI card component that handles clicks on board piles or the hand, animates a flip by squashing
 * its x scale to zero, swapping the sprite and expanding back, and glides toward pile slots. The
 * flip animation starts only when IsFlipped changes from false to true, and SetAppearance then
 * fills the number and rank or boost labels using theme colors. The flip, reveal, callout-move and
 * move coroutines raise FlipComplete, RevealTypeComplete, CalloutMoveComplete and MoveComplete
 * when they finish, so listeners can chain the next step. Selection is mirrored into the
 * GameBoard's PileSelected and HandSelected, and the callout made by DoRevealType is later
 * destroyed by DoMoveCalloutTo or OnDisable.
 */
using I2.Loc;
using System.Collections;
using UnityEngine;
using UnityEngine.UI;

public class FlipCard : MonoBehaviour
{
	private Loot _loot;
	private int _number;
	private bool _isFlipped;
	private bool _selected;
	private Button _button;
	private Outline _outline;
	private Scaler _scaler;
	public Vector2 Offset = new Vector2(0, 0);
	/// <summary>
	/// Kept apart from the button so a value set before Awake is still applied to the Button there.
	/// </summary>
	private bool _interactable;
	private CalloutHost _calloutHost;
	private Callout _callout;

	public Loot Loot
	{
		get
		{
			return _loot;
		}

		set
		{
			_loot = value;
		}
	}

	public int Number
	{
		get
		{
			return _number;
		}

		set
		{
			_number = value;
		}
	}

	public bool IsFlipped
	{
		get
		{
			return _isFlipped;
		}

		set
		{	
			// Setting true twice does not restart the flip; setting false only clears the flag and
			// plays no animation, so the face-down look must come from SetAppearance or Reset.
			if ( _isFlipped != value )
			{
				_isFlipped = value;

				if ( _isFlipped )
				{
					StartCoroutine( DoFlip() );
				}
			}
		}
	}

	public bool Selected
	{
		get
		{
			return _selected;
		}

		set
		{
			_selected = value;
			UpdateSelectedAppearance( _selected );
		}
	}
		
	/// <summary>
	/// Holds the running DoMoveTo so the next MoveTo can stop it first; otherwise two moves would
	/// fight over transform.position.
	/// </summary>
	private Coroutine _coroutine;

	public event System.Action<FlipCard>	FlipStarted;
	public event System.Action<FlipCard>	FlipComplete;

	public event System.Action<FlipCard>	CalloutMoveComplete;

	public event System.Action<FlipCard>	RevealTypeStarted;
	public event System.Action<FlipCard>	RevealTypeComplete;

	public event System.Action<FlipCard>	MoveComplete;

	public Image Icon;
	private Text _centerText;
	private Text _upperLeftText;

	public bool Interactable
	{
		get
		{
			return _interactable;
		}

		set
		{
			_interactable = value;
			if( _button != null ) { _button.interactable = _interactable; }
		}
	}

	public BoostType Boost = BoostType.None;
	public enum BoostType : byte
	{
		None,
		Bomb,
		Guardian,
		BirdOfParadise
	}
	public Sprite FlippedSprite;
	public Sprite IconSprite;
	public Sprite BackSprite;
	public bool FlipOverride = false;

	public void Awake()
	{

		// Exact float comparison, so only a true 3:4 screen such as 768x1024 (0.75) gets the
		// 350x400 card size; nearby ratios keep the prefab size.
		if ((float)Screen.width / (float)Screen.height == 3f / 4f)
        {
			GetComponent<RectTransform>().sizeDelta = new Vector2(350, 400);
        }
			
		_button = GetComponent<Button>();
		_button.interactable = _interactable;
		_calloutHost = GameManager.Instance.HudCalloutHost;
		// Captures the back sprite as configured so SetAppearance and Reset can restore it after
		// DoFlip swaps in FlippedSprite.
		BackSprite = gameObject.GetComponent<Image>().sprite;
		_outline = GetComponent<Outline>();
		_outline.enabled = false;
		_scaler = GetComponent<Scaler>();
		// Children named CenterText and UpperLeftText are required here; Portrait is optional and
		// Icon stays unset when it is absent.
		_centerText = transform.Find("CenterText").GetComponent<Text>();
		_upperLeftText = transform.Find("UpperLeftText").GetComponent<Text>();

		if (transform.Find("Portrait"))
		{
			Icon = transform.Find("Portrait").GetComponent<Image>();
		}

		if ( Icon ) { Icon.enabled = false; }
		if ( _centerText ) { _centerText.enabled = false; }
		if(_upperLeftText) { _upperLeftText.enabled = false; }

		Number = 0;
		FlipOverride = false;
		_coroutine = null;
		Boost = BoostType.None;
	}

	void OnDisable()
	{
		if ( _callout != null )
		{
			Destroy( _callout.gameObject );
		}
	}

	public void SetAppearance()
	{
		// Both labels start with the number; the corner label is overwritten below for face values
		// and boosts.
		_centerText.text = ""+Number;
		_upperLeftText.text = ""+Number;

		_upperLeftText.color = ThemeManager.Instance.CardTextColor;
		_centerText.color = ThemeManager.Instance.CardTextColor;
		_outline.effectColor = ThemeManager.Instance.OutlineColor;
		if ( Icon ) { Icon.color = ThemeManager.Instance.CardIconBasicColor; }


		// Values 11 to 14 put a localized term in the corner, and 15 also switches to the special
		// color; for example, Number 12 shows "12" in the center and the localized "Q" term in the
		// corner.
		switch ( Number )
		{
		case 2:  _upperLeftText.text = "2";  break;
		case 11:  _upperLeftText.text = ScriptLocalization.Get("J");  break;
		case 12:  _upperLeftText.text = ScriptLocalization.Get("Q");  break;
		case 13:  _upperLeftText.text = ScriptLocalization.Get("K");  break;
		case 14:  _upperLeftText.text = ScriptLocalization.Get("A");  break;
		case 15:  
				_upperLeftText.text = ScriptLocalization.Get("D");  
				_upperLeftText.color = ThemeManager.Instance.CardSpecialColor;
				_centerText.color = ThemeManager.Instance.CardSpecialColor;
				if ( Icon ) { Icon.color = Color.white; }
				// The special outline color applies only face up, because the outline otherwise
				// shows selection on a face-down card.
				if(IsFlipped) { _outline.effectColor = ThemeManager.Instance.CardSpecialColor; }
				break;
		}

		// Runs after the rank switch, so a boost replaces any rank term in the corner, but only
		// while the card is face up.
		if(IsFlipped && Boost != BoostType.None)
		{
			_outline.effectColor = ThemeManager.Instance.CardSpecialColor;
			_upperLeftText.color = ThemeManager.Instance.CardSpecialColor;
			_centerText.color = ThemeManager.Instance.CardSpecialColor;
			if ( Icon ) { Icon.color = Color.white; }
			switch (Boost)
			{
				case BoostType.Bomb:  
					_upperLeftText.text = ScriptLocalization.Get("B");
					break;
				case BoostType.Guardian:  
					_upperLeftText.text = ScriptLocalization.Get("G");
					break;
				case BoostType.BirdOfParadise:  
					_upperLeftText.text = ScriptLocalization.Get("P");
					break;
			}
		}


		if ( Icon )
		{
			Icon.sprite = IconSprite;
		}

		if ( IsFlipped )
		{   
			_centerText.enabled = true;
			_upperLeftText.enabled = true;

			// Icon.sprite was just set from IconSprite, so a null IconSprite keeps the portrait
			// hidden.
			if( Icon != null && Icon.sprite != null )
			{
				Icon.enabled = true;
			}
			else if ( Icon )
			{
				Icon.enabled = false;
			}
		}
		else
		{
			// The face-up branch sets no sprite because DoFlip assigns FlippedSprite before
			// calling this method.
			gameObject.GetComponent<Image>().sprite = BackSprite;

			_centerText.enabled = false;
			_upperLeftText.enabled = false;
			if ( Icon ) { Icon.enabled = false; }
		}
	}

	public void OnClicked()
	{
		// On a Board pile only the top card reacts; cards under other parents skip this check.
		if(transform.parent.tag == "Board" && 
			transform.parent.GetComponent<Pile>().GetTopCard() !=  this)
			{
				//not clickable, only top card on pile is clickable
				return;
			}
		if ( GameManager.Instance.State == GameManager.GameState.WaitingForPlayer || IsSpecialFlipSituation() )
		{
			OnSelected();

			if ( !IsFlipped )
			{
				// A face-down card flips only when a compare is ready or the situation is special;
				// otherwise it falls through to the pulse and swipe sound as plain click feedback.
				if ( GameManager.Instance.GameBoard.CompareReady() || IsSpecialFlipSituation() )
				{
					if ( GameManager.Instance.State != GameManager.GameState.Tutorial )
					{
						SoundEffectsController.PlayRandomCardFlipSound();
					}

					// The setter starts DoFlip, so FlipStarted fires right away, before the
					// animation finishes.
					IsFlipped = true;

					if ( FlipStarted != null )
					{
						FlipStarted(this);
					}
					return;
				}
			}

			if ( _scaler )
			{
				_scaler.Pulse();
			}

			if ( GameManager.Instance.State != GameManager.GameState.Tutorial )
			{
				SoundEffectsController.Play  ( SoundType.Swipe, 0.5f, UnityEngine.Random.Range( 0.85f, 1.05f ) );
			}
		}
	}

	public bool IsSpecialFlipSituation()
	{
		// True when a flip is forced, during the tutorial, or while comparing if this card is the
		// selected board pile, which lets clicks through outside WaitingForPlayer.
		if ( FlipOverride || 
			GameManager.Instance.State == GameManager.GameState.Tutorial || 
			( GameManager.Instance.State == GameManager.GameState.Comparing && gameObject == GameManager.Instance.GameBoard.PileSelected ) )
		{
			return true;
		}
		return false;
	}

	public void OnSelected()
	{
		//make sure I have a parent container.
		if(transform.parent != null) {			
			//determine if on board or in hand. then determine the click behavior.
			if(transform.parent.tag == "Board") {
				// Clicking the already selected card clears the selection; any other card first
				// clears the rest so only one board pile is selected.
				if(GameManager.Instance.GameBoard.PileSelected == gameObject) {
					GameManager.Instance.GameBoard.ClearBoardSelected();
				}
				else {
					//first clear other board selections
					GameManager.Instance.GameBoard.ClearAllBoardPilesSelected();

					Selected = true;
					GameManager.Instance.GameBoard.PileSelected = gameObject;

					// The tutorial banner advances only at stage 3 for board picks and stage 2 for
					// hand picks.
					if( GameControl.Instance && GameControl.Instance.Tutorial && GameManager.Instance.TutorialStage == 3)
					{
						GameManager.Instance.TutorialBannerButtonHandler(true);
					}
				}
			} //end if in Board
			else if(transform.parent.tag == "Hand") {
				if(GameManager.Instance.GameBoard.HandSelected == gameObject) {
					GameManager.Instance.GameBoard.Hand.ClearSelected();
				}
				else {
					//first clear other selections in the hand
					transform.parent.gameObject.GetComponent<Pile>().ClearSelected();

					Selected = true;
					GameManager.Instance.GameBoard.HandSelected = gameObject;

					if( GameControl.Instance && GameControl.Instance.Tutorial && GameManager.Instance.TutorialStage == 2)
					{
						GameManager.Instance.TutorialBannerButtonHandler(true);
					}
				}
			}
			//last thing to do is see if something is not null for compare.
			GameManager.Instance.GameBoard.CompareReady();
		}
	}

	/// <summary>
	/// Lerp clamps its factor, so with t*10 each half ends after about 0.1 seconds; for a start x
	/// scale of 1, scale.x is 0.5 at 0.05 seconds and 0 at 0.1.
	/// </summary>
	IEnumerator DoFlip()
	{
		Vector3 startScale = transform.localScale;
		Vector3 scale = startScale;
		
		float startTime = Time.time;
		
		while ( scale.x > 0 )
		{
			yield return null;
			
			float t = Time.time - startTime;
			scale.x = Mathf.Lerp( startScale.x, 0, t*10 );
			transform.localScale = scale;
		}

		// The sprite swap happens at zero width, so the face change is hidden mid-flip.
		GetComponent<Image>().sprite = FlippedSprite;
		SetAppearance();
		
		startTime = Time.time;
		
		while ( scale.x < startScale.x )
		{
			yield return null;
			
			float t = Time.time - startTime;
			scale.x = Mathf.Lerp( 0, startScale.x, t*10 );
			transform.localScale = scale;
		}

		if ( Number > 14 )
		{
			SoundEffectsController.Play( SoundType.Joker, 1, 1 );
		}
		// The one-second pause before FlipComplete gives the player time to see the face before
		// listeners continue.
		yield return new WaitForSeconds(1f);

		if ( FlipComplete != null )
		{
			FlipComplete(this);
		}
	}

	/// <summary>
	/// Only raises RevealTypeStarted; DoRevealType is not started here and has to be started
	/// separately.
	/// </summary>
	public void RevealType()
	{
		if ( RevealTypeStarted != null )
		{
			RevealTypeStarted(this);
		}
	}

	/// <summary>
	/// Plays the same squash-and-expand as DoFlip with no sprite change, then attaches a "?"
	/// callout for _loot to the card.
	/// </summary>
	public IEnumerator DoRevealType()
	{
		Vector3 startScale = transform.localScale;
		Vector3 scale = startScale;

		float startTime = Time.time;
		
		while ( scale.x > 0 )
		{
			yield return null;
			
			float t = Time.time - startTime;
			scale.x = Mathf.Lerp( startScale.x, 0, t*10 );
			transform.localScale = scale;
		}
		
		startTime = Time.time;
		
		while ( scale.x < startScale.x )
		{
			yield return null;
			
			float t = Time.time - startTime;
			scale.x = Mathf.Lerp( 0, startScale.x, t*10 );
			transform.localScale = scale;
		}

		// Stored in _callout so DoMoveCalloutTo and OnDisable can destroy it; DoMoveCalloutTo
		// needs this to have run first.
		_callout = _calloutHost.Add( _loot );
		_callout.StartSizeZero = false;
		_callout.transform.position = transform.position;
		_callout.transform.SetParent( transform );
		_callout.Text = "?";
		_callout.Scaler.Pulse();
		yield return new WaitForSeconds(1f);

		if ( RevealTypeComplete != null )
		{
			RevealTypeComplete(this);
		}
	}

	public void UpdateSelectedAppearance(bool value)
	{
		if(value) {
			if(_outline) { _outline.enabled = true; }
		}
		else {
			if(_outline) { _outline.enabled = false; }
		}
	}

	public void MoveCalloutTo( Transform calloutTarget )
	{
		StartCoroutine( DoMoveCalloutTo( calloutTarget ) );
	}

	IEnumerator DoMoveCalloutTo( Transform calloutTarget )
	{
		// A random 0.5 to 1 second delay staggers the callouts when several cards send them at
		// once.
		yield return new WaitForSeconds( UnityEngine.Random.Range( 0.5f, 1f ) );

		yield return _callout.MoveTo( calloutTarget, Vector2.zero );
		Destroy( _callout.gameObject );

		if ( CalloutMoveComplete != null )
		{
			CalloutMoveComplete(this);
		}
	}

	public void MoveFlipCardTo(Transform target, int pileIndex = -1)
	{
		StartCoroutine( DoMoveFlipCardTo(target, pileIndex));
	}

	/// <summary>
	/// The target must have a Pile, which turns pileIndex into the slot offset; the default -1 is
	/// passed through unchanged.
	/// </summary>
	IEnumerator DoMoveFlipCardTo(Transform target, int pileIndex = -1 )
	{
		yield return MoveTo( target, target.GetComponent<Pile>().GetOffsetVector2FromPileAtIndex(pileIndex));
	}

	/// <summary>
	/// Returns null and raises no MoveComplete when the card is inactive, since coroutines cannot
	/// start on inactive objects.
	/// </summary>
	public Coroutine MoveTo( Transform targetTransform, Vector2 targetOffset )
	{
		if ( _coroutine != null )
		{
			StopCoroutine( _coroutine );
		}

		_coroutine = null;
		if(gameObject.activeInHierarchy)
		{
			if(GameManager.Instance.SettingMessyPiles)
			{
				// Rotate is relative, so the random tilt of up to 2.5 degrees builds up over
				// repeated moves.
				transform.Rotate(0,0,Random.Range(-2.5f,2.5f));
			}
			// Each move lasts 0.45 seconds plus up to 0.15 seconds of random extra time.
			_coroutine = StartCoroutine( DoMoveTo( targetTransform, targetOffset, totalMoveTime:0.45f, moveTimeVariance:Random.Range(0,0.15f)) );
		
		}
		return _coroutine;
	}

	IEnumerator DoMoveTo( Transform targetTransform, Vector2 targetOffset, float totalMoveTime = 0.5f, float moveTimeVariance = 0f)
	{
		float startTime = Time.time;
		Vector2 startPosition = transform.position;

		Vector2 targetPosition = (Vector2)targetTransform.position + targetOffset;

		// Ends within about 0.03 units of the target; SmoothStep clamps time, so once the duration
		// passes the card reaches the target and the loop stops.
		while ( Vector2.SqrMagnitude( (Vector2)transform.position - targetPosition ) > 0.001f )
		{
			yield return null;

			float time = (Time.time - startTime) / ( totalMoveTime + moveTimeVariance);
			// Recomputed every frame so the card follows a target that is itself moving.
			targetPosition = (Vector2)targetTransform.position + targetOffset;

			// A target on another layer is converted from main camera space into the board
			// camera's space.
			if ( targetTransform.gameObject.layer != gameObject.layer )
			{
				targetPosition = MainToUICamera(targetPosition);

			}

			Vector2 currentPosition;
			currentPosition.x = Mathf.SmoothStep( startPosition.x, targetPosition.x, time );
			currentPosition.y = Mathf.SmoothStep( startPosition.y, targetPosition.y, time );

			transform.position = currentPosition;
		}

		Offset = targetOffset;
		// Snaps to the parent's position plus the offset, removing the small gap the loop leaves.
		transform.position = transform.parent.position + (Vector3)targetOffset;

		if ( MoveComplete != null )
		{
			MoveComplete(this);
		}
	}

	private Vector3 MainToUICamera( Vector3 position )
	{
		// Maps a world point through screen space: main camera world, to screen, to board camera
		// world.
		return GameManager.Instance.GameBoard.Camera.ScreenToWorldPoint( Camera.main.WorldToScreenPoint( position ) );
	}

	public void Reset() {
		Interactable = true;
		// Clearing IsFlipped plays no animation, so the back sprite, outline and any Fader color
		// lerp are reset directly below.
		IsFlipped = false;
		FlipOverride = false;
		if(BackSprite != null) {
			gameObject.GetComponent<Image>().sprite = BackSprite;
		}
		if(GetComponent<Fader>() != null) {
			GetComponent<Fader>().StopColorLerp();
		}
		if(GetComponent<Outline>() != null) {
			_outline = GetComponent<Outline>();
			_outline.enabled = false;
		}
		if(GetComponent<Scaler>() != null) {
			_scaler = GetComponent<Scaler>();
		}
	}
}
