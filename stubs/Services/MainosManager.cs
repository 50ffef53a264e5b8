// Stands in for the game's ad manager and its ad network (interstitials, banner, no-ads purchase); the network's part is logged.
using UnityEngine;

public class MainosManager : MonoBehaviour
{
    public static MainosManager Instance;
    const string PurchasedKey = "NoAdsPurchased";
    int adCounter;

    void Awake()
    {
        if (Instance != null && Instance != this) { Destroy(gameObject); return; }
        Instance = this;
        DontDestroyOnLoad(gameObject);
    }

    public void MakePurchase()
    {
        PlayerPrefs.SetInt(PurchasedKey, 1);
        DestroyBanner();
        Debug.Log("Ads: no-ads purchase recorded");
    }

    public bool isAlreadyPurchased() { return PlayerPrefs.GetInt(PurchasedKey) == 1; }

    // Whether an interstitial is due: every third call, never once no-ads is bought.
    public bool MainosKatko()
    {
        adCounter++;
        return !isAlreadyPurchased() && adCounter % 3 == 0;
    }

    public void RewindAdCounter() { adCounter = 0; }

    public void RequestInterstitial()
    {
        if (isAlreadyPurchased()) return;
        Debug.Log("Ads: would request an interstitial from the ad network");
    }

    public void ShowInterstitial()
    {
        if (isAlreadyPurchased()) return;
        Debug.Log("Ads: would show the interstitial");
    }

    public void DestroyBanner() { Debug.Log("Ads: would destroy the banner"); }
}
