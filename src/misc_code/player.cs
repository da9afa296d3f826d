/*
 * Drives a third-person shooter character: Update reads one-shot input such as dodge, jump, slow
 * motion, reload, weapon keys and firing, and FixedUpdate turns held input into velocity, yaw and
 * camera placement. The `jumpPressed` flag and the decaying `boost` vector carry intent from frame
 * input into physics steps. Aiming casts from the screen centre to point the gun, spawn bullets
 * and throw grenades, with gun stats coming from the attached inventory. On death the animated
 * skeleton, given kinematic limb bodies at start, is turned into a jointed ragdoll.
 */
using UnityEngine;

public class player : MonoBehaviour
{
    Camera cam;
    Rigidbody rb;
    /// <summary>
    /// Dodge cooldown in real seconds; Start sets it to zero so the first dodge is available at
    /// once.
    /// </summary>
    float btnTimer = 3;
    /// <summary>
    /// Vertical speed kept across physics steps so gravity and jumps accumulate in move().
    /// </summary>
    float vert;
    bool jumpPressed; //space is read in Update, used by the next physics step
    /// <summary>
    /// Also used as a countdown by aim(): each frame subtracts elapsed time, and a shot is allowed
    /// only at zero or below.
    /// </summary>
    float fireRate = 0.3f; //delay in seconds between shots
    /// <summary>
    /// Camera pitch in degrees, built up from mouse Y and held between -30 and 80.
    /// </summary>
    float crossHeight;
    float speed = 2;
    /// <summary>
    /// Extra world-space velocity from a dodge, added on top of walking velocity and faded out each
    /// frame.
    /// </summary>
    Vector3 boost;
    public float health = 100;
    bool alive = true;
    GameObject gun;

    public GameObject bullet;
    public GameObject grenade;
    
    bool slow;

    public int weaponNum;
    GameObject[] weapons;

    inventory inv;
    Animator anim;
    bool aiming;

    [SerializeField] ParticleSystem shells;

    // Use this for initialization
    void Start()
    {
        cam = Camera.main;
        // Emission is switched off but the system is playing, so each shot's Emit(1) spawns
        // exactly one shell with no steady stream.
        shells.enableEmission = false;
        shells.Play();
        anim = GetComponent<Animator>();
       inv = GetComponent<inventory>();
        // Needs `inv` from the line above; the countdown starts at the selected gun's delay.
        fireRate = inv.guns[weaponNum].fireRate;
        btnTimer = 0;
        boost = Vector3.zero;
        rb = GetComponent<Rigidbody>();
        
       
        gun = transform.Find("Gun").gameObject;
       
        // Collected once, so weapon objects tagged later are not shown or hidden by
        // weaponSwitch().
        weapons = GameObject.FindGameObjectsWithTag("weapon");

        // Runs last because it needs the Armature and pelvis children found on this object.
        setupLimbs();
    }

    // Update is called once per frame
    void Update()
    {
        if (Input.GetKeyDown(KeyCode.M))
        {
            // Works even when dead; 101 damage kills from full health, and with the player's own
            // position as the source the knockback direction is zero.
            hurt(101, transform.position);
        }
        if (health > 0)
        {
            // Decay only runs while boost is non-zero; vectors under length 1 are zeroed so the
            // Lerp does not leave a tiny drift forever.
            if(boost.magnitude > Vector3.zero.magnitude)
            {
                //reset boost if its small enough
                if(Mathf.Abs(boost.magnitude) > 0 && Mathf.Abs(boost.magnitude) < 1)
                {
                    boost = Vector3.zero;
                }
                //slow down boost over time
                boost = Vector3.Lerp(boost, Vector3.zero, 3 * Time.deltaTime);
            }
           
            // Unscaled time keeps the 3-second cooldown in real seconds while slow motion is on.
            btnTimer -= 1 * Time.unscaledDeltaTime;
            weaponSwitch();
            modelLook();
            aim();
            if (btnTimer < 0)
            {
                // Middle mouse, and only while grounded() finds ground.
                if (Input.GetMouseButtonDown(2) && grounded())
                {
                    dodge();
                    btnTimer = 3;
                }
            }

            // This flag gates firing in aim(); the animator's aiming bool is set separately in
            // modelLook().
            if (Input.GetMouseButton(1))
            {
                aiming = true;
            }
            else
            {
                aiming = false;
            }
            if (Input.GetKeyDown(KeyCode.Space))
            {
                jumpPressed = true;
            }
            if (Input.GetKeyDown(KeyCode.Q))
            {
                slow = !slow;
                timeStop(slow);
            }
            if (Input.GetKeyDown(KeyCode.R))
            {
                // Starts a reload only when none is playing or queued and the clip is not full;
                // otherwise the trigger is cleared so a stale press cannot start one later.
                if (!animCheck(1, "Reload") && inv.guns[weaponNum].curClip < inv.guns[weaponNum].clipSize)
                {
                    inv.guns[weaponNum].reload();
                    anim.SetTrigger("reloading");
                }
                else
                {

                    anim.ResetTrigger("reloading");
                }

            }

        }
    }

