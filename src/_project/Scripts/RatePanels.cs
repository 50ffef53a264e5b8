/*
 * Runs the rating and agreement screen. Each frame it shows the landscape or portrait panel to
 * match the orientation. It stores the player's choice in PlayerPrefs and then loads the scene
 * named by whereTo.
 */
using UnityEngine;

public class RatePanels : MonoBehaviour {

    public GameObject landscape;
    public GameObject portrait;

    private bool clicked;
    public string whereTo = "game";

    void Start()
    {
        clicked = false;
        landscape.SetActive(false);
        portrait.SetActive(false);
    }

    void Update()
    {
        if (GeneralManager.Instance == null)
            return;

        // This runs every frame, so the panel switches as soon as orientation changes. Start hides
        // both panels until the first Update.
        if (GeneralManager.Instance.isPortrait())
        {
            Landscape(false);
        }
        else
        {
            Landscape(true);
        }
    }

    void Landscape(bool status)
    {
        landscape.SetActive(status);
        portrait.SetActive(!status);
    }

    public void NotNow()
    {
        // The clicked flag stops repeated taps from writing the prefs or loading the scene twice.
        if (clicked)
            return;

        clicked = true;
        // Records that the player declined, with BootCount restarted at 0 and RatingDone set to 0.
        PlayerPrefs.SetInt("BootCount", 0);
        PlayerPrefs.SetInt("RatingDone", 0);
        Onwards();
    }

    public void RateApp()
    {
        if (clicked)
            return;

        clicked = true;
        // BootCount 999 and RatingDone 1 mark the rating as handled before the link opens.
        PlayerPrefs.SetInt("BootCount", 999);
        PlayerPrefs.SetInt("RatingDone", 1);

        string url = string.Empty;
        url = "market://details?id=com.galdetec.pakoforever";
        Application.OpenURL(url);

        Onwards();
    }

    /// <summary>
    /// Opens the given link without leaving the scene.
    /// </summary>
    public void Goto(string myUrl)
    {
        if (SoundManager.Instance != null)
        {
            SoundManager.Instance.MenuClick();
        }
        Application.OpenURL(myUrl);
    }

    public void Onwards()
    {
        if (SoundManager.Instance != null)
        {
            SoundManager.Instance.MenuClick();
        }
        MySceneLoader.LoadLevel(whereTo);
    }

    /// <summary>
    /// Unlike NotNow and RateApp, this is not guarded by clicked.
    /// </summary>
    public void AcceptAgreement()
    {
        if (SoundManager.Instance != null)
        {
            SoundManager.Instance.MenuClick();
        }

        PlayerPrefs.SetInt("AgreementDone", 1);
        MySceneLoader.LoadLevel(whereTo);
    }

}
