/*
 * Shrinks a UI element and its text in portrait orientation. Awake records the original size and
 * font size and derives smaller ones by dividing by 1.778. Start applies the small values, and
 * Update then chooses small or original values every frame from the orientation GeneralManager
 * reports.
 */
using UnityEngine;
using UnityEngine.UI;

public class PortraitScale : MonoBehaviour {

    public RectTransform me;
    public Text myText;

    private int origFontSize = 40;
    private int altFontSize = 22;

    private Vector2 origScale = new Vector2(128, 48);
    private Vector2 altScale = new Vector2(72, 27);

    private bool transformEnabled = false;
    private bool textEnabled = false;

	void Awake () {

        // Either reference may be left empty, and these flags make each part optional.
        if (me != null)
            transformEnabled = true;
        if (myText != null)
            textEnabled = true;

        if (transformEnabled)
        {
            origScale = me.sizeDelta;
            float tempScaleX = origScale.x / 1.778F;
            float tempScaleY = origScale.y / 1.778F;
            // The result is truncated to whole numbers, so 128x48 becomes 71x26.
            altScale = new Vector2((int)tempScaleX, (int)tempScaleY);
        }

        if (textEnabled)
        {
            origFontSize = myText.fontSize;
            float tempScale = origFontSize / 1.778F;
            // For example, a 40 point font gives 40 / 1.778 = 22.497, which is truncated to 22.
            altFontSize = (int)tempScale;
        }

	}

    void Start()
    {
        if (transformEnabled)
            me.sizeDelta = altScale;

        if (textEnabled)
            myText.fontSize = altFontSize;
    }
	
	void Update ()
    {
        if (GeneralManager.Instance.isPortrait())
        {
            if (transformEnabled)
                me.sizeDelta = altScale;

            if (textEnabled)
                myText.fontSize = altFontSize;
        }
        else
        {
            if (transformEnabled)
                me.sizeDelta = origScale;

            if (textEnabled)
                myText.fontSize = origFontSize;
        }
	}
}
