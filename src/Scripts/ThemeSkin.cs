/*
 * Holds a theme's base sprite, surface texture, color list and card back.
 */
using UnityEngine;

public class ThemeSkin : MonoBehaviour {
    public Sprite Base;
    public Texture ThemeSurface;
    public Color[] ColorList;
    public Sprite CardBack;

    void Awake() {}
}
