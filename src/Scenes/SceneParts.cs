/*
 * Builds scene objects in code as plain GameObject trees: Node makes a RectTransform object under
 * an optional parent and adds the listed components. Label, ButtonNode and PageButtons add Text
 * and Button pieces on top of Node. Buttons are wired so that a click first asks the scene's
 * SoundEffectsController, if there is one, for the button sound, and then runs the caller's
 * handler. CamerasAndEventSystem, BackgroundNode and TooltipWindowNode lay down the fixed objects
 * that a scene holds.
 */
using System;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.EventSystems;
using UnityEngine.UI;

/// <summary>
/// What both scenes are built from: UI nodes, labels, buttons wired as the inspector would do,
/// and the pieces every scene holds (cameras, the EventSystem, the Background, the tooltip window).
/// </summary>
public static class SceneParts
{
    public static GameObject Node(string name, Transform parent, params Type[] components)
    {
        GameObject node = new GameObject(name, typeof(RectTransform));
        if (parent != null)
        {
            // worldPositionStays is false, so the node's local position, rotation and scale are
            // kept relative to the new parent instead of being adjusted to hold its world pose.
            node.transform.SetParent(parent, false);
        }
        foreach (Type component in components)
        {
            node.AddComponent(component);
        }
        return node;
    }

    public static GameObject Node(string name, Transform parent, Vector2 position, params Type[] components)
    {
        GameObject node = Node(name, parent, components);
        // This is set after parenting, so it is relative to the parent; the Vector2 becomes a
        // Vector3 with z = 0.
        node.transform.localPosition = position;
        return node;
    }

    public static Text Label(string name, Transform parent, string text = "", params Type[] components)
    {
        Text label = Node(name, parent, components).AddComponent<Text>();
        label.text = text;
        return label;
    }

    /// <summary>A button with a "Text" label; a click plays the button sound, then calls the handler.</summary>
    public static Button ButtonNode(string name, Transform parent, string label, UnityAction onClick)
    {
        Button button = Node(name, parent, typeof(Image)).AddComponent<Button>();
        Label("Text", button.transform, label);
        // UnityEvent listeners run in the order they were added, so the sound plays before the
        // handler; a null handler leaves a button that only plays the sound.
        button.onClick.AddListener(PlayClickSound);
        if (onClick != null)
        {
            button.onClick.AddListener(onClick);
        }
        return button;
    }

    /// <summary>A page panel's "NavigationPanel": the previous and next page buttons and the page text.</summary>
    public static Text PageButtons(Transform panel, UnityAction previous, UnityAction next)
    {
        Transform navigation = Node("NavigationPanel", panel).transform;
        ButtonNode("Button1", navigation, "<", previous);
        ButtonNode("Button2", navigation, ">", next);
        return Label("PageText", navigation);
    }

    private static void PlayClickSound()
    {
        // The controller is looked up on every click; with no controller in the scene, the click
        // is silent.
        SoundEffectsController sounds = UnityEngine.Object.FindObjectOfType<SoundEffectsController>();
        if (sounds)
        {
            sounds.UIButtonClicked();
        }
    }

    public static void CamerasAndEventSystem()
    {
        GameObject mainCamera = new GameObject("Main Camera", typeof(Camera), typeof(Fader), typeof(ForceCameraAspectRatio));
        // Camera.main searches for this tag.
        mainCamera.tag = "MainCamera";
        new GameObject("EventSystem", typeof(EventSystem));
    }

    public static void BackgroundNode()
    {
        GameObject background = new GameObject("Background");

        GameObject pattern = new GameObject("Pattern", typeof(SpriteRenderer), typeof(AnimatedTexture));
        pattern.transform.SetParent(background.transform, false);
        new GameObject("Surface", typeof(MeshRenderer)).transform.SetParent(pattern.transform, false);

        GameObject portrait = new GameObject("Portrait");
        portrait.transform.SetParent(background.transform, false);
        new GameObject("Surface", typeof(MeshRenderer)).transform.SetParent(portrait.transform, false);

        new GameObject("PrizePortrait", typeof(MeshRenderer)).transform.SetParent(background.transform, false);
    }

    public static void TooltipWindowNode(Transform canvas)
    {
        Label("Text", Node("TooltipWindow", canvas, typeof(Image), typeof(TooltipWindow)).transform);
    }

    public static void AddTooltip(GameObject target, string text)
    {
        target.AddComponent<Tooltip>().Text = text;
    }
}
