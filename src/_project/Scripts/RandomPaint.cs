/*
 * Assigns a random texture from GameManager to the renderer each time the object is enabled.
 */
using UnityEngine;

public class RandomPaint : MonoBehaviour {

    public Renderer rendi;

    void OnEnable()
    {
        if (GetComponent<Renderer>() == null || GameManager.Instance == null)
            return;

        if (!rendi)
            rendi = GetComponent<Renderer>();

        // Reading material gives this renderer its own material instance, so objects sharing the
        // material are not repainted.
        rendi.material.mainTexture = GameManager.Instance.getRandomPaint();
    }

}
