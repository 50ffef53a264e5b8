/*
 * Chases the player on the ground plane each frame while the game is running. It turns smoothly
 * toward the player and moves along its own facing, so it curves toward the target rather than
 * heading straight at it.
 */
using UnityEngine;

public class Runner : MonoBehaviour {

    public Rigidbody rb;
    public Transform target;
    public float speed = 6.0F;

    private Vector3 targetDir = Vector3.forward;
    private Vector3 wantedEuler;
    private float rotSpeed = 30.0F;
    private float lastTurnValue = 0F;

    void OnEnable()
    {
        if (GameManager.Instance != null)
            target = GameManager.Instance.getPlayerTransform();
    }

	void Update () {
        if (GameManager.Instance.isGameOver() || !GameManager.Instance.isGameStarted())
            return;
        Move();
	}

    private void Move()
    {
        // Fetched again every frame so that a replaced player transform is picked up.
        target = GameManager.Instance.getPlayerTransform();
        Vector3 flatTarget = target.position;
        targetDir = (flatTarget - transform.position).normalized;

        Quaternion rotTarget = Quaternion.LookRotation(targetDir);
        wantedEuler = rotTarget.eulerAngles;
        wantedEuler.x = 0;
        wantedEuler.z = 0;
        rotTarget = Quaternion.Euler(wantedEuler);
        // The interpolation factor is deltaTime * 30, for example 0.5 at 60 fps, so each frame
        // closes half the remaining angle. At 30 fps or slower the factor reaches 1 and the turn
        // completes in one frame.
        transform.rotation = Quaternion.Slerp(transform.rotation, rotTarget, Time.deltaTime * rotSpeed);
        lastTurnValue = transform.localEulerAngles.y;
        // Only the yaw is kept, which removes any tilt that the slerp leaves.
        transform.localEulerAngles = new Vector3(0, lastTurnValue, 0);

        transform.Translate(transform.forward * speed * Time.deltaTime, Space.World);
    }

}
