/*
 * Makes a light pulse endlessly: intensity climbs from 1 to 2.5 in steps of 0.02 (about 75
 * frames), holds for 0.2 seconds, falls back to 1, and then restarts.
 */
using UnityEngine;
using System.Collections;

public class LanternScript : MonoBehaviour {

    private Light _light;

    void Awake()
    {
        _light = GetComponent<Light>();
    }

	// Use this for initialization
	void Start () {

	    if (_light)
	    {
	        StartPulsate();
	    }
	}

    public void StartPulsate()
    {
        // Stopping first keeps repeated calls from running overlapping pulses.
        StopAllCoroutines();
        StartCoroutine(DoPulsate());
    }

    IEnumerator DoPulsate()
    {
        _light.intensity = 1.0f;
        float startIntensity = _light.intensity;
        
        while (_light.intensity < 2.5f)
        {
            yield return null;
            // Steps happen once per frame, so the pulse speed depends on the frame rate.
            _light.intensity += (1.0f * 0.02f);
        }

        yield return new WaitForSeconds(0.2f);

        while (_light.intensity > startIntensity)
        {
            yield return null;
            _light.intensity -= (1.0f * 0.02f);
        }

        _light.intensity = startIntensity;

        StartPulsate();
    }
	
}
