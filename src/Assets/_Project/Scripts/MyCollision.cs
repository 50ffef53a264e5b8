/*
 * Tracks health and the god, amok, shrunk, frozen and dead flags for one car, all reset on every
 * enable. A cop dies on touching anything other than the player, or the player too when the cop is
 * shrunk or the player is in god or amok mode; the player loses health on touching a live,
 * unshrunk cop. Die reports the crash to GameManager, places a pooled debris wreck and disables
 * the car; freezing delays that Die by 1 s.
 */
using UnityEngine;

// health and crashes of the player's car (layer 9, 17 = godmode cheat) and of cop cars (layer 10)
public class MyCollision : MonoBehaviour
{
    private int health = 1;
    private bool god, amok, shrunk, frozen, dead;
    private Vector3 origScale = Vector3.one;
    private Rigidbody rb;

    void Awake()
    {
        origScale = transform.localScale;
        rb = GetComponent<Rigidbody>();
    }

    void OnEnable()
    {
        // Cancelling pending Invokes and resetting every field lets a re-enabled car start fresh.
        CancelInvoke();
        health = 1;
        god = amok = shrunk = frozen = dead = false;
        transform.localScale = origScale;
    }

    void OnDisable()
    {
        CancelInvoke();
    }

    bool isCop() { return gameObject.layer == 10; }

    public int getHealth() { return health; }
    public void GainHealth(int amount) { health += amount; }
    public bool isFrozen() { return frozen; }

    public void SetGod(bool status)
    {
        god = status;
        ScaleMe scaler = GetComponent<ScaleMe>();
        if (scaler != null) { scaler.DoScale(status); }
        if (!status) { amok = false; }
    }

    public void SetAmok(bool status) { amok = status; }

    void OnCollisionEnter(Collision collision)
    {
        if (dead || GameManager.Instance == null) { return; }
        GameObject toinen = collision.gameObject;
        MyCollision toisenCol = toinen.GetComponent<MyCollision>();
        bool toinenPelaaja = GameManager.Instance.getPlayerTransform() != null && toinen == GameManager.Instance.getPlayerTransform().gameObject;

        if (isCop())
        {
            // Checks run in order: any non-player hit kills the cop, then a shrunk cop, then a
            // player in god or amok mode.
            if (!toinenPelaaja || shrunk || (toisenCol != null && (toisenCol.god || toisenCol.amok))) { Die(); }
        }
        else if (toinen.layer == 10 && toisenCol != null && !toisenCol.shrunk && !toisenCol.dead)
        {
            // Layer 17, god or amok all make the player immune to the hit.
            if (god || amok || gameObject.layer == 17) { return; }
            health--;
            // Health starts at 1, so one cop hit is fatal unless GainHealth raised it.
            if (health <= 0) { PlayerDies(); }
        }
    }

    void PlayerDies()
    {
        dead = true;
        GameManager.Instance.Explode(1, transform.position);
        gameObject.SetActive(false);
    }

    void Die()
    {
        // The dead check stops a second Die, e.g. a delayed freeze death after an airstrike kill.
        if (dead) { return; }
        dead = true;
        Vector3 pos = transform.position;
        GameManager.Instance.Explode(0, pos);
        GameObject romu = PoolManager.Instance.GetPooledDebrisExplosion();
        if (romu != null)
        {
            romu.transform.position = pos;
            romu.transform.rotation = transform.rotation;
            romu.SetActive(true);
        }
        GameManager.Instance.CarCrash();
        GameManager.Instance.CarCrash(pos);
        gameObject.SetActive(false);
    }

    // bombs: cops die, the player's car is not harmed
    public void KillByExplosion()
    {
        if (isCop()) { Die(); }
    }

    // airstrike
    public void ClearKill() { Die(); }

    public void FreezeKill()
    {
        if (dead || frozen) { return; }
        frozen = true;
        if (rb != null) { rb.velocity = Vector3.zero; rb.angularVelocity = Vector3.zero; }
        // Die is invoked by name 1 s later; OnDisable's CancelInvoke drops it if the car is
        // disabled first.
        Invoke("Die", 1f);
    }

    public void ShrinkMe()
    {
        shrunk = true;
        transform.localScale = origScale * 0.3f;
    }
}
