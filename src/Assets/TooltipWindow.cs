using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The window that a Tooltip opens: one per scene, it shows a text beside a position.
/// </summary>
public class TooltipWindow : MonoBehaviour
{
    private static TooltipWindow _instance;

    private Text _text;

    private void Awake()
    {
        _instance = this;
        _text = GetComponentInChildren<Text>();
        gameObject.SetActive(false);
    }

    public static void Open(Vector3 position, string text, float xOffset)
    {
        if (_instance)
        {
            _instance._text.text = text;
            _instance.transform.position = new Vector3(position.x + xOffset, position.y, position.z);
            _instance.gameObject.SetActive(true);
        }
    }

    public static void Close()
    {
        if (_instance)
        {
            _instance.gameObject.SetActive(false);
        }
    }
}
