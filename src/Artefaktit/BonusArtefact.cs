/*
 * A pickup that, while enabled, drifts toward the player and hides itself after its lifespan or
 * when touched. OnEnable schedules Warning, which starts the blinker, and Remove, which
 * deactivates the object. OnDisable cancels both, so a reused object starts its countdown fresh.
 */
using UnityEngine;

public class BonusArtefact : MonoBehaviour {

	public Renderer rendi;
    public float lifespan=6.0f;
    private float blinkDuration=2.0f;
    private bool warning;

    public Blinky blinker;

    void OnEnable()
    {
        // Clears timers left from an earlier activation so a re-enabled object is not removed
        // early.
        CancelInvoke();
        warning=false;
        blinker.enabled=false;
        rendi.enabled=true;
        // With the defaults, Warning fires at 6 - 2 = 4 seconds and Remove at 6 seconds.
        Invoke("Warning",lifespan-blinkDuration);
        Invoke("Remove", lifespan);
    }

    void OnTriggerEnter(Collider other)
    {
        if (GameManager.Instance.isGameOver())
        {
            return;
        }
        MyDebug.Log(other.gameObject.name + " picked up " + this.gameObject.name);
        Pickup();
    }

    void Update()
    {
        blinker.enabled = warning;
        Move();
    }

    void Warning()
    {
        warning = true;
    }

    void Pickup()
    {
        GameManager.Instance.ItemPicked(transform.position);
        Remove();
    }

    void Remove()
    {
        warning = false;
        this.gameObject.SetActive(false);
    }

    void OnDisable()
    {
        CancelInvoke();
        warning = false;
    }

    void Move() {
        if (GameManager.Instance.isGameOver ())
        {
            return;
        }
        Transform targetti = GameManager.Instance.getPlayerTransform ();
        if (targetti == null) {
            return;
        }
        Vector3 targetPos = targetti.position;

        Vector3 moveDirection = (targetPos - transform.position).normalized;
        // The +4 keeps the artefact moving even when car speed is zero, provided friction,
        // rotModifier and turbo are nonzero.
        transform.Translate (moveDirection * Time.deltaTime * (CarManager.Instance.friction*CarManager.Instance.rotModifier*CarManager.Instance.turbo * (CarManager.Instance.speed+4)), Space.World);
    }
}
