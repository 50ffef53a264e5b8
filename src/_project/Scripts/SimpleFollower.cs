/*
 * Snaps this object onto a target for 0.8 seconds after SetTarget, skipping any frame in which the
 * target jumped too far.
 */
using UnityEngine;

public class SimpleFollower : MonoBehaviour {

    private Transform me;
    private Transform target;
    private float lifespan = 0.8F;
    private float timer;

    private Vector3 myLastPos;

    public void SetTarget(Transform wantedTarget)
    {
        target = wantedTarget;
        myLastPos = target.position;
        timer = Time.time + lifespan;
    }

    void Start()
    {
        me = transform;
    }

	void Update () {

        // Following also pauses while the target is inactive.
        if (target == null || !target.gameObject.activeInHierarchy || Time.time > timer)
            return;

        // did not move too fast, all is good
        if ((myLastPos - target.position).sqrMagnitude < 25.0F)
        {
            me.position = target.position;
        }

        // The follower has usually just moved onto the target, so this normally stores the
        // target's position. After a skipped jump, it stores the follower's own position instead.
        myLastPos = me.position;
	}
}
