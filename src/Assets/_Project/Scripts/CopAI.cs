/*
 * Steers a cop toward the target GameManager gives it, turning on the ground plane and setting its
 * Rigidbody velocity each frame. OnEnable and OnDisable register and unregister the cop with the
 * manager, skipping this when no manager exists. Frozen cops stand still; after game over or with
 * no target they slow to a stop.
 */
using UnityEngine;

// cop car: turns toward its target and drives by its Rigidbody, in the units CarCtrl drives the player's car
public class CopAI : MonoBehaviour
{
    private Transform target;
    private Rigidbody rb;
    private MyCollision myCol;
    private Vector3 curVel = Vector3.zero;
    private float friction = 2f;     // as CarManager's friction: velocity = forward * friction * speed
    private float turnSpeed = 2.5f;
    private float topSpeedAt = 120f; // seconds into the game when the cops reach getEnemyTopSpeed()

    void Awake()
    {
        rb = GetComponent<Rigidbody>();
        myCol = GetComponent<MyCollision>();
    }

    void OnEnable()
    {
        curVel = Vector3.zero;
        if (GameManager.Instance == null) { return; }
        target = GameManager.Instance.getPlayerTransform();
        GameManager.Instance.AddEnemy(gameObject);
    }

    void OnDisable()
    {
        if (GameManager.Instance == null) { return; }
        GameManager.Instance.RemoveEnemy(gameObject);
        GameManager.Instance.ReleaseEnemy(transform);
    }

    public void UpdateTarget(Transform t)
    {
        target = t;
    }

    void Update()
    {
        GameManager gm = GameManager.Instance;
        if (gm == null || !gm.isGameStarted() || gm.isPaused()) { return; }

        if (myCol != null && myCol.isFrozen())
        {
            rb.velocity = Vector3.zero;
            return;
        }

        if (gm.isGameOver() || target == null)
        {
            // slow to a stop
            curVel = Vector3.Lerp(curVel, Vector3.zero, Time.deltaTime * 2f);
            rb.velocity = Vector3.Lerp(rb.velocity, Vector3.zero, Time.deltaTime * 2f);
            return;
        }

        Vector3 dir = target.position - transform.position;
        dir.y = 0f;
        if (dir.sqrMagnitude > 0.01f)
        {
            transform.rotation = Quaternion.Slerp(transform.rotation, Quaternion.LookRotation(dir, Vector3.up), Time.deltaTime * turnSpeed);
        }

        // The speed rises from the manager's initial to its top enemy speed over the first 120 s
        // of time score; Mathf.Lerp clamps, so at 60 s it is halfway and from 120 s on it stays at
        // top speed.
        float speed = Mathf.Lerp(gm.getEnemyInitSpeed(), gm.getEnemyTopSpeed(), gm.getTimeScore() / topSpeedAt);
        // The Lerp rate is friction squared, 4 per second; at 60 frames a second curVel closes
        // about 7% of the gap per frame.
        curVel = Vector3.Lerp(curVel, transform.forward * friction, Time.deltaTime * friction * friction);
        Vector3 vel = curVel * speed;
        // The vertical velocity is kept from physics, so gravity still acts on the cop.
        vel.y = rb.velocity.y;
        rb.velocity = vel;
    }
}
