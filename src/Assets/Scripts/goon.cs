/*
 * Runs an enemy that, each frame while its health is above zero, watches for the player in a short
 * vision cone, moves its Rigidbody along a NavMeshAgent path, draws that path with a LineRenderer
 * and fires at the player on a cooldown. When calm it walks to random patrol points; when alert it
 * runs toward the nearest "Cover"-tagged object. The agent only plans the route: move() turns its
 * steeringTarget into Rigidbody velocity. Damage arrives through hurt, and at zero health die()
 * turns the body into a ragdoll from the limb rigidbodies and colliders that setupLimbs built in
 * Start.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.AI;

public class goon : MonoBehaviour
{
    private Rigidbody rb;
    public float health = 100f;
    private NavMeshAgent nav;
    public bool alert;
    /// <summary>
    /// timer is the seconds an alert goon stays alert once the player is out of range. shootTimer
    /// is the seconds until the next shot and is reset to 1.5 after each shot.
    /// </summary>
    private float timer = 3, shootTimer = 1.5f;
    private GameObject player;
    /// <summary>
    /// alive makes die() take effect only once. covered picks, inside cover(), between stopping
    /// coroutines and starting another cover search.
    /// </summary>
    private bool covered, alive = true;
    private Animator anim;

    [SerializeField]
    private GameObject bullet;
    void Start()
    {
        anim = GetComponent<Animator>();
        rb = GetComponent<Rigidbody>();
        nav = GetComponent<NavMeshAgent>();

        player = GameObject.Find("Player");
        // With zero speed the agent still plans a path and a steeringTarget, which move() turns
        // into Rigidbody velocity.
        nav.speed = 0;
        // Must run before any ragdoll() call, because ragdoll reads each limb's Rigidbody and
        // Collider that this adds.
        setupLimbs();
    }

    void Update()
    {
        // Debug kill: 101 damage is enough to drop the default 100 health to zero, with knockback
        // pushing away from the player.
        if (Input.GetKeyDown(KeyCode.N))
            hurt(101, player.transform.position);
        if (health > 0)
        {
            visionCone();
            move();
            trail();
            shootTimer -= 1 * Time.deltaTime;
            aim();
        }

    }

    /// <summary>
    /// Subtracts damage. At or below zero it calls die(), which acts once, but the knockback is
    /// added on every later hit as well.
    /// </summary>
    public void hurt(int dmg, Vector3 caller)
    {
        health -= dmg;


        if (health <= 0)
        {
            die();

            var dir = (transform.position - caller).normalized;

            // dmg / 10 is integer division. For 101 damage the speed added is 10 * 2 = 20 along
            // the push direction, and hits under 10 damage add nothing.
            rb.velocity += dir * (dmg / 10) * 2;

        }
    }

    public float getHealth()
    {
        return health;
    }

    void aim()
    {
        float bulletSpeed = 20f;
        float spreadFactor = 1f;
        // Gives each axis a random offset in [-1, 1] around the player's position, so shots
        // scatter. It is rolled every frame even when the goon is not alert.
        Vector3 spread = new Vector3(Random.Range(-spreadFactor, spreadFactor), Random.Range(-spreadFactor, spreadFactor), Random.Range(-spreadFactor, spreadFactor));
        if (alert)
        {
            var dir = player.transform.position + spread - this.transform.position;

            // shootTimer also counts down while the goon is calm, so the first shot after becoming
            // alert can come right away.
            if (shootTimer <= 0)
            {
                shootTimer = 1.5f;
                // The bullet spawns one unit in front of the goon, but its velocity points at the
                // player plus spread, not along forward.
                var bulletClone = Instantiate(bullet, transform.position + transform.forward, transform.rotation);
                bulletClone.GetComponent<bullet>().owner = this.gameObject;
                // Set right after Instantiate and before the bullet's Start and Update run, so its
                // hit checks already know the shooter.
                bulletClone.GetComponent<bullet>().dmg = 15;

                bulletClone.GetComponent<Rigidbody>().velocity = dir.normalized * bulletSpeed;
                Physics.IgnoreCollision(GetComponent<Collider>(), bulletClone.GetComponent<Collider>(), true);
            }

        }
    }


    /// <summary>
    /// For every goon whose health is at or below zero, this turns off collisions between each of
    /// its colliders and each collider under this goon.
    /// </summary>
    public void filterDead()
    {
        foreach (goon g in FindObjectsOfType<goon>())
        {
            if (g.health <= 0)
            {
                foreach (Collider deadCollider in g.GetComponentsInChildren<Collider>())
                {
                    foreach (Collider c in GetComponentsInChildren<Collider>())
                    {
                        Physics.IgnoreCollision(deadCollider, c);
                    }
                }
            }
        }
    }

    void die()
    {
        if (alive)
        {
            alive = false;
            ragdoll();
            // ragdoll() has already disabled the agent. After this, Update skips move() because
            // health is no longer positive.
            Destroy(nav);

        }
    }
    /// <summary>
    /// The player inside 7 units and within 40° of forward raises the alert. Beyond 7 units an
    /// alert goon counts 3 seconds down and then calms. Example: at 5 units but directly behind,
    /// neither branch runs, so the alert state stays as it was.
    /// </summary>
    void visionCone()
    {

        float dist = 7f;
        float angle = 40f;

        if (Vector3.Distance(player.transform.position, transform.position) < dist)
        {
            if (Vector3.Angle(transform.forward, player.transform.position - transform.position) < angle)
            {
                alert = true;
            }

        }
        else if (alert)
        {
            timer -= 1 * Time.deltaTime;
            if (timer <= 0)
            {
                alert = false;
                timer = 3;
            }
        }
    }

    void move()
    {
        float passiveSpeed = 1.5f;
        float activeSpeed = 3.5f;
        float speed = 1;
        //if not alert: patrol
        if (alert == false)
        {
            patrol();
            speed = passiveSpeed;
            anim.SetBool("walking", true);
            anim.SetBool("running", false);

        }
        //else get in position (cover) & shoot
        else
        {
            cover();
            speed = activeSpeed;
            anim.SetBool("running", true);
            anim.SetBool("walking", false);

            anim.SetBool("aiming", true);
        }

        // While more than a unit from the destination, the goon faces the next path corner. The
        // target's y is levelled so the body does not tilt. Near the destination it faces the
        // player instead.
        if (Vector3.Distance(transform.position, nav.destination) > 1)
        {
            var targ = nav.steeringTarget;
            targ.y = transform.position.y;
            transform.LookAt(targ);
        }
        else
        {
            transform.LookAt(player.transform);
            rb.velocity = Vector3.zero;
        }


        //walking
        rb.velocity = (nav.steeringTarget - transform.position).normalized * speed;

        // These are world-space x and z of the velocity, not values local to the goon's facing.
        anim.SetFloat("DirX", rb.velocity.x);
        anim.SetFloat("DirY", rb.velocity.z);
    }

    /// <summary>
    /// While covered is false, each alert frame starts another coverCheck coroutine. Near the
    /// destination, a ray is cast from the main camera through the goon's screen position. If the
    /// first thing it hits is the goon itself, covered is set to false.
    /// </summary>
    void cover()
    {

        if (covered)
        {
            StopAllCoroutines();
        }
        else
        {
            StartCoroutine(coverCheck());

        }

        if (Vector3.Distance(transform.position, nav.destination) < 1f)
        {
            RaycastHit hit;

            var point = Camera.main.WorldToScreenPoint(transform.position);
            Physics.Raycast(Camera.main.ScreenPointToRay(point), out hit, Mathf.Infinity);


            // On a miss, hit stays default and its transform is null, so it does not match.
            if (hit.transform == transform)
            {
                covered = false;
            }
        }

    }

    /// <summary>
    /// Finds the nearest "Cover"-tagged object, yielding once per candidate so n covers take n
    /// frames, then makes it the agent's destination. Indexing [0] throws if no object carries the
    /// tag.
    /// </summary>
    IEnumerator coverCheck()
    {

        //find the nearest cover
        var closest = GameObject.FindGameObjectsWithTag("Cover")[0];
        foreach (GameObject g in GameObject.FindGameObjectsWithTag("Cover"))
        {
            if (Vector3.Distance(g.transform.position, transform.position) < Vector3.Distance(closest.transform.position, transform.position))
            {
                closest = g;
            }
            yield return null;
        }

        nav.destination = closest.transform.position;

    }
    void patrol()
    {
        if (Vector3.Distance(nav.destination, transform.position) <= 1f)
        {
            // Random.Range with int arguments excludes the maximum, so x and z are whole numbers
            // from -5 to 4, at the goon's own height.
            nav.destination = new Vector3(Random.Range(-5, 5), transform.position.y, Random.Range(-5, 5));
        }


    }

    void trail()
    {

        // Needs a LineRenderer on this object. One point is drawn per path corner.
        GetComponent<LineRenderer>().positionCount = nav.path.corners.Length;

        for (int i = 0; i < nav.path.corners.Length; i++)
        {
            GetComponent<LineRenderer>().SetPosition(i, nav.path.corners[i]);
        }

    }
    /// <summary>
    /// Gives every Transform under Armature/pelvis except "Shells" a 0.01-unit BoxCollider and a
    /// kinematic Rigidbody, so the animation still drives the limbs. GetComponentsInChildren
    /// includes pelvis itself. A second pass stops these colliders hitting the body collider and
    /// each other, and puts the limbs on layer 9, which ragdoll() later sets back to 0.
    /// </summary>
    void setupLimbs()
    {
        string[] listNames = { "Shells" };
        transform.Find("Armature").gameObject.layer = 9;
        var boxSize = new Vector3(0.01f, 0.01f, 0.01f);

        foreach (Transform limb in transform.Find("Armature/pelvis").gameObject.GetComponentsInChildren<Transform>())
        {
            bool contains = false;
            foreach (string n in listNames)
            {
                if (limb.name == n)
                {
                    contains = true;

                }

            }
            if (!contains)
            {
                limb.gameObject.AddComponent<BoxCollider>();
                limb.gameObject.GetComponent<BoxCollider>().size = boxSize;
                limb.gameObject.AddComponent<Rigidbody>();
                limb.GetComponent<Rigidbody>().isKinematic = true;

            }

        }


        foreach (Transform limb in transform.Find("Armature/pelvis").gameObject.GetComponentsInChildren<Transform>())
        {
            bool contains = false;
            foreach (string n in listNames)
            {
                if (limb.name == n)
                {
                    contains = true;

                }

            }
            if (!contains)
            {
                Physics.IgnoreCollision(GetComponent<Collider>(), limb.GetComponent<Collider>());

                // This also covers colliders on "Shells" if it has any, since this loop does not
                // filter names.
                foreach (Collider c in transform.Find("Armature/pelvis").GetComponentsInChildren<Collider>())
                {
                    Physics.IgnoreCollision(limb.GetComponent<Collider>(), c);

                }
                limb.gameObject.layer = 9;
            }


        }
    }

    //joint angle limit code
    void ragdoll()
    {
        // Hands the body to physics: agent and Animator off, all root constraints removed, gravity
        // on, and any running cover search stopped.
        nav.enabled = false;
        rb.constraints = RigidbodyConstraints.None;
        anim.enabled = false;
        rb.useGravity = true;
        StopAllCoroutines();
        transform.Find("Armature").gameObject.layer = 0;
        foreach (Transform limb in transform.Find("Armature/pelvis").gameObject.GetComponentsInChildren<Transform>())
        {
            // Every limb under pelvis becomes dynamic. Each one except pelvis and "Shells" gets a
            // joint that the next loop links to its parent.
            limb.GetComponent<Rigidbody>().isKinematic = false;
            if (limb.name != "pelvis" && limb.name != "Shells")
            {
                limb.gameObject.AddComponent<ConfigurableJoint>();

            }
        }

        foreach (Transform limb in transform.Find("Armature/pelvis").gameObject.GetComponentsInChildren<Transform>())
        {
            var joint = limb.GetComponent<ConfigurableJoint>();
            // Only limbs whose parent has a Rigidbody are linked to it. Linear motion is Limited,
            // twist goes from 0° to 177°, and both swing axes are held to 50°.
            if (limb.transform.parent.GetComponent<Rigidbody>())
            {
                SoftJointLimit limit = new SoftJointLimit();
                joint.connectedBody = limb.transform.parent.GetComponent<Rigidbody>();
                joint.xMotion = ConfigurableJointMotion.Limited;
                joint.yMotion = ConfigurableJointMotion.Limited;
                joint.zMotion = ConfigurableJointMotion.Limited;


                joint.angularXMotion = ConfigurableJointMotion.Limited;
                joint.angularYMotion = ConfigurableJointMotion.Limited;
                joint.angularZMotion = ConfigurableJointMotion.Limited;

                //x line 
                limit.limit = 177;
                joint.highAngularXLimit = limit;
                // SoftJointLimit is a struct, so each assignment copies the current value and
                // reusing limit does not change the earlier ones.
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
            limb.gameObject.layer = 0;


        }
    }

    /// <summary>
    /// Once it touches any part of a goon at zero health or below, this goon stops colliding with
    /// that collider.
    /// </summary>
    private void OnCollisionEnter(Collision collision)
    {
        if (collision.transform.GetComponentInParent<goon>() && collision.transform.GetComponentInParent<goon>().getHealth() <= 0)
        {
            Physics.IgnoreCollision(collision.collider, GetComponent<Collider>());
        }
    }
}