    private void FixedUpdate()
    {

        // The camera keeps following after death; only mouse pitch input is ignored then.
        CamStick();
        if (health > 0)
        {
            move();
            // Cleared after move() has read it, so a Space press counts for one physics step only.
            jumpPressed = false;
            turn();
            // Runs after move() so that posing's zeroed velocity overrides the movement velocity
            // set earlier in this step.
            pose();
        }

    }
    private void LateUpdate()
    {
        if (health > 0)
        {
            // Runs again after the Animator has written the frame's pose, so the torso LookAt here
            // is not overwritten by animation.
            modelLook();
        }
    }
    private void toss(Vector3 target)
    {
        // Throwing is blocked while reloading or equipping on layer 1 and while rolling on layer
        // 0.
        if (!animCheck(1, "Reload") && !animCheck(1, "Equip") && !animCheck(0, "Roll"))
        {
            anim.ResetTrigger("throwing");
            anim.SetTrigger("throwing");
            // Spawns half a unit along the player's right plus up from the gun.
            GameObject grenadeClone = Instantiate(grenade, (gun.transform.position + (transform.right + transform.up) * 0.5f), gun.transform.rotation);
            Vector3 dir = target - gun.transform.position;

            // Speed grows with distance: a target 10 units away gives 30 units/s, plus the
            // player's own velocity.
            grenadeClone.GetComponent<Rigidbody>().velocity = (dir * 3) + rb.velocity;
        }
    }
    private void weaponSwitch()
    {
        if (!animCheck(1, "Reload") && !animCheck(1, "Equip"))
        {
            // Defaults to the current gun's name, so with no key pressed the loop below keeps the
            // current weapon shown.
            string wep = inv.guns[weaponNum].name;
            if (Input.GetKeyDown(KeyCode.Alpha1))
            {
                // Slot 0 is taken as the weapon whose object is named "beretta", slot 1 as
                // "shotgun"; these names must match the tagged objects.
                int pistol = 0;
                if (weaponNum != pistol)
                {
                    weaponNum = pistol;
                    wep = "beretta";

                    // Reset before set so a repeated press does not leave a second switch queued.
                    anim.ResetTrigger("switching");
                    anim.SetTrigger("switching");
                }
            }
            else if (Input.GetKeyDown(KeyCode.Alpha2))
            {
                int shotgun = 1;
                if (weaponNum != shotgun)
                {
                    weaponNum = shotgun;
                    wep = "shotgun";

                    anim.ResetTrigger("switching");
                    anim.SetTrigger("switching");
                }
            }
            // Every tagged weapon object is checked each frame; only the one whose name equals
            // `wep` stays active.
            foreach (GameObject weapon in weapons)
            {
                if (weapon.name != wep)
                {
                    weapon.SetActive(false);
                }
                else if (weapon.name == wep)
                {
                    weapon.SetActive(true);
                }
            }
        }
    }
    void pose()
    {

        // Holding Left Control on the ground freezes the body and steers a pose blend instead of
        // walking.
        if (Input.GetKey(KeyCode.LeftControl) && grounded())
        {
            float poseSpeed = 0.35f;
            rb.velocity = Vector3.zero;
            float x = anim.GetFloat("poseX");
            // Each physics step adds 0.35 times the axis, so a held key goes from 0 to the clamp
            // at 1 in three steps.
            x += Input.GetAxis("Horizontal") * poseSpeed;
            x = Mathf.Clamp(x, -1, 1);
            float y = anim.GetFloat("poseY");
            y += Input.GetAxis("Vertical") * poseSpeed;
            y = Mathf.Clamp(y, -1, 1);
            anim.SetBool("posing", true);
            anim.SetFloat("poseX", x);
            anim.SetFloat("poseY", y);
        }
        else
        {
            anim.SetBool("posing", false);
        }
    }
    private void modelLook()
    {
        Transform model = transform.Find("Armature");
        Vector3 lookDir;
        // Above 0.1 units/s the model faces its travel direction; otherwise it faces the body's
        // forward.
        if (rb.velocity.magnitude > 0.1)
        {
            lookDir = transform.position + rb.velocity;
        }
        else
        {
            lookDir = transform.position + transform.forward;
        }

        // Flattened to the model's height so LookAt only yaws the model.
        lookDir.y = model.transform.position.y;
        // Only a roll turns the model toward movement; in all other states it copies the body
        // rotation.
        if (animCheck(0, "Roll"))
        {
            model.LookAt(lookDir);
        }
        else
        {
            model.transform.rotation = transform.rotation;

        }
        anim.SetFloat("gunNum", weaponNum);
        if (Input.GetMouseButton(1))
        {
            if (!animCheck(0, "Roll"))
            {
                if (!animCheck(1, "Hurt") && !animCheck(1, "Equip"))
                {
                    anim.SetBool("aiming", true);
                    // The torso is pointed along the body's forward while aiming, unless a hurt or
                    // equip animation is playing.
                    model.Find("pelvis/torso").transform.LookAt(gameObject.transform.position + gameObject.transform.forward);

                }
            }
            else
            {
                anim.SetBool("aiming", false);
            }
        }
        else
        {
            anim.SetBool("aiming", false);
        }
    }
    void timeStop(bool b)
    {
        float time = 0.3f; 
        if (b)
        {
            Time.timeScale = time;
            // Physics step is kept at 0.02 seconds of game time, e.g. 0.006 real seconds at 0.3
            // scale.
            Time.fixedDeltaTime = Time.timeScale * .02f;
            speed = 2f / time;
        }
        else
        {
            Time.timeScale = 1f;
            Time.fixedDeltaTime = Time.timeScale * .02f;
            speed = 2f / time;
        }
    }
    void aim()
    {
        //firing speed
        fireRate -= 1 * Time.deltaTime;
        //layermask to raycast
        LayerMask mask = LayerMask.GetMask("Default", "Limbs");
        //hit vec3
        Vector3 target = Vector3.zero;
        //make raycast
        RaycastHit hit;
        // Ray from the centre of the screen, up to 100 units, against the Default and Limbs
        // layers.
        if (Physics.Raycast(cam.ViewportPointToRay(new Vector3(0.5f, 0.5f, 0)), out hit, 100, mask))
        {
            if (hit.transform != null)
            {
                gun.transform.LookAt(hit.point);

                //ray from gun to hit point
                Debug.DrawRay(gun.transform.position, hit.point - transform.position, Color.green);
                //throw grenade
                if (Input.GetKeyDown(KeyCode.G))
                {
                    toss(hit.point);
                }
            }
        }
        else
        {
            // On a miss the gun aims 10 units along the screen-centre ray instead of at a hit
            // point.
            target = cam.ViewportPointToRay(new Vector3(0.5f, 0.5f, 0)).direction.normalized * 10;
            gun.transform.LookAt(gun.transform.position + target);
            Debug.DrawRay(gun.transform.position, target, Color.red);
            if (Input.GetKeyDown(KeyCode.G))
            {
                toss(gun.transform.position + target);
            }
        }
        //check for input on fire - mb1
        if (Input.GetMouseButtonDown(0))
        {
            // Firing needs a fresh left click while the right button is held, the delay elapsed,
            // the Aim state on layer 1, no roll, and rounds in the clip.
            if (aiming)
            {
                if (fireRate <= 0)
                {
                    if (animCheck(1, "Aim") && !animCheck(0, "Roll") && inv.guns[weaponNum].curClip > 0)
                    {
                        fireRate = inv.guns[weaponNum].fireRate;
                        float bulletSpeed = 50;
                        Vector3 direction;
                        // When the raycast missed, `hit` is left at its default with no transform,
                        // so the fallback direction is used.
                        if (hit.transform != null)
                        {
                            direction = (hit.point - gun.transform.position).normalized;
                        }
                        else
                        {
                            direction = target.normalized;
                        }
                        if(inv.guns[weaponNum].name == "shotgun")
                        {
                            // Eight pellets, each turned by a random angle of up to 5 degrees on
                            // every axis before the shared direction is applied.
                            for(int i = 0; i < 8; i++)
                            {
                                float spreadNum = 5;
                                Quaternion spread = Quaternion.Euler(Random.Range(-spreadNum, spreadNum), Random.Range(-spreadNum, spreadNum), Random.Range(-spreadNum, spreadNum));


                                GameObject bulletClone = Instantiate(bullet, gun.transform.position, gun.transform.rotation);
                                bulletClone.GetComponent<Rigidbody>().velocity = spread  * direction * bulletSpeed;
                                bulletClone.GetComponent<bullet>().dmg = inv.guns[weaponNum].damage;
                                bulletClone.GetComponent<bullet>().owner = this.gameObject;
                                // Pellets ignore the gun, every collider on the player and every
                                // bullet already in the scene, including earlier pellets of this
                                // same blast.
                                Physics.IgnoreCollision(gun.GetComponent<Collider>(), bulletClone.GetComponent<Collider>(), true);
                                foreach (Collider c in GetComponentsInChildren<Collider>())
                                {
                                    Physics.IgnoreCollision(c, bulletClone.GetComponent<Collider>(), true);
                                }
                                foreach (bullet b in GameObject.FindObjectsOfType<bullet>())
                                {
                                    Physics.IgnoreCollision(b.GetComponent<Collider>(), bulletClone.GetComponent<Collider>(), true);

                                }
                            }
                        }

                        else
                        {
                            // A single round ignores the gun and the player's colliders but not
                            // other bullets.
                            GameObject bulletClone = Instantiate(bullet, gun.transform.position, gun.transform.rotation);
                            bulletClone.GetComponent<Rigidbody>().velocity = direction * bulletSpeed;
                            bulletClone.GetComponent<bullet>().dmg = inv.guns[weaponNum].damage;
                            bulletClone.GetComponent<bullet>().owner = this.gameObject;
                            Physics.IgnoreCollision(gun.GetComponent<Collider>(), bulletClone.GetComponent<Collider>(), true);
                            foreach (Collider c in GetComponentsInChildren<Collider>())
                            {
                                Physics.IgnoreCollision(c, bulletClone.GetComponent<Collider>(), true);
                            }
                        }

                        // One shot, whether one bullet or eight pellets, costs one round and
                        // ejects one shell.
                        inv.guns[weaponNum].curClip--;
                        shells.Emit(1);

                    }
                }
            }
        }
    }

