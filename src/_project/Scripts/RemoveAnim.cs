/*
 * Controls how a spawned object leaves play. It stays solid and visible until it is hit, its
 * lifespan ends, or, for delayed-explosion objects, it is detonated. It then freezes in place,
 * blinks until a deadline, and is finally deactivated or destroyed. GotHit, LifespanEnded and
 * Detonate are the ways into this removal phase; each sets deathTime and clears blinkingDisabled,
 * which is what Update waits for. OnEnable resets all state so a pooled object can be reused.
 */
using UnityEngine;

public class RemoveAnim : MonoBehaviour {

    private Renderer visibleMesh;
    private BoxCollider myCollider;
    private Rigidbody rb;
    private float minLifespan = 0.0F;

    public float destroyDelay = 10.0F;
    private float setBlinkRate = 0.135F;
    private float blinkRate = 0.135F;

    public float delayUntilActive = 0.0F;
    private bool renderOn = true;

    public bool destroy = false; // destroy object instead of inactivating
    public bool justBlink;

    private float lastBlink;
    private float deathTime;
    private bool blinkingDisabled = false;

    private float removingDelay = 1.1F;
    private float detonationTime = 1.55F; // how long after the hit does the bomb explode
    private bool origRbGravitySet = false;
    private bool origRbKinematicSet = false;

    private bool hitDone = false;

    public bool delayedExplosion = false;
    private bool detonated = false;

    void Awake()
    {
        // Delayed-explosion objects blink faster: 0.135 * 0.6 = 0.081 seconds.
        if (delayedExplosion)
            setBlinkRate *= 0.6F;

        if (!visibleMesh)
            visibleMesh = GetComponent<Renderer>();

        if (!myCollider)
            myCollider = GetComponent<BoxCollider>();

        if (!rb)
            rb = GetComponent<Rigidbody>();

        // The rigidbody's original settings are saved so that OnEnable can restore them after a
        // removal has frozen the body.
        origRbGravitySet = rb.useGravity;
        origRbKinematicSet = rb.isKinematic;
    }

    void OnEnable()
    {
        // Hits before this time are ignored. With delayUntilActive at 0, the object can be hit at
        // once.
        minLifespan = Time.time + delayUntilActive;
        detonated = false;

        blinkingDisabled = true;
        hitDone = false;
        rb.useGravity = origRbGravitySet;
        rb.isKinematic = origRbKinematicSet;

        myCollider.enabled = true;
        // Because blinking is still disabled, the next Update turns the mesh back on.
        Blink(false);
        if (destroy)
            Invoke("LifespanEnded", destroyDelay);
    }

    void Update()
    {
        if (blinkingDisabled)
        {
            if (!renderOn)
                Blink(true);
            return;
        }

        // The mesh stays visible for blinkRate and hidden for half of that, for example 0.135 s on
        // and 0.0675 s off.
        if (Time.time > blinkRate + lastBlink)
        {
            if (renderOn)
                Blink(false);
            else
                Blink(true);

            lastBlink = Time.time;
        }

        if (Time.time > deathTime)
        {
            RemoveDone();
        }
    }

    /// <summary>
    /// Runs only once. It starts a fire here, makes the body kinematic and non-colliding, and
    /// blinks for detonationTime. RemoveDone then calls WeakBomb.
    /// </summary>
    public void Detonate()
    {
        if (detonated)
            return;

        detonated = true;
        GameManager.Instance.IgniteFire(transform.position, detonationTime);

        myCollider.enabled = false;
        rb.useGravity = false;

        rb.isKinematic = true;
        blinkingDisabled = false;
        deathTime = Time.time + detonationTime;
    }

    public void GotHit()
    {
        // Delayed-explosion objects never take the normal hit path; a hit only starts the
        // detonation.
        if (delayedExplosion)
        {
            if (!detonated)
                Detonate();
            return;
        }

        if (hitDone || Time.time < minLifespan)
            return;

        // Cancels the pending LifespanEnded so it cannot restart the removal.
        CancelInvoke();
        hitDone = true;

        // justBlink objects keep colliding while they blink.
        if (!justBlink)
            myCollider.enabled = false;

        deathTime = Time.time + removingDelay;

        rb.useGravity = false;
        rb.isKinematic = true;
        blinkingDisabled = false;

        GameManager.Instance.Explode(0, transform.position);
    }

    public void LifespanEnded()
    {
        // Does nothing if a hit has already started removal. Otherwise it removes the object the
        // same way as a hit, but without an explosion and always disabling the collider.
        if (hitDone)
            return;
        hitDone = true;
        myCollider.enabled = false;
        deathTime = Time.time + removingDelay;
        rb.useGravity = false;
        rb.isKinematic = true;
        blinkingDisabled = false;
    }

    private void RemoveDone()
    {
        // Leaves the mesh visible whatever blink phase it was in.
        visibleMesh.enabled = true;
        // justBlink objects are never removed here and stay active.
        if (justBlink)
            return;

        if (detonated)
            GameManager.Instance.WeakBomb(transform.position);

        if (destroy)
        {
            Destroy(gameObject);
        }
        else
        {
            gameObject.SetActive(false);
        }
    }

    private void Blink(bool state)
    {
        visibleMesh.enabled = state;
        renderOn = state;
        if (renderOn)
            blinkRate = setBlinkRate;
        else
            blinkRate = setBlinkRate / 2.0F;
    }

    // for SmartBomb item - the enemy hit zone
    void OnCollisionEnter(Collision collision)
    {
        if (detonated)
            return;

        // Only collisions with layer 16 count as hits, and none do once the object is detonated.
        if (collision.gameObject.layer == 16)
            GotHit();
    }

}
