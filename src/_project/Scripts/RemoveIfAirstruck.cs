/*
 * Checks GameManager every frame, and once enemies are being removed it flashes at this object and
 * destroys it.
 */
using UnityEngine;

public class RemoveIfAirstruck : MonoBehaviour {

    void Update()
    {
        if (GameManager.Instance.enemiesBeingRemoved())
        {
            GameManager.Instance.Flash(transform.position);
            Destroy(gameObject);
        }
    }

}
