/*
 * Eases an object's scale toward a target where x and z are about scaling ±0.6 and y is 1.
 */
using UnityEngine;

public class Grower : MonoBehaviour {
	
	public Vector3 startscale = Vector3.one;
	private Vector3 endscale = Vector3.one;
	public float scaling=2f;
	public float speed = 2f;
    public bool randomize;
    public float min = 0.6f;
    public float max = 2f;

	void Start () {
        if (randomize)
        {
            startscale *= UnityEngine.Random.Range(min, max);
            scaling += UnityEngine.Random.Range(-0.25f, 0.25f);
        }
		transform.localScale = startscale;
		endscale = Vector3.one * scaling;
		endscale=new Vector3 ((1f*scaling)+UnityEngine.Random.Range(-0.6f,0.6f),1f,(1f*scaling)+UnityEngine.Random.Range(-0.6f,0.6f));
	}

	void Update () {
		// Lerping from the current scale slows the growth as it nears the target.
		transform.localScale = Vector3.Lerp (transform.localScale, endscale, Time.deltaTime * speed);
	}
}
