using UnityEngine;

// camera rig: stays put (the menu view) until ReleaseMovement, then follows its target smoothly
public class Follower : MonoBehaviour
{
    public float smoothing = 6f;

    private Transform target;
    private bool released;

    public void SetTarget(Transform t)
    {
        target = t;
    }

    public void ReleaseMovement()
    {
        released = true;
    }

    void LateUpdate()
    {
        if (!released || target == null) { return; }
        transform.position = Vector3.Lerp(transform.position, target.position, Time.deltaTime * smoothing);
    }
}
