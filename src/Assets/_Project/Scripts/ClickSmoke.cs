using UnityEngine;

public class ClickSmoke : MonoBehaviour {
	public GameObject smoke;
	public ParticleSystem myParticles;


	// Use this for initialization
	void Awake () {
		myParticles.enableEmission = false;
		myParticles.Stop();
	}
	
	// Update is called once per frame
	void Update () {
		// Each frame a locked car is clicked, the particles are stopped and replayed, restarting
		// the smoke.
		if (!GeneralManager.Instance.isCurrentUnlocked()){
			if (GeneralManager.Instance.isLockedClicked()){
				myParticles.enableEmission = false;
				myParticles.Stop();
				myParticles.enableEmission = true;
				myParticles.Play();
			}
		}
		
	}
}
