/*
 * Describes one selectable theme item: its card back, background, colors, portrait, cost and
 * effect, plus a localized display name. The reset, save and load hooks do nothing in this base
 * class, and subclasses can override them.
 */
using UnityEngine;
using System.IO;

[CreateAssetMenu(menuName = "8Stacks/Customizer/Generic")]
public class Customizer : ScriptableObject
{
    public CustomizeType Type;

    public string NameKey;

    public int Index { get; set; }

    public int ItemID;

    public Sprite CardBack;
    public Texture BackgroundTexture;
    public Sprite BackgroundIcon;

    [Space]
    public Color ColorValue1;
    public Color ColorValue2;

    public int Cost;

    public Texture PortraitTexture;
    public Sprite PortraitThumbnail;
   
    public EffectType SpecialEffect;


	public string GetName()
	{
		string result = I2.Loc.ScriptLocalization.Get(NameKey);
		// Example: an Index of 2 appends " 2" to the localized name, while zero or a negative
		// Index adds nothing.
		if (Index > 0)
		{
			result += " " + Index.ToString();
		}
		return result;
	}

	public virtual void Reset()
	{
		
	}

	public virtual void SaveObjects(BinaryWriter writer)
	{
		
	}

	public virtual void LoadObjects(BinaryReader reader, int saveFileVersion)
	{
		
	}


}
