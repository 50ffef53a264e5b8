/*
 * Restarts the particle system each time the pooled object is activated and stops it when the
 * object is deactivated back into its pool.
 */
using UnityEngine;

public class PooledParticleHelper : MonoBehaviour {

    public ParticleSystem myParticles;

    void OnEnable()
    {
        myParticles.enableEmission = true;
        myParticles.Play();
    }

    void OnDisable()
    {
        myParticles.enableEmission = false;
        myParticles.Stop();
    }

}
