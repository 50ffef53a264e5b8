/*
 * Destroys its GameObject whenever it is disabled, so deactivating it removes it for good.
 */
using UnityEngine;

public class RemoveOnDisable : MonoBehaviour {

    void OnDisable()
    {
        Destroy(gameObject);
    }

}
