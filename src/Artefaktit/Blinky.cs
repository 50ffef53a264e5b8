/*
 * Flips the Renderer found in Awake every 0.05 s, so one on-off cycle takes 0.1 s; OnDisable turns
 * the Renderer back on.
 */
using UnityEngine;

// blinks its Renderer while enabled; when disabled, leaves it shown
public class Blinky : MonoBehaviour
{
    private Renderer rendi;
    private float blinkRate = 0.05f;
    private float nextBlink;

    void Awake()
    {
        rendi = GetComponent<Renderer>();
    }

    void Update()
    {
        if (rendi && Time.time > nextBlink)
        {
            rendi.enabled = !rendi.enabled;
            nextBlink = Time.time + blinkRate;
        }
    }

    void OnDisable()
    {
        if (rendi) { rendi.enabled = true; }
    }
}
