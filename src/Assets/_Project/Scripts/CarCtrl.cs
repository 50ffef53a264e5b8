/*
 * Drives the player's car each frame from touch, keyboard or axis input, using the tuning values
 * held by the CarManager singleton and writing to it too (turbo, accel, friction through Sladitus
 * and Pito). Update does nothing while the game is paused, not started or over. Otherwise it reads
 * input, detects double taps and the item button, tilts the visible body and counts down turbo,
 * then Drive writes the rigidbody's velocity. Ctrl must run before Drive, because Drive only
 * applies the curVel and wantedAngularVelocity that Ctrl computed. Distance travelled is summed
 * every frame and reported once, when the component is disabled.
 */
using UnityEngine;

public class CarCtrl : MonoBehaviour
{
    private Rigidbody rb;       
    
    private float turnAngle;    
    /// <summary>
    /// Eased toward +1 or -1 while a direction is held, and set straight to 0 when nothing is held.
    /// </summary>
    private float steer;
    

    public bool  skid = true;

    Vector3 curVel = Vector3.zero;
    Vector3 wantedAngularVelocity = Vector3.zero;
    public Transform carBody;
    /// <summary>
    /// Which half of the screen the last single touch was on: 1 is right, -1 is left. A touch
    /// exactly on the centre line leaves the old value in place.
    /// </summary>
    private int side;
    private float angle;



    private bool playerDidInput= false;
    private bool achievementDone = false;

    [SerializeField]
    private bool grounded = true;

    /// <summary>
    /// Deadline for the next tap of a double tap. PositiveInfinity means no tap window is open.
    /// </summary>
    private float nextTouchTime;
    private int touchCounter;
    float doubleTouchMaxDelay = 0.3f;

    private float mileage;
    private bool mileageUpdated = false;


    void Start()
    {
        rb = GetComponent<Rigidbody>();
        // Runs after field initializers, so useGravity (declared further down) is already true
        // here.
        rb.useGravity = useGravity;

        mileage = 0;
        mileageUpdated = false;
    }


    void Update()
    {
        // don't allow control if player has finished, has not started yet, or paused the game
        if (GameManager.Instance.isPaused() ||
            !GameManager.Instance.isGameStarted() ||
            GameManager.Instance.isGameOver())
        {
            return;
        }
    
        
        // Input is read before Tilting and Drive so they use this frame's steer and velocity.
        Ctrl();
        Double();
        UseItemInput();

        Tilting();

        
        // Boost sets turbo above 1 (1.3 to 1.45, depending on the preset), and it drains by
        // deltaTime. A turbo of 1.3 lasts about 0.3 s, during which wantedVel in Ctrl is 1.3 times
        // larger. Tilting has already run this frame, so it sees last frame's accel.
        if (CarManager.Instance.turbo > 1f){
            CarManager.Instance.accel= -1f;
            CarManager.Instance.turbo -= Time.deltaTime;
            GameManager.Instance.EnemyClose(true);
        } else {
             CarManager.Instance.turbo = 1f;
            CarManager.Instance.accel= 0f;
            GameManager.Instance.EnemyClose(false);
        }
        
        Drive();
    }

    public int getMySteering(){
        if (steer >0){ return 1;}
        else if (steer <0){ return -1;}
        return 0;
    }
  
    bool useGravity = true;
    
