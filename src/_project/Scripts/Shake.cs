/*
 * Jitters the object's local position around where it started. Each ShakeMe overload sets an
 * amplitude and a duration, and Update offsets the position randomly until the duration runs out,
 * then puts it back.
 */
using UnityEngine;

public class Shake : MonoBehaviour {

    private Vector3 originalPos;

    public bool autoShake;
    public float duration = 0.4f;
    private float initDuration = 0.4f;
    public float amplitude = 0.2f;
    private float initAmplitude = 0.2f;
    private float maxAmplitude = 10.0F;
    public float decreaseFactor = 2f;

    void Awake()
    {
        originalPos = transform.localPosition;
        // The inspector values become the defaults. Duration is then cleared, so nothing shakes
        // until ShakeMe is called unless autoShake is set.
        initDuration = duration;
        initAmplitude = amplitude;
        duration = 0;
        if (autoShake)
            ShakeMe();
    }

    void Update()
    {
        Shaking();
    }

    public void ShakeMe()
    {
        amplitude = initAmplitude;
        duration = initDuration;
    }

    public void ShakeMe(int power)
    {
        // The power adds a tenth of itself, so power 30 gives 0.2 + 3 = 3.2. A power of 98 or more
        // reaches the cap of 10.
        amplitude = initAmplitude + (power / 10f);
        if (amplitude > maxAmplitude)
            amplitude = maxAmplitude;
        duration = initDuration;
    }

    public void ShakeMe(float presetPower, float presetDuration)
    {
        amplitude = presetPower;
        if (amplitude > maxAmplitude)
            amplitude = maxAmplitude;
        duration = presetDuration;
    }

    void Shaking()
    {
        if (duration > 0)
        {
            transform.localPosition = originalPos + Random.insideUnitSphere * amplitude;

            // Unscaled time keeps the shake running while the game is paused. With a factor of 2,
            // a 0.4 duration lasts 0.2 real seconds.
            duration -= Time.unscaledDeltaTime * decreaseFactor;
        }
        else
        {
            duration = 0f;
            // The position is reset every idle frame, so any other local movement of this
            // transform is overwritten.
            transform.localPosition = originalPos;
        }
    }

}
