/*
 * Shakes this object's local position and rotation around the pose captured in Awake. The
 * intensity drops linearly every frame until it reaches zero.
 */
using UnityEngine;

public class CameraShake : MonoBehaviour
{

    private Vector3 _originPosition;
    private Quaternion _originRotation;

    private float _decay;
    private float _intensity;
    
    void Awake()
    {
        _originPosition = transform.localPosition;
        _originRotation = transform.localRotation;
    }

    void Update()
    {
        if (_intensity > 0f)
        {
            // Decay is applied per frame, not per second, so Shake(10, 1) lasts ten frames.
            _intensity = Mathf.Max(0f, (_intensity - _decay));

            transform.localPosition = (_originPosition + (Random.insideUnitSphere * _intensity));
            // X and Y tilt are scaled to 30% of the intensity, while Z roll uses the full range.
            transform.localRotation = Quaternion.Euler(_originRotation.eulerAngles + new Vector3((Random.Range(-_intensity, _intensity) * 0.3f), (Random.Range(-_intensity, _intensity) * 0.3f), Random.Range(-_intensity, _intensity)));
        }
    }

    public void Shake(float intensity = 10f, float decay = 1f)
    {
        this._intensity = intensity;
        this._decay = decay;
    }

    void OnDisable()
    {
        // Restoring the captured pose means a shake cut off by disabling leaves no offset behind.
        _intensity = 0f;

        transform.localPosition = _originPosition;
        transform.localRotation = _originRotation;
    }
}
