/*
 * Once enabled, the drone runs for 8 s, lerping toward a point 6 m above and 4 m to the right of
 * its master. Every second it scans the manager's active enemies for the nearest by squared
 * distance that is active and not already under attack, marks it attacked, blows it up through
 * MyCollision and releases it. Reset and OnDisable release any held target, and Reset deactivates
 * the drone.
 */
using UnityEngine;

// the drone power-up: keeps beside its master and blows up the nearest cop about once a second, for 8 seconds
public class DroneCtrl : MonoBehaviour
{
    private Transform master;
    private Transform target;
    private float endTime;
    private float nextAttack;
    private float lifespan = 8f;
    private float attackRate = 1f;

    public void SetMaster(Transform t)
    {
        master = t;
    }

    public void Reset()
    {
        ReleaseTarget();
        endTime = 0f;
        nextAttack = 0f;
        gameObject.SetActive(false);
    }

    void OnEnable()
    {
        // Timers restart on each enable, so the first attack comes 1 s after the drone appears.
        endTime = Time.time + lifespan;
        nextAttack = Time.time + attackRate;
    }

    void OnDisable()
    {
        ReleaseTarget();
    }

    void Update()
    {
        // Checked before moving or attacking, so an expired drone does nothing more that frame.
        if (Time.time > endTime) { Reset(); return; }

        if (master != null)
        {
            Vector3 wanted = master.position + Vector3.up * 6f + master.right * 4f;
            transform.position = Vector3.Lerp(transform.position, wanted, Time.deltaTime * 3f);
        }

        if (Time.time > nextAttack)
        {
            nextAttack = Time.time + attackRate;
            Attack();
        }
    }

    void Attack()
    {
        GameManager gm = GameManager.Instance;
        if (gm == null || gm.isGameOver()) { return; }

        float nearest = float.MaxValue;
        foreach (GameObject cop in gm.activeEnemies)
        {
            if (cop == null || !cop.activeInHierarchy || gm.isEnemyUnderAttack(cop.transform)) { continue; }
            float d = (cop.transform.position - transform.position).sqrMagnitude;
            if (d < nearest) { nearest = d; target = cop.transform; }
        }
        if (target == null) { return; }

        gm.AttackEnemy(target);
        MyCollision col = target.GetComponent<MyCollision>();
        if (col != null) { col.KillByExplosion(); }
        // Releasing right after the kill leaves no target held between attacks.
        ReleaseTarget();
    }

    void ReleaseTarget()
    {
        if (target != null && GameManager.Instance != null) { GameManager.Instance.ReleaseEnemy(target); }
        target = null;
    }
}