    void Ctrl()
    {
        if (Input.touchCount == 1){
            playerDidInput = true;
            // Screen.width / 2 is integer division, so on a 1081-pixel-wide screen the split is at
            // x = 540.
            if (Input.GetTouch(0).position.x > Screen.width / 2){
                side = 1;
            } else if (Input.GetTouch(0).position.x < Screen.width/2){
                side = -1;
            }
        }


        // && binds tighter than ||, so this reads (touch and right side) or D or axis > 0.25. If
        // both directions are held, right wins.
        if (Input.touchCount > 0 && side > 0 ||
        Input.GetKey(KeyCode.D) || Input.GetAxis("Horizontal") > 0.25f)
        {
            playerDidInput = true;
            // At 60 fps with turnSpeed 4.65, t is about 0.078, so steer covers about 8% of the
            // remaining gap to 1 each frame.
            steer = Mathf.Lerp(steer, 1,  Time.deltaTime * CarManager.Instance.turnSpeed);
        }
        else if (Input.touchCount > 0 && side < 0 ||
        Input.GetKey(KeyCode.A) || Input.GetAxis("Horizontal") < -0.25f)
        {
            playerDidInput = true;
            steer = Mathf.Lerp(steer, -1, Time.deltaTime * CarManager.Instance.turnSpeed);
        }
        else
        {
            steer = 0;
        }

        // Time.time counts from application start, not from race start.
        if(!playerDidInput && Time.time>10){
            if(!achievementDone){
                if(!GameManager.Instance.isGameOver()){
                    MyDebug.Log("ACHIEVEMENT: NO INPUT GIVEN FOR 10 SECONDS");
                    achievementDone = true;
                }
            }
        }
        
        Friction();



        
        turnAngle = steer * CarManager.Instance.turnSpeed;
        // With steer 1, turnSpeed 4.65 and both modifiers at their defaults: 4.65 × 4.65 × 1 ×
        // 0.022 × 30 ≈ 14.3 rad/s about the up axis.
        wantedAngularVelocity = Vector3.up * turnAngle  * CarManager.Instance.rotModifier *0.022f * CarManager.Instance.rotConstant;


        // Friction also sets the target speed. At friction 2, rotModifier 1 and turbo 1 the
        // magnitude is 2, which Drive multiplies by speed (2 × 11.3 = 22.6 units/s).
        Vector3 wantedVel = transform.forward * 
        CarManager.Instance.friction *CarManager.Instance.rotModifier* CarManager.Instance.turbo;

        
        if(CarManager.Instance.Handbrake() && !CarManager.Instance.isExternalEffect()){
            // With the handbrake held the catch-up rate is only dt × frictionModifier, so curVel
            // lags behind the car's heading and the car slides.
            curVel = Vector3.Lerp(curVel, wantedVel, Time.deltaTime * CarManager.Instance.frictionModifier);
        }
        else{
            // The normal catch-up scales with friction squared. At friction 2 and 60 fps, t ≈ 4 ×
            // 0.0167 ≈ 0.067 per frame.
            curVel = Vector3.Lerp(curVel, wantedVel,CarManager.Instance.friction * CarManager.Instance.friction* Time.deltaTime*CarManager.Instance.frictionModifier);
        }

        // Amok mode replaces the computed velocity outright with a fixed forward speed of 3,
        // before the speed multiplier.
        if (GameManager.Instance.isAmok()){
            curVel = transform.forward *3;
        }
        
        Skidmarks();

        // Uses rb.velocity, which is still the value Drive set in the previous frame.
        AccumulateMileage();
    }


    void Drive()
    {
        // Both values are assigned directly each frame, replacing whatever the physics step
        // produced.
        rb.angularVelocity = wantedAngularVelocity;
        rb.velocity = curVel * CarManager.Instance.speed;
        
        // Grounded status comes from world height alone: any y above 0.05 counts as airborne.
        float round = transform.position.y;
        if(round > 0.05f){
            grounded = false;
        } else {
            grounded = true;
        }

        if (round < -5f){
            Bump();
        }
    }


    void Friction()
    {   
        // Vector3.Angle gives the unsigned angle between the sliding velocity and the heading,
        // from 0 to 180 degrees.
        if (steer !=0){ 
            angle = Vector3.Angle(curVel,transform.forward);
        } else {
            angle = 0;
        }
        
        if(steer!=0 && 
        angle < CarManager.Instance.angleLimit &&
        angle > -CarManager.Instance.angleLimit)
        {
            // While steering within angleLimit, friction eases toward the preset's sideFriction. A
            // lower friction shortens wantedVel and slows curVel's catch-up in Ctrl.
            CarManager.Instance.Sladitus();
        }
        else{
            CarManager.Instance.Pito();
        }
    }



