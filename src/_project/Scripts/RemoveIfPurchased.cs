/*
 * Destroys its GameObject in the first frame MainosManager reports the purchase. Without a
 * MainosManager it does nothing.
 */
using UnityEngine;

public class RemoveIfPurchased : MonoBehaviour {

	
	void Update ()
    {
        if (MainosManager.Instance != null)
        {
            if (MainosManager.Instance.isAlreadyPurchased())
                Destroy();
        }
	}

    /// <summary>
    /// A private overload with no parameters, separate from Object.Destroy, which it calls on the
    /// whole GameObject.
    /// </summary>
    private void Destroy()
    {
        Destroy(this.gameObject);
    }

}
