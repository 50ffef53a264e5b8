// Stands in for the game's Google Play Games manager (sign-in, leaderboards, achievements, cloud save); never signed in here, each call is logged.
using UnityEngine;

public class GPManager : MonoBehaviour
{
    public static GPManager Instance;

    void Awake()
    {
        if (Instance != null && Instance != this) { Destroy(gameObject); return; }
        Instance = this;
        DontDestroyOnLoad(gameObject);
    }

    public bool IsUserAuthenticated() { return false; }
    public void SignIn() { Debug.Log("Google Play Games: would sign in; sign-in is not available here"); }
    public void SignOut() { Debug.Log("Google Play Games: would sign out (not signed in)"); }
    public void showUI() { Debug.Log("Google Play Games: would show the achievements UI"); }
    public void ShowScores(string leaderboardId) { Debug.Log("Google Play Games: would show leaderboard " + leaderboardId); }
    public void LoadRank(string board) { Debug.Log("Google Play Games: would load the player's rank on " + board); }
    public void ReportAchievementProgress(string id, float progress) { Debug.Log("Google Play Games: would report achievement " + id + " at " + progress + "%"); }
    public void SaveToCloud() { Debug.Log("Google Play Games: would save the game to the cloud"); }
    public void LoadFromCloud() { Debug.Log("Google Play Games: would load the game from the cloud"); }
}
