using UnityEngine;

// ends the game when the player's car goes inactive or is destroyed during a game
public class PlayerDeath : MonoBehaviour
{
    private bool disabled;

    // the car is being replaced (HotSwapPlayer)
    public void DisableMe()
    {
        disabled = true;
    }

    void OnDisable() { Busted(); }
    void OnDestroy() { Busted(); }

    void Busted()
    {
        if (disabled || GameManager.Instance == null) { return; }
        if (GameManager.Instance.isGameStarted() && !GameManager.Instance.isGameOver())
        {
            GameManager.Instance.GameOver();
        }
    }
}
