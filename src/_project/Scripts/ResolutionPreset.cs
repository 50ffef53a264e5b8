/*
 * Caps the screen so its longer side is 1280 pixels while keeping the aspect ratio. It saves the
 * chosen size to PlayerPrefs and then loads the splash scene.
 */
using UnityEngine;

public class ResolutionPreset : MonoBehaviour {

    private int maxReso = 1280;

	void Start()
    {
        if (Screen.width > maxReso || Screen.height > maxReso)
        {
            int x = maxReso;
            float w = Screen.width;
            float h = Screen.height;
            float longSide;
            float shortSide;
            if (w > h)
            {
                longSide = w;
                shortSide = h;
            }
            else
            {
                longSide = h;
                shortSide = w;
            }

            float ratio = longSide / shortSide;
            // For 2560x1440 the ratio is 1.778 and y = round(1280 / 1.778) = 720, giving 1280x720.
            // A portrait 1440x2560 screen gives 720x1280.
            int y = (int)Mathf.Round(x / ratio);

            MyDebug.Log("RESO: " + x + " : " + y);
            if (w > h)
                Screen.SetResolution(x, y, true);
            else
                Screen.SetResolution(y, x, true);

            string res = (w > h) ? x + "x" + y : y + "x" + x;
            PlayerPrefs.SetString("CurrentResolution", res);
        }

        // Invoke runs on scaled time, so timeScale must be nonzero for Onwards to fire.
        Time.timeScale = 1.0F;
        Invoke("Onwards", 0.3F);
    }

    private void Onwards()
    {
        MySceneLoader.LoadLevel("splash");
    }

}
