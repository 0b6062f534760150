/*
 * Holds the card-back, card, icon and boost sprites, assigned in the Inspector.
 */
using UnityEngine;

public class Skin : MonoBehaviour {
    public Sprite CardBack;
    public Sprite[] Cards;
    public Sprite[] Icons;
    public Sprite[] Boosts;

	void Awake() {
    }
}
