/*
 * Holds the sprites for each side of a die, assigned in the Inspector.
 */
using UnityEngine;

public class DiceSkin : MonoBehaviour {
    public Sprite[] DiceSides;

	void Awake() {
	}
}
