/*
 * Makes an object chase a point a set distance behind its target and draws a line toward just
 * behind the target. Velocity eases toward that point, the object faces its motion, its child
 * spins by how far it still has to go, and its height is pinned. After game over, direction and
 * speed decay toward zero and the line shrinks back onto the object.
 */
using UnityEngine;

public class Moukari : MonoBehaviour {
    
    public Transform target;
	private float friction = 1.25f;
	private float speed=5f;
	private Vector3 curVel;
	private float maxDist=8;
	private float offset=8;
    private float[] randomOffset=new float[] { 8,11,14 };
	private Vector3 targetDir;
	public SphereCollider myCollider;
	public LineRenderer lineRenderer;
	private Vector3 wantedPos;
	private Vector3 lineEndPos;
    private float heightPosFix=1.4f;
    public Transform child;

    public void SetTarget(Transform targetti, int pelaaja)
    {
		target=targetti;
        // Picks 8, 11 or 14 units behind the target; Update keeps aiming at that point.
        offset = randomOffset[UnityEngine.Random.Range(0, randomOffset.Length)];
        transform.position = target.position - target.forward * offset;
    }

	void Start () {
        GameManager.Instance.Flash(transform.position);
		target = GameManager.Instance.getPlayerTransform();
        // Just under half the object's y scale; used every frame as its fixed height.
        heightPosFix = transform.localScale.y / 2 * .95f;
        friction += UnityEngine.Random.Range(-.3f, .3f);
	}
	
	void OnDisable(){
		target = null;
	}

	void Update () {
        if (!GameManager.Instance.isGameOver())
        {
            wantedPos = (target.position - target.forward * offset);
            targetDir = (wantedPos - transform.position);
            DrawLine();
        }
        else
        {            
            targetDir = Vector3.Lerp(targetDir, Vector3.zero, Time.deltaTime);
            speed = Mathf.Lerp(speed, 0, Time.deltaTime);
            RemoveLine();
        }
		// Friction is squared, so with the base 1.25 the blend rate is about 1.56 per second.
		curVel = Vector3.Lerp (curVel, targetDir, friction*friction * Time.deltaTime);
		transform.Translate (curVel * speed * Time.deltaTime,Space.World);

		float dirAmount = targetDir.magnitude*0.9f;
		if(dirAmount>0f)
			transform.rotation=Quaternion.LookRotation(curVel,Vector3.up);
		// Spin per frame grows with the remaining distance but is capped at 30 degrees.
		child.Rotate (child.right*Mathf.Clamp(dirAmount,0,30f),Space.World);

        // Pins height after moving, so movement never lifts or sinks the object.
        Vector3 tmppi = transform.position;
        tmppi.y = heightPosFix;
        transform.position = tmppi;
    }

	void RemoveLine(){
        lineEndPos = Vector3.Lerp (lineEndPos,transform.position,Time.deltaTime*8f);
        if (lineRenderer)
        {
            lineRenderer.SetPosition(0, transform.position);
            lineRenderer.SetPosition(1, lineEndPos);
        }
	}

	void DrawLine(){
		lineEndPos = (target.position - target.forward);
		if (lineRenderer) {
			lineRenderer.SetPosition (0, transform.position);
			lineRenderer.SetPosition (1, lineEndPos);
		}
	}
}
