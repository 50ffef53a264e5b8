/*
 * Gives a rigidbody a single push and spin when it starts, optionally after setting a random
 * orientation, and then removes this component.
 */
using UnityEngine;

public class PushAndTurn : MonoBehaviour {

    public Rigidbody rb;
    public ForceMode forceMode;
    public bool randomize;

    public Vector3 pushDir = Vector3.forward;
    public Vector3 turnAxis = Vector3.forward;

    public float pushPower = 50.0f;
    public float turnPower = 50.0f;

    void Start()
    {
        if (randomize)
        {
            transform.rotation = Random.rotation;
            
        }

        if (pushPower != 0)
        {
            // AddForce and AddTorque take world-space vectors, so randomizing the rotation changes
            // neither the push direction nor the turn axis.
            rb.AddForce(pushDir * pushPower, forceMode);
        }

        if (turnPower != 0)
        {

            rb.AddTorque(turnAxis * turnPower, forceMode);
        }

        // Destroys only this component, not the GameObject.
        Destroy(this);
    }

}