    /// <summary>
    /// Subtracts damage and, on death, pushes the body away from `caller`.
    /// </summary>
    public void hurt(int dmg, Vector3 caller)
    {
        health -= dmg;
        if (health <= 0)
        {
            die();
            Vector3 forceDir = transform.position - caller;
            forceDir.Normalize();
            // Integer division: 25 damage gives 25/10 = 2, times 2 = 2 units/s; 101 gives 10 times
            // 2 = 20.
            rb.velocity += forceDir * (dmg/10) * 2;
        }

    }

    /// <summary>
    /// Melee hit along the screen-centre ray, only acting when the hit point is within 1 unit of
    /// the player.
    /// </summary>
    public void meleeCast()
    {

        float knockback = 2;
        RaycastHit hit;
        Physics.Raycast(cam.ViewportPointToRay(new Vector3(0.5f, 0.5f, 0)), out hit, 20);
        if(hit.transform != null)
        {
            Debug.Log(hit.transform.name);
            if(Vector3.Distance(transform.position, hit.point) <= 1)
            {
                if (hit.transform.GetComponent<goon>())
                {
                    // A goon loses 15 health and is knocked back only when that brings it to 0 or
                    // below.
                    hit.transform.GetComponent<goon>().health -= 15;
                    if (hit.transform.GetComponent<goon>().health <= 0)
                    {
                        hit.transform.GetComponent<Rigidbody>().velocity += cam.ViewportPointToRay(new Vector3(0.5f, 0.5f, 0)).direction.normalized * knockback;
                    }
                }
                else if (hit.transform.GetComponent<Rigidbody>())
                {
                    // Any other body with a Rigidbody is always pushed 2 units/s along the camera
                    // ray.
                    hit.transform.GetComponent<Rigidbody>().velocity += cam.ViewportPointToRay(new Vector3(0.5f, 0.5f, 0)).direction.normalized * knockback;
                }

            }
        }
    }
    void move()
    {

        // Acceleration values are per second squared and scaled by the step time below.
        float accel = 4; //unit/s*s
        float moveAccel = accel * 4; //unit/s*s
        float jump = 2 * accel; //unit/s*s

        float hori = Input.GetAxis("Horizontal");
        float verti = Input.GetAxis("Vertical");

        if (grounded())
        {
            // Axis values come from the same input this step, so animator flags follow the keys
            // directly.
            if (hori == 0 && verti == 0)
            {
                anim.SetBool("walking", false);
                anim.SetBool("running", false);
            }
            else if (Input.GetKey("left shift"))
            {
                anim.SetBool("running", true);
                anim.SetBool("walking", false);
                speed = 4;

            }
            else
            {
                speed = 2;
                anim.SetBool("walking", true);
                anim.SetBool("running", false);
            }
            anim.SetFloat("DirX", hori);
            anim.SetFloat("DirY", verti);
            anim.SetBool("jumping", false);
            vert = 0;
            if (jumpPressed) //jump
            {
                // Jump gives an upward speed of 8 that gravity below then wears down.
                vert = jump;
            }


        }
        else
        {
            anim.SetBool("jumping", true);
            if (rb.velocity.y < 0)
            {
                // Falling pulls down twice as hard as rising: with a 0.02 step, rising loses 0.32
                // per step and falling 0.64.
                vert -= (moveAccel * 2) * Time.deltaTime;
            }
            else
            {
                vert -= moveAccel * Time.deltaTime;
            }
        }
        // Falls are capped at 10 units/s downward.
        vert = Mathf.Clamp(vert, -10, 100);
        Vector3 vel = new Vector3(hori * speed, vert, verti * speed);
        // Input is in local space, so this turns it to face the player's yaw.
        vel = transform.rotation * vel;
        // Velocity is overwritten each step, so only boost and the stored vertical speed carry
        // momentum.
        rb.velocity = vel + boost;
    }

