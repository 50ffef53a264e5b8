/*
 * Launches the rigidbody forward when it starts and can keep its speed capped at that launch value
 * afterwards.
 */
using UnityEngine;

public class SetVelocity : MonoBehaviour {

    public Rigidbody rb;
    public int force = 15;
    public bool limitVelo;

	// Use this for initialization
	void Start ()
    {
        rb.isKinematic = true;
        rb.isKinematic = false;
        // VelocityChange ignores mass, so force is added directly as speed, for example 15 units
        // per second along forward.
        rb.AddForce(transform.forward * force, ForceMode.VelocityChange);
	}
	
	void Update ()
    {
	    if (limitVelo)
        {
            // A faster velocity is scaled down to force with its direction kept, so a speed of 20
            // becomes 15.
            if (rb.velocity.magnitude > force)
            {
                Vector3 temp = rb.velocity.normalized;
                temp *= force;
                rb.velocity = temp;
            }
        }
	}

}
