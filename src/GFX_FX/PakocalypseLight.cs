/*
 * Switches a light to a stronger tinted colour while the game manager reports pakocalypse, and
 * restores the colour and intensity captured in Start when it ends. The pakocalypse flag makes
 * each change happen once per transition rather than every frame.
 */
using UnityEngine;

public class PakocalypseLight : MonoBehaviour {

    public Light myLight;
    private Color origColor=Color.white;
    private float origIntensity=2f;
    public Color pakocalypseColor = new Color(191f / 255f, 89f / 255f, 66f / 255f);
    public float pakocalypseIntensity=6f;
    private bool pakocalypse = false;

	private int startsAt = 90;
    private float startingTime=999f;

	void Start () {
        if (!myLight)
        {
            myLight = gameObject.GetComponent<Light>();
        }
		// Captured after the light lookup, so Reset returns to the scene's own settings rather
		// than the field defaults.
		origColor = myLight.color;
		origIntensity = myLight.intensity;
        pakocalypse = false;
	}

	void Update () {
        if (GameManager.Instance.isPakocalypse())
        {
            if (!pakocalypse)
            {
				pakocalypse=true;
                myLight.color = pakocalypseColor;
                myLight.intensity = pakocalypseIntensity;
            }
        }
        else
        {
            if (pakocalypse)
            {
                pakocalypse = false;
					Reset();
            }
        }
	}

    private void Reset()
    {
        myLight.color = origColor;
        myLight.intensity = origIntensity;
    }

}