    void dodge()
    {
        anim.ResetTrigger("rolling");
        anim.SetTrigger("rolling");
        float force = 10;
        Vector3 dirVec = transform.forward;
        Vector3 temp = rb.velocity;
        temp.y = 0;
        // Rotates forward by the signed angle to the flat velocity, giving the horizontal travel
        // direction; with no horizontal speed the angle is zero and the roll goes straight
        // forward.
        dirVec = Quaternion.AngleAxis(Vector3.SignedAngle(transform.forward, temp, transform.up), transform.up) * dirVec;
        //forward vec * rotation vel
        boost = dirVec * force;

    }

    void turn()
    {
        float sensitivity = 2;
        // Physics spin is cleared so only mouse yaw turns the body.
        rb.angularVelocity = Vector3.zero;
        Quaternion rotation = Quaternion.Euler(0, Input.GetAxis("Mouse X") * sensitivity, 0);
        transform.rotation = transform.rotation * rotation;
        // Any pitch or roll left in the quaternion is removed, keeping only the yaw angle.
        if (Mathf.Abs(transform.rotation.x) > 0 || Mathf.Abs(transform.rotation.z) > 0)
        {
            rotation = transform.rotation;
            rotation.eulerAngles = new Vector3(0, rotation.eulerAngles.y, 0);
            transform.rotation = rotation;
        }
    }
    bool grounded()
    {
        LayerMask mask = LayerMask.GetMask("Default");

        //boxcast downwards
        if (Physics.BoxCast(transform.position, GetComponent<BoxCollider>().bounds.extents, -transform.up, transform.rotation, 0.12f, mask))
        {
            return true;
        }
        else
        {
            if (Physics.Raycast(transform.position, -transform.up, 0.8f, mask))
            {
                return true;
            }
        }
        return false;
    }
    void CamStick()
    {
        //layermask to raycast
        LayerMask mask = LayerMask.GetMask("Default");
        float sensitivity = 2;


        // Small offset to the right, up and back of the player, scaled to a tenth, used as the
        // camera's pivot.
        Vector3 origin = transform.right*2 +  transform.up - transform.forward;
        origin *= 0.1f;

        if (health > 0)
        {
            crossHeight -= Input.GetAxis("Mouse Y") * sensitivity;
        }

        crossHeight = Mathf.Clamp(crossHeight, -30, 80);
        float length = 2.5f;
        // The 2.5-unit arm points behind the player and is tilted by the pitch around the player's
        // right axis.
        Vector3 dirVec = Quaternion.AngleAxis(crossHeight, transform.right) * (-transform.forward * length);

        RaycastHit hit;
        Vector3 fixPosAdjHeight;
        //checking if player is too close to a wall
        if (Physics.Raycast(transform.position + origin, dirVec, out hit, length, mask))
        {
            if (hit.transform != null)
            {
                fixPosAdjHeight = hit.point;
                fixPosAdjHeight.y = cam.transform.position.y;
                // 12 times the step time is the fraction moved each step, 0.24 at a 0.02 step.
                cam.transform.position = Vector3.Lerp(cam.transform.position, fixPosAdjHeight, 12 * Time.deltaTime);
            }
        }
        else
        {
            //if no hit, go to max length
            cam.transform.position = Vector3.Lerp(cam.transform.position, transform.position + origin + dirVec, 12 * Time.deltaTime);
        }

        if (health > 0)
        {
            cam.transform.LookAt(transform.position + origin + transform.forward + (transform.up * 1.2f));
        }
        else
        {
            // After death the camera keeps watching the ragdoll's pelvis.
            Vector3 look = transform.Find("Armature/pelvis").position;
            cam.transform.LookAt(look);
        }
    }


