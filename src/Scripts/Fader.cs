/*
 * Drives the alpha and colour of every Graphic, SpriteRenderer and Camera background found under
 * this object at Awake. Fade runs an alpha tween. The Pulse and Bounce methods build colour tweens
 * from DoColorLerp: one there-and-back, an endless two-colour loop, a fixed rainbow, or random
 * colours. At most one fade and one colour coroutine are tracked, and starting any effect stops
 * both first. StopColorLerp ends colour loops and resets tints to white.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.UI;

public class Fader : MonoBehaviour
{
	public enum FadeDirection
	{
		In = 0,
		Out = 1
	}

    UnityEngine.UI.Graphic[] _childGraphics;
    UnityEngine.SpriteRenderer[] _childSpriteRenderers;
    UnityEngine.Camera[] _childCameras;

	Coroutine _fadeCoroutine;
	Coroutine _colorLerpCoroutine;

    public bool LoopColorLerp;
    public float MaxEndAlpha = 1;

    void Awake()
    {

        // Cached once, so children added after Awake are not affected.
        _childGraphics = this.GetComponentsInChildren<Graphic>();
        _childSpriteRenderers = this.GetComponentsInChildren<SpriteRenderer>();
        _childCameras = this.GetComponentsInChildren<UnityEngine.Camera>();
    }
   
	/// <summary>
	/// Fading in activates the object first. Fading out an inactive object starts nothing and
	/// returns null, and fading out never deactivates it. The returned coroutine lets callers yield
	/// on the fade.
	/// </summary>
	public Coroutine Fade (FadeDirection fadeDirection, float duration=.15f)
	{
		if(_fadeCoroutine != null)
		{
			StopCoroutine(_fadeCoroutine);
			_fadeCoroutine = null;
		}

        if (_colorLerpCoroutine != null)
        {
            StopCoroutine(_colorLerpCoroutine);
            _colorLerpCoroutine = null;
        }

        if (fadeDirection == FadeDirection.In)
        {
            gameObject.SetActive(true);
        }

        if (gameObject.activeInHierarchy)
        {
            _fadeCoroutine = StartCoroutine(DoFade(fadeDirection, duration));
        }

		return _fadeCoroutine;
	}

	IEnumerator DoFade (FadeDirection direction, float duration)
	{
        float startAlpha;
        float endAlpha;

        if (direction == FadeDirection.In)
        {
            startAlpha = 0;
            endAlpha = MaxEndAlpha;
        }
        else
        {
            startAlpha = MaxEndAlpha;
            endAlpha = 0;
        }
       

        float currentAlpha = startAlpha;
        float startTime = Time.time;
		// Lerp clamps t, so alpha lands exactly on endAlpha and the loop ends. For example, with
		// 0.15 s, alpha is halfway after 0.075 s.
		while(currentAlpha != endAlpha)
		{
            float t = ((Time.time - startTime) / duration);
            currentAlpha = Mathf.Lerp(startAlpha, endAlpha, t);
            SetAlpha(currentAlpha);
			yield return null;
		}
	}

    public void SetAlpha (float alpha)
    {
        for (int i = 0; i < _childGraphics.Length; i++)
        {
            Color color = _childGraphics[i].color;
            color.a = alpha;
            _childGraphics[i].color = color;
        }
        for (int i = 0; i < _childSpriteRenderers.Length; i++)
        {
            Color color = _childSpriteRenderers[i].color;
            color.a = alpha;
            _childSpriteRenderers[i].color = color;
        }
        for (int i = 0; i < _childCameras.Length; i++)
        {
            Color color = _childCameras[i].backgroundColor;
            color.a = alpha;
            _childCameras[i].backgroundColor = color;
        }
    }

    /// <summary>
    /// Runs one trip to endColor and back. LoopColorLerp is set true but nothing here loops.
    /// </summary>
    public void PulseColor(float duration, Color startColor, Color endColor, float pAlpha = -1)
    {
        LoopColorLerp = true;
        if (_fadeCoroutine != null)
        {
            StopCoroutine(_fadeCoroutine);
            _fadeCoroutine = null;
        }

        if (_colorLerpCoroutine != null)
        {
            StopCoroutine(_colorLerpCoroutine);
            _colorLerpCoroutine = null;
        }

        gameObject.SetActive(true);

        if (gameObject.activeInHierarchy)
        {
            _colorLerpCoroutine = StartCoroutine(DoPulseColor(duration, startColor, endColor, pAlpha));
        }
    }

    IEnumerator DoPulseColor(float duration, Color startColor, Color endColor, float pAlpha = -1)
	{
        yield return DoColorLerp(duration, startColor, endColor,pAlpha);
        yield return DoColorLerp(duration, endColor, startColor,pAlpha);
        // Cleared on finish so isColorFading reports false afterwards.
        _colorLerpCoroutine = null;
    }

    public void BounceColor(float duration, Color startColor, Color endColor, float pAlpha = -1)
    {
        LoopColorLerp = true;
        if (_fadeCoroutine != null)
        {
            StopCoroutine(_fadeCoroutine);
            _fadeCoroutine = null;
        }

        if (_colorLerpCoroutine != null)
        {
            StopCoroutine(_colorLerpCoroutine);
            _colorLerpCoroutine = null;
        }

        gameObject.SetActive(true);

        if (gameObject.activeInHierarchy)
        {
            _colorLerpCoroutine = StartCoroutine(DoBounceColor(duration, startColor, endColor, pAlpha));
        }
    }

    /// <summary>
    /// Runs until StopColorLerp sets LoopColorLerp false. It never clears _colorLerpCoroutine
    /// itself.
    /// </summary>
    IEnumerator DoBounceColor(float duration, Color startColor, Color endColor, float pAlpha = -1)
    {
        LoopColorLerp = true;
        while (LoopColorLerp)
        {

            yield return DoColorLerp(duration, startColor, endColor, pAlpha);
            yield return DoColorLerp(duration, endColor, startColor, pAlpha);
        }
    }

    public void BounceColorRainbow(float duration = 0.03f, float pAlpha = .5f)
    {
        LoopColorLerp = true;
        if (_fadeCoroutine != null)
        {
            StopCoroutine(_fadeCoroutine);
            _fadeCoroutine = null;
        }

        if (_colorLerpCoroutine != null)
        {
            StopCoroutine(_colorLerpCoroutine);
            _colorLerpCoroutine = null;
        }

        gameObject.SetActive(true);

        if (gameObject.activeInHierarchy)
        {
            _colorLerpCoroutine = StartCoroutine(DoBounceColorRainbow(duration, pAlpha));
        }
    }

    /// <summary>
    /// Each pass goes out from white to magenta, yellow, green and cyan, returning to white after
    /// each.
    /// </summary>
    IEnumerator DoBounceColorRainbow(float duration, float pAlpha = .5f)
    {

        LoopColorLerp = true;
        while (LoopColorLerp)
        {
            yield return DoColorLerp(duration, Color.white, Color.magenta, pAlpha);
            yield return DoColorLerp(duration, Color.magenta, Color.white, pAlpha);

            yield return DoColorLerp(duration, Color.white, Color.yellow, pAlpha);
            yield return DoColorLerp(duration, Color.yellow, Color.white, pAlpha);

            yield return DoColorLerp(duration, Color.white, Color.green, pAlpha);
            yield return DoColorLerp(duration, Color.green, Color.white, pAlpha);

            yield return DoColorLerp(duration, Color.white, Color.cyan, pAlpha);
            yield return DoColorLerp(duration, Color.cyan, Color.white, pAlpha);
        }
    }

    public void BounceColorRandom(float duration = 0.03f, float pAlpha = .5f)
    {
        LoopColorLerp = true;
        if (_fadeCoroutine != null)
        {
            StopCoroutine(_fadeCoroutine);
            _fadeCoroutine = null;
        }

        if (_colorLerpCoroutine != null)
        {
            StopCoroutine(_colorLerpCoroutine);
            _colorLerpCoroutine = null;
        }

        gameObject.SetActive(true);

        if (gameObject.activeInHierarchy)
        {
            _colorLerpCoroutine = StartCoroutine(DoBounceColorRandom(duration, pAlpha));
        }
    }


    IEnumerator DoBounceColorRandom(float duration, float pAlpha = .5f)
    {
        LoopColorLerp = true;

        // Each channel is 1 to 255 over 255, so about 0.004 to 1, with full alpha.
        Color cStart = new Color(UnityEngine.Random.Range(1f, 255f) / 255f, UnityEngine.Random.Range(1f, 255f) / 255f, UnityEngine.Random.Range(1f, 255f) / 255f, 1);
        while (LoopColorLerp)
        {


            Color c1 = new Color(UnityEngine.Random.Range(1f, 255f) / 255f, UnityEngine.Random.Range(1f, 255f) / 255f, UnityEngine.Random.Range(1f, 255f) / 255f, 1);
            Color c2 = new Color(UnityEngine.Random.Range(1f, 255f) / 255f, UnityEngine.Random.Range(1f, 255f) / 255f, UnityEngine.Random.Range(1f, 255f) / 255f, 1);

            yield return DoColorLerp(duration, cStart, c1, pAlpha);
            yield return DoColorLerp(duration, c1, c2, pAlpha);

            // The next pass starts from the last colour, so the colour changes without a jump.
            cStart = c2;
        }
    }

    /// <summary>
    /// A pAlpha of zero or more overrides the alpha of both end colours; the default -1 keeps their
    /// own alphas. Unlike SetAlpha, this replaces each whole colour. Once t reaches 1, Lerp returns
    /// endColor, which is written before the loop exits.
    /// </summary>
    public IEnumerator DoColorLerp(float duration, Color startColor, Color endColor, float pAlpha = -1)
	{
        Color currentColor = new Color(startColor.r, startColor.g, startColor.b, startColor.a);

        if (pAlpha >= 0)
        {
            currentColor.a = pAlpha;
            startColor.a = pAlpha;
            endColor.a = pAlpha;
        }

        float startTime = Time.time;
        while (currentColor != endColor)
        {

            float t = ((Time.time - startTime) / duration);
        
            currentColor = Color.Lerp(startColor, endColor, t);
            
            for (int i = 0; i < _childGraphics.Length; i++)
            {
                Color c = _childGraphics[i].color;
                    c = currentColor;
                _childGraphics[i].color = c;
            }
            for (int i = 0; i < _childSpriteRenderers.Length; i++)
            {
                Color c = _childSpriteRenderers[i].color;
                    c = currentColor;
                _childSpriteRenderers[i].color = c;
            }
            for (int i = 0; i < _childCameras.Length; i++)
            {
                Color c = _childCameras[i].backgroundColor;
                    c = currentColor;
                _childCameras[i].backgroundColor = c;
            }
            yield return null;
        }
	}

    /// <summary>
    /// Stays true for the Bounce variants until StopColorLerp runs, since they never clear the
    /// handle.
    /// </summary>
    public bool isColorFading()
    {
        if(_colorLerpCoroutine == null)
        {
            return false;
        }

        return true;
    }

    /// <summary>
    /// Tints reset to white only when a colour coroutine is still tracked, so a finished PulseColor
    /// keeps its last colour.
    /// </summary>
    public void StopColorLerp ()
        {
        LoopColorLerp = false;

        if (_colorLerpCoroutine != null)
        {
            StopCoroutine(_colorLerpCoroutine);
            _colorLerpCoroutine = null;
            for (int i = 0; i < _childGraphics.Length; i++)
            {
                Color c = _childGraphics[i].color;
                c = Color.white;
                _childGraphics[i].color = c;
            }
            for (int i = 0; i < _childSpriteRenderers.Length; i++)
            {
                Color c = _childSpriteRenderers[i].color;
                c = Color.white;
                _childSpriteRenderers[i].color = c;
            }
            for (int i = 0; i < _childCameras.Length; i++)
            {
                Color c = _childCameras[i].backgroundColor;
                c = Color.white;
                _childCameras[i].backgroundColor = c;
            }
        }
    }
}