    public void Tilting(){
        // accel × 5 goes into the X slot of Euler and the steer tilt into the Z slot. For example,
        // steer 1 with tiltAngle 19 targets a 19° roll.
        float tiltAroundZ = CarManager.Instance.accel *5;
        float tiltAroundY = steer * CarManager.Instance.tiltAngle;

        Quaternion target = Quaternion.Euler(tiltAroundZ,0,tiltAroundY);

        if (carBody){
            // Dampen towards the target rotation
            carBody.localRotation = Quaternion.Slerp(carBody.localRotation, target,Time.deltaTime * CarManager.Instance.tiltSpeed);
        }
    }




    void Skidmarks()
    {
        // Comparing sqrMagnitude with (0.8 × friction)² avoids a square root. At friction 2,
        // skidding starts below a curVel length of 1.6 (squared 2.56), or whenever |steer| exceeds
        // 0.7.
        if(!CarManager.Instance.isExternalEffect() && (steer > 0.7f || steer < -0.7f || 
        (curVel.sqrMagnitude < CarManager.Instance.friction*.8f*(CarManager.Instance.friction*0.8f))))
        {
            skid = true;
        }
        else {
            skid = false;
        }
    }

 
    
    void Bump(){
        MyDebug.Log("death");
    }
    
    void Double(){
        // The first frame finds nextTouchTime 0 and opens an infinite window. After that each new
        // touch counts and sets a 0.3 s deadline. Example: tap at t = 5.0 sets counter 1 and
        // deadline 5.3, and a tap at 5.2 reaches 2 and fires. Without a second tap the deadline
        // passes and the counter resets.
        if (Time.realtimeSinceStartup > nextTouchTime){
            nextTouchTime = float.PositiveInfinity; // first touch or first touch happened too long ago
            touchCounter = 0;
        } else {
            // if this is 2nd touch in time, increase touch counter
            if ((Input.touchCount == 1 && Input.GetTouch (0).phase  == TouchPhase.Began) || 
                (Input.touchCount == 2 && Input.GetTouch (1).phase  == TouchPhase.Began) ||
                (Input.touchCount == 2 && Input.GetTouch (0).phase  == TouchPhase.Began))
            {
                ++touchCounter;
                nextTouchTime = Time.realtimeSinceStartup + doubleTouchMaxDelay;
            }

            if(touchCounter == 2){
            
                nextTouchTime = float.PositiveInfinity;
                touchCounter = 0;
                MyDebug.Log("double down");
                CarManager.Instance.ManualGrip();
                GameManager.Instance.ItemActivated();
            }
        }
    }

    void UseItemInput(){
        if(Input.GetButtonDown("UseItem")){
            // Clearing the double-tap state keeps a pending tap from also activating an item.
            nextTouchTime = float.PositiveInfinity;
            touchCounter = 0;
            MyDebug.Log("use item");
            GameManager.Instance.ItemActivated();
        }
    }

    public void Boost(){
        CarManager.Instance.Turbo();
    }

    void AccumulateMileage()
    {
        // Accumulates distance in world units per second × seconds, including the speed
        // multiplier.
        mileage += rb.velocity.magnitude * Time.deltaTime;
    }

    public void OnDisable(){
        ReportMileage();
    }

    public void ReportMileage()
    {
        // Mileage is reported once at the end of the game
        if (mileageUpdated)
        {
            return;
        }
        // The flag is set before reporting, so a second OnDisable or direct call adds nothing.
        // Example: 1234.6 units is reported as 1235.
        mileageUpdated = true;

        // Rounds the float to an int and reports it to
        // the GeneralManager
        int milesAdded = (int)Mathf.Round(mileage);
        GeneralManager.Instance.UpdateMileage(milesAdded);
    }
}