    private void setupLimbs()
    {
        // Gun and mesh parts named here get no collider or body; every other transform under the
        // pelvis, the pelvis included, becomes a limb.
        string[] listNames =  { "Shells", "beretta", "Frame", "Slide", "shotgun", "Base", "Pump", "Pump_end", "Armature","Model"};
        Vector3 boxSize = new Vector3(0.01f, 0.01f, 0.01f);
        // Layer values given by number must match the project's layer setup.
        transform.Find("Armature").gameObject.layer = 9;
        
            foreach (Transform limb in transform.Find("Armature/pelvis").gameObject.GetComponentsInChildren<Transform>())
            {
                bool check = false;
                foreach (string n in listNames)
                {
                    if(limb.name == n)
                    {
                        check = true;
                    }
                }
                if (!check)
                {
                    limb.gameObject.AddComponent<BoxCollider>();
                    // Tiny boxes so the limbs hardly touch anything while the body is animated.
                    limb.gameObject.GetComponent<BoxCollider>().size = boxSize;
                    limb.gameObject.AddComponent<Rigidbody>();
                    // Kinematic so the Animator still moves the limbs until ragdoll() frees them.
                    limb.GetComponent<Rigidbody>().isKinematic = true;

                }

            }
            // A second pass because all limb colliders must exist before each one is told to
            // ignore the others.
            foreach (Transform limb in transform.Find("Armature/pelvis").gameObject.GetComponentsInChildren<Transform>())
            {
                bool check = false;
                foreach (string n in listNames)
                {
                    if (limb.name == n)
                    {
                        check = true;
                    }
                }
                if (!check)
                {
                    //set ignore
                    Physics.IgnoreCollision(GetComponent<Collider>(), limb.GetComponent<Collider>());
                    foreach (Collider c in transform.Find("Armature/pelvis").GetComponentsInChildren<Collider>())
                    {
                        Physics.IgnoreCollision(limb.GetComponent<Collider>(), c);
                    }

                    limb.gameObject.layer = 9;

                }

            }
        }

