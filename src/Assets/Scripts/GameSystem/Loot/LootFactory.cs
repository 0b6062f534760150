/*
 * Creates loot and the scene objects that carry it, and converts loot to and from a binary stream.
 * The static constructor loads the host prefab and one template asset per stat bonus type from
 * Resources. Creating a bonus copies its template and sets the value; creating a host spawns the
 * prefab and attaches the loot. Save writes a one-byte tag plus the bonus fields, and Load reads
 * them back in the same order before passing the rest of the stream to the loot's own load hook.
 */
using System;
using System.IO;
using System.Collections.Generic;
using UnityEngine;

public static class LootFactory
{
    private static GameObject _lootHostPrefab;

    private static Dictionary<StatBonusType, StatBonus> _statBonuses;

    private static int _traitCount;

    static LootFactory()
    {
        _lootHostPrefab = Resources.Load<GameObject>("LootHost");

        // Store cached versions of each bonus type.
        _statBonuses = new Dictionary<StatBonusType, StatBonus>();
        Loot[] allLoot = Resources.LoadAll<Loot>("Loot");
        for (int i = 0; i < allLoot.Length; ++i)
        {
            StatBonus bonus = allLoot[i] as StatBonus;
            // Only the first asset found for each bonus type is kept, and later duplicates are
            // ignored.
            if (bonus != null && !_statBonuses.ContainsKey(bonus.Type))
            {
                _statBonuses.Add(bonus.Type, bonus);
            }
        }
    }

    public static Sprite GetIcon(StatBonusType statBonusType)
    {
        // The dictionary indexer throws KeyNotFoundException when no template of this type was
        // loaded.
        return _statBonuses[statBonusType].CalloutIcon;
    }

    public static LootHost CreateHost(Loot loot)
    {
        LootHost host = GameObject.Instantiate(_lootHostPrefab).GetComponent<LootHost>();
        host.Loot = loot;
        return host;
    }

    public static LootHost CreateHost(StatBonusType bonusType, int value)
    {
        return CreateHost(Create(bonusType, value));
    }

    public static StatBonus Create(StatBonusType bonusType, int value)
    {
        StatBonus bonus = null;
        if (_statBonuses.ContainsKey(bonusType))
        {
            // Copies the template so that setting Value below does not change the shared asset.
            bonus = GameObject.Instantiate(_statBonuses[bonusType]);
            bonus.Value = value;
        }
        else
        {
            Debug.LogWarning("Create StatBonus failed: StatBonus of type '" + bonusType.ToString() + "' not found.");
        }
        return bonus;
    }

    public static LootHost RandomLootHost(int rarity = 1, bool allowMisses = false, bool haunted = false)
    {
        Loot loot = RandomLoot(rarity, allowMisses, haunted);
        return CreateHost(loot);
    }

    public static Loot RandomLoot(int rarity = 1, bool allowMisses = false, bool haunted = false)
    {
        Loot l = null;
        // Returns a Points bonus worth 1, or null if no Points template was loaded.
        l = LootFactory.Create(StatBonusType.Points, 1);
        return l;
    }

    public static void Save(Loot loot, BinaryWriter writer)
    {
        if (loot == null)
        {
            writer.Write((byte)0);
            return;
        }
        StatBonus bonus = loot as StatBonus;
        if (bonus != null)
        {
            writer.Write((byte)1);
            writer.Write((byte)bonus.Type);
            // Value is narrowed to 16 bits, so values outside -32768..32767 wrap; for example,
            // 40000 is stored as -25536.
            writer.Write((short)bonus.Value);
        }
        loot.SaveData(writer);
    }

    public static Loot Load(BinaryReader reader)
    {
        Loot loot = null;
        byte type = reader.ReadByte();
        switch (type)
        {
            case 1:
                byte bonusType = reader.ReadByte();
                short value = reader.ReadInt16();
                loot = Create((StatBonusType)bonusType, value);
                break;
        case 0: return null;
            default:
                throw new Exception("Invalid loot type: " + type);
        }
        if (loot != null)
        {
            loot.LoadData(reader);
        }
        return loot;
    }
}
