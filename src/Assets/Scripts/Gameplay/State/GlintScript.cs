/*
 * Sweeps a UI image sideways as a glint. Awake caches components and hides the image, and Begin
 * stretches the image vertically and starts a Lerper sweep. The loop routine repeats the sweep on
 * a timer until Stop ends it.
 */
using Types;
using UnityEngine;
using UnityEngine.UI;
using System.Collections;

public class GlintScript : MonoBehaviour
{
    private Image _image;
    private Lerper _lerper;
    private Fader _fader;
    private Vector3 _glintStartPosition;


    void Awake()
    {
        _image = GetComponent<Image>();
        _lerper = transform.GetComponent<Lerper>();
        _fader = GetComponentInParent<Fader>();

        _glintStartPosition = new Vector3(transform.position.x, transform.position.y, transform.position.z);

        if (_image)
        {
            _image.enabled = false;
        }
    }
		
	public void Begin (float startPosX, float endPosX)
	{
        Vector2 offsetMin = gameObject.GetComponent<RectTransform>().offsetMin;
        // Zeroing the vertical offsets puts the image's top and bottom edges on its anchors.
        offsetMin.y = 0.0f;
        gameObject.GetComponent<RectTransform>().offsetMin = offsetMin;

        Vector2 offsetMax = gameObject.GetComponent<RectTransform>().offsetMax;
        offsetMax.y = 0.0f;
        gameObject.GetComponent<RectTransform>().offsetMax = offsetMax;

	    _glintStartPosition.x = startPosX;
        _glintStartPosition.y = transform.position.y;
        _glintStartPosition.z = transform.position.z;

        if (_lerper != null)
        {
            _image.enabled = true;
            // endPosX is passed as the travel distance, so the glint ends at startPosX plus
            // endPosX.
            _lerper.Begin(Lerper.LerpStyle.Smootherstep, Vector3.right, _glintStartPosition, endPosX);
        }
    }

    public void LoopGlint(float startPosX, float endPosX, float delay = 2.5f)
    {
        StartCoroutine(DoLoopGlint(startPosX, endPosX, delay));
    }

    IEnumerator DoLoopGlint(float startPosX, float endPosX, float delay = 2.5f)
    {
        Begin(startPosX, endPosX);

        yield return new WaitForSeconds(delay);

        // Each pass starts a fresh coroutine, so the sweep repeats every delay seconds until Stop
        // is called.
        LoopGlint(startPosX, endPosX, delay);
    }

    public void Stop()
    {
        if (_fader)
        {
            // Also halts any coroutines on the parent Fader.
            _fader.StopAllCoroutines();
        }

        StopAllCoroutines();
    }
}
