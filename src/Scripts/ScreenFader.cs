/*
 * Fades a full-screen Image to a target color over time; each new fade cancels the one before it
 * and starts from the current color.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.UI;

public class ScreenFader : MonoBehaviour {
	Image _image;
	public Color Color {
		get {
			return _image.color;
		}
		set {
			_image.color = value;
		}
	}

	Coroutine _fadeCoroutine;

	void Awake() {
		_image = GetComponent<Image>();
        // A 1x1 sprite made from the white texture makes the Image draw as a solid block of its
        // color.
        _image.sprite = Sprite.Create( Texture2D.whiteTexture, new Rect( 0, 0, 1, 1 ), Vector2.zero );
	}

	public Coroutine FadeTo(Color targetColor, float duration=1f) {
		if (_fadeCoroutine != null) {
			StopCoroutine(_fadeCoroutine);
		}

		_fadeCoroutine = StartCoroutine(DoFadeTo(targetColor, duration));
		return _fadeCoroutine;
	}

	IEnumerator DoFadeTo(Color targetColor, float duration=1f) {
		var startTime = Time.time;
		var startColor = Color;

		// Color.Lerp clamps t to 1, so after the duration has passed the color reaches the target
		// and the loop ends.
		while (Color != targetColor) {
			yield return null;
			var t = (Time.time - startTime) / duration;
			Color = Color.Lerp(startColor, targetColor, t);
		}
	}
}
