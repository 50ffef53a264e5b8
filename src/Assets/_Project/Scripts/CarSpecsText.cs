using UnityEngine;
using UnityEngine.UI;

// the car menu's text: the current car's name and its specs, or what unlocks it, while the menu is open
public class CarSpecsText : MonoBehaviour {
	private Text teksti;

	void Awake () {
		teksti = GetComponent<Text>();
	}

	void OnEnable () {
		Update();
	}

	void Update () {
		teksti.text = GeneralManager.Instance.getCurrentCarName() + "\n\n" + GeneralManager.Instance.getCurrentCarSpecs();
	}
}
