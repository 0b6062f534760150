/*
 * Opens a shared TooltipWindow at this object's position, showing Text shifted by XOffset. Awake
 * picks the input events once: on mobile a pointer-down opens the window, and on desktop
 * pointer-enter opens it and pointer-exit closes it. A Unity mouse-down on a collider also opens
 * it.
 */
using UnityEngine;



/// <summary>
/// Shows a tooltip when this GameObject is clicked. Has a separate method to attach this behaviour as a script.
/// </summary>
public class Tooltip : MonoBehaviour
{
	public string Text;
	public bool TextIsLocKey;
	private UnityEngine.EventSystems.EventTrigger _eventTrigger;
	public float XOffset;

	private void Awake()
	{
		// An existing EventTrigger is reused and new entries are appended to its list, so entries
		// already on the object are kept.
		_eventTrigger = GetComponent<UnityEngine.EventSystems.EventTrigger>();
        if(_eventTrigger == null)
        {
			_eventTrigger = gameObject.AddComponent<UnityEngine.EventSystems.EventTrigger>();
        }

		// This is checked only in Awake, so a later change to GameControl.IsMobile does not
		// re-wire the handlers.
		if(GameControl.IsMobile)
		{
			// Mobile behaviour is only triggerd on pointer down
			UnityEngine.EventSystems.EventTrigger.Entry pointerDownEntry = new UnityEngine.EventSystems.EventTrigger.Entry();
			pointerDownEntry.eventID = UnityEngine.EventSystems.EventTriggerType.PointerDown;
			pointerDownEntry.callback = new UnityEngine.EventSystems.EventTrigger.TriggerEvent();
			pointerDownEntry.callback.AddListener(OnPointerDown);
			_eventTrigger.triggers.Add(pointerDownEntry);
		}
		else
		{
			// Desktop behaviour is triggered on pointer enter and pointer exit
			UnityEngine.EventSystems.EventTrigger.Entry pointerEnterEntry = new UnityEngine.EventSystems.EventTrigger.Entry();
			pointerEnterEntry.eventID = UnityEngine.EventSystems.EventTriggerType.PointerEnter;
			pointerEnterEntry.callback = new UnityEngine.EventSystems.EventTrigger.TriggerEvent();
			// Pointer-enter uses OnPointerDown, so hovering opens the tooltip just as a tap does.
			pointerEnterEntry.callback.AddListener(OnPointerDown);
			_eventTrigger.triggers.Add(pointerEnterEntry);

			UnityEngine.EventSystems.EventTrigger.Entry pointerExitEntry = new UnityEngine.EventSystems.EventTrigger.Entry();
			pointerExitEntry.eventID = UnityEngine.EventSystems.EventTriggerType.PointerExit;
			pointerExitEntry.callback = new UnityEngine.EventSystems.EventTrigger.TriggerEvent();
			pointerExitEntry.callback.AddListener(OnPointerExit);
			_eventTrigger.triggers.Add(pointerExitEntry);
		}
	}

    private void OnMouseDown()
	{
		Open();
	}

	public void OnPointerDown(UnityEngine.EventSystems.BaseEventData data)
	{
		Open();
	}

	public void OnPointerExit(UnityEngine.EventSystems.BaseEventData data)
	{
		TooltipWindow.Close();
	}

	private void Open()
	{
		// A null or empty Text opens nothing.
		if (!string.IsNullOrEmpty(Text))
		{
			string text = Text;
			if (TextIsLocKey)
			{
				text = string.Empty;
			}
			TooltipWindow.Open(transform.position, text, XOffset);
		}
	}
}
