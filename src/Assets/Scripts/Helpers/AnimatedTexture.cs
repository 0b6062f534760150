/*
 * Scrolls the texture of a child "Surface" renderer drawn over this object's sprite, with both
 * sprite and texture taken from ThemeManager; the scrolling runs each frame only while an on flag
 * is set, and that flag is read from and written back to SettingsMenu.BackgroundAnimation.
 */
using UnityEngine;

public class AnimatedTexture : MonoBehaviour
{
    private SpriteRenderer _base;
    private Renderer _surfaceRenderer;
    private Material _surfaceMaterial;

    public float xSpeed = 20f;
    public float ySpeed = 30f;

    private bool _on = true;

    private void Awake()
    {
        _base = GetComponent<SpriteRenderer>();

        // The child must be named "Surface" and carry a Renderer; putting it on the base sprite's
        // sorting layer one order higher draws it on top of the sprite.
        _surfaceRenderer = transform.Find("Surface").GetComponent<Renderer>();
        _surfaceRenderer.sortingLayerName = _base.sortingLayerName;
        _surfaceRenderer.sortingOrder = _base.sortingOrder + 1;

        _surfaceMaterial = _surfaceRenderer.material;

        _on = SettingsMenu.BackgroundAnimation;
    }

    private void Start()
    {
        Refresh();
    }

    void Update()
    {
        if (_on)
        {
            Vector2 surfaceOffset = _surfaceMaterial.mainTextureOffset;
            // Dividing by the speed makes these fields periods in seconds: with xSpeed 20 the
            // offset moves one texture width left every 20 seconds, and with ySpeed 30 one height
            // up every 30 seconds.
            surfaceOffset.x -= Time.deltaTime / xSpeed;
            surfaceOffset.y += Time.deltaTime / ySpeed;
            _surfaceMaterial.mainTextureOffset = surfaceOffset;
        }
    }

    public void Refresh()
    {
        // A null theme asset leaves the current sprite or texture in place.
        if (ThemeManager.Instance.Base != null)
        {
            _base.sprite = ThemeManager.Instance.Base;
        }

        if (ThemeManager.Instance.ThemeSurface != null)
        {
            _surfaceMaterial.mainTexture = ThemeManager.Instance.ThemeSurface;
        }
    }

    public bool ToggleOn()
    {
        // Both setters store the new state in settings so it holds beyond this object.
        _on = !_on;
        SettingsMenu.BackgroundAnimation = _on;
        return _on;
    }

    public void SetOn(bool value)
    {
        _on = value;
        SettingsMenu.BackgroundAnimation = _on;
    }
}