        //ragdoll the player
        private void ragdoll()
        {
        string[] listNames = { "Shells", "beretta", "Frame", "Slide", "shotgun", "Base", "Pump", "Pump_end","Armature","Model" };

        // Freeing constraints and enabling gravity lets the main body fall with the limbs.
        rb.constraints = RigidbodyConstraints.None;
            // The Animator is off so it no longer drives the limbs once they are physical.
            anim.enabled = false;
            rb.useGravity = true;
            StopAllCoroutines();
            transform.Find("Armature").gameObject.layer = 0;

            //make limb rigidbodies non-kinematic and add configurable joints
            foreach (Transform limb in transform.Find("Armature/pelvis").gameObject.GetComponentsInChildren<Transform>())
            {
                bool check = false;
                foreach (string n in listNames)
                {
                    if (limb.name == n)
                    {
                        check = true;
                    }
                }
                if (!check)
                {
                    limb.GetComponent<Rigidbody>().isKinematic = false;
                    // Joints are added to all limbs first; the next pass wires them up.
                    limb.gameObject.AddComponent<ConfigurableJoint>();

                }

            }

            //connect each joint to its parent and limit it
            foreach (Transform limb in transform.Find("Armature/pelvis").gameObject.GetComponentsInChildren<Transform>())
            {
                bool check = false;
                foreach (string n in listNames)
                {
                    if(limb.name == n)
                    {
                        check = true;
                    }
                }
                if (!check)
                {
                    ConfigurableJoint joint = limb.GetComponent<ConfigurableJoint>();
                    if (limb.transform.parent.GetComponent<Rigidbody>())
                    {
                        SoftJointLimit limit = new SoftJointLimit();
                        // Each limb hangs from its parent's body with position locked, so only
                        // rotation is free.
                        joint.connectedBody = limb.transform.parent.GetComponent<Rigidbody>();
                        joint.xMotion = ConfigurableJointMotion.Locked;
                        joint.yMotion = ConfigurableJointMotion.Locked;
                        joint.zMotion = ConfigurableJointMotion.Locked;
                        joint.angularXMotion = ConfigurableJointMotion.Limited;
                        joint.angularYMotion = ConfigurableJointMotion.Limited;
                        joint.angularZMotion = ConfigurableJointMotion.Limited;
                        // Bend on X is allowed from 0 to 90 degrees, and twist on Y and Z up to 50
                        // degrees.
                        limit.limit = 90;
                        joint.highAngularXLimit = limit;
                        limit.limit = 0;
                        joint.lowAngularXLimit = limit;
                        limit.limit = 50;
                        joint.angularYLimit = limit;
                        joint.angularZLimit = limit;


                    }
                    foreach (Collider c in transform.Find("Armature/pelvis").GetComponentsInChildren<Collider>())
                    {
                        Physics.IgnoreCollision(limb.GetComponent<Collider>(), c);
                    }

                    // Back on layer 0 so aiming rays no longer treat ragdoll parts as limbs.
                    limb.gameObject.layer = 0;

                }

            }
        }

        private void die()
        {
            // Guards against repeat hits, so ragdoll and the death screen run only once.
            if (alive)
            {
                ragdoll();
                FindObjectOfType<gui>().death();
                alive = false;
            }
        }

    private void OnCollisionEnter(Collision collision)
    {
        // Stops the living player from colliding with parts of a goon at 0 health or less.
        if(collision.transform.GetComponentInParent<goon>() && collision.transform.GetComponentInParent<goon>().getHealth() <= 0)
        {
            Physics.IgnoreCollision(collision.collider, GetComponent<Collider>());
        }
    }

    bool animCheck(int layernum, string name)
        {
            // Also true while the Animator is blending into the named state, not only when it is
            // fully in it.
            if (anim.GetCurrentAnimatorStateInfo(layernum).IsName(name) || anim.GetNextAnimatorStateInfo(layernum).IsName(name))
            {
                return true;
            }
            return false;
        }
    }
