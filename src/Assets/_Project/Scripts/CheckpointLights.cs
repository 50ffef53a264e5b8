/*
 * The first time a collider on layer 9 enters this trigger, Tehoste blinks the renderer for 0.6 s.
 * It then restores the original material and asks GameManager for a StrongBomb at this position.
 */
using System.Collections;
using UnityEngine;

public class CheckpointLights : MonoBehaviour
{
    private Material origMat;

    public Renderer rendi;

    private float lastBlink = 0;
    private float blinkRate = 0.0829f;
    private bool signal = false;
    private bool renderOn = true;

    private bool allDone = false;

    // Use this for initialization
    void Start()
    {
        allDone = false;
        origMat = rendi.material;
    }

    // Update is called once per frame
    void Update()
    {
        if (signal) { BlinkPaint(); }
    }

    private IEnumerator Tehoste() {
        // Set before anything else, so a trigger during the blink cannot start a second coroutine.
        allDone = true;

        signal = true;
        yield return new WaitForSeconds(0.6f);
        signal = false;
        // Left true so the state matches the restored original material.
        renderOn = true;
        GameManager.Instance.StrongBomb(transform.position);
        Paint(origMat);
    }

    private void BlinkPaint() {
        // Swaps about every 0.083 s, which gives roughly 7 swaps in the 0.6 s window, depending on
        // frame timing.
        if (Time.time > blinkRate + lastBlink) {
            if (renderOn) {
                renderOn = false;
                Paint(GameManager.Instance.getGodMat());
            } else {
                renderOn = true;
                Paint(origMat);
            }

            lastBlink = Time.time;
        }
    }

    void Paint(Material mat) {
        rendi.material = mat;
    }

    private void OnTriggerEnter(Collider other) {
        if (allDone) return;

        if (other.gameObject.layer == 9) {
            StartCoroutine(Tehoste());
        }
    }
}
