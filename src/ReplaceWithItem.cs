/*
 * Swaps a placeholder for a spawned item when something on layer 9 enters this trigger. It
 * flashes, hides the replaceable object at once, and after 0.45 seconds plays the optional sound,
 * spawns the item here and deactivates itself.
 */
using UnityEngine;
using System.Collections;

public class ReplaceWithItem : MonoBehaviour {

    private bool isDone;
    public AudioSource mySFX;
    public GameObject replaceable;

    void Start()
    {
        isDone = false;
    }

    void OnTriggerEnter(Collider other)
    {
        // isDone makes the swap happen only once, even if several colliders enter.
        if (!isDone && other.gameObject.layer == 9)
        {
            isDone = true;
            GameManager.Instance.Flash(transform.position);
            replaceable.SetActive(false);
            StartCoroutine(ItemPlease());
        }
    }

    IEnumerator ItemPlease()
    {
        yield return new WaitForSeconds(0.45F);
        if (mySFX)
            mySFX.Play();
        GameManager.Instance.SpawnItem(transform.position);
        gameObject.SetActive(false);
    }

}
