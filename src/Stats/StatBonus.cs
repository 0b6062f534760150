/*
 * Loot that adds to a stat by Value; its description text is a format string that gets Value
 * inserted.
 */
using System;
using UnityEngine;

[CreateAssetMenu (menuName = "Hero Generations/Loot/Stat Bonus")]
public class StatBonus : Loot
{
	/// <summary>
	/// Describes the type of this stat bonus.
	/// </summary>
    public StatBonusType Type;

    [SerializeField]
    Sprite[] _worldIcons;
    /// <summary>
    /// Always returns the first sprite in the serialized array.
    /// </summary>
    public override Sprite WorldIcon { get { return _worldIcons[0]; } }

    [SerializeField]
    public Sprite _calloutIcon;
    public override Sprite CalloutIcon {
        get {
            return _calloutIcon;
        }
        protected set {
            _calloutIcon = value;
        }
    }

    public int Value { get; set; }

	public override string GetDescription() {
		var str = base.GetDescription ();

		try {
			// The base description is used as a format string, so "+{0} Strength" with Value 3
			// becomes "+3 Strength".
			str = string.Format (str, Value);
		} catch (FormatException e) {
			// If the format string is malformed, a warning is logged and the unformatted
			// description is returned, so callers still get text.
			Debug.LogWarning (e.Message + "\nStat Bonus description format failed. Type == " + Type +
				", Description == " + str);
		}


		return str;
	}


    public override string ToString() {
        return string.Format("StatBonus: Type == {0}, Value == {1}", Type.ToString(), Value);
    }
}
