/*
 * Base asset type for collectible items, holding localisation keys, display text, category, price
 * and icons, with virtual hooks that subclasses override to serialize extra state.
 */
using System;
using System.IO;
using UnityEngine;

public class Loot : ScriptableObject
{
    public string NameKey;
    public string DescriptionKey;

    public string DisplayName;
    public string Description;
    public LootCategory Category;

    public int Price;

    public virtual Sprite WorldIcon { get; protected set; }
    public virtual Sprite CalloutIcon { get; protected set; }

    public event Action<Loot> HostNodeChanged;
 
    public string GetName()
    {
        return string.Empty;
    }

    public virtual string GetDescription()
    {
        return string.Empty;
    }

    /// <summary>
    /// LootFactory calls this right after writing the type header, and calls LoadData right after
    /// reading it, so an override must read back exactly the bytes it writes.
    /// </summary>
    public virtual void SaveData(BinaryWriter writer)
    {
    }

    public virtual void LoadData(BinaryReader reader)
    {
    }

    public virtual void SaveConnections(BinaryWriter writer)
    {
    }

    public virtual void LoadConnections(BinaryReader reader)
    {
    }
}
