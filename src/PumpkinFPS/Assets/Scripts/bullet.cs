/*
 * Handles a projectile that finds hits two ways: a raycast each frame back over the stretch it
 * moved since the last frame, and ordinary physics collisions. A hit on a goon or the player
 * scales damage by the name of the body part struck. It spawns blood, calls the target's hurt and
 * plays a directional hurt animation through hurtPoint. It then destroys itself. It also destroys
 * itself once 100 units from where it spawned.
 */
using UnityEngine;

public class bullet : MonoBehaviour
{
    public GameObject owner;
    public float dmg = 10f;
    private float mod = 1f;
    /// <summary>
    /// lastPos is last frame's position, the far end of each frame's backward ray. startPos
    /// measures the range limit.
    /// </summary>
    private Vector3 lastPos, startPos;
    [SerializeField]
    private GameObject blood;
    // Start is called before the first frame update
    void Start()
    {
        lastPos = transform.position;
        startPos = transform.position;

        // Stops physics collisions with the root collider of every goon that exists now and with
        // the player's. Only limb colliders or other geometry then reach OnCollisionEnter. A
        // player object must exist.
        filter();


    }

    // Update is called once per frame
    void Update()
    {
        RaycastHit hit;
        LayerMask mask = LayerMask.GetMask("Limbs", "Default");
        if (Physics.Raycast(transform.position, lastPos - transform.position, out hit, Vector3.Distance(lastPos, transform.position), mask))
        {
            //if hit
            if (hit.transform != null && hit.transform.gameObject != owner && hit.transform.GetComponentInParent<Transform>() != owner.transform)
            {

                // A hit on the root collider of a goon or player is recast against the Limbs layer
                // only, so the body part along the same stretch takes the hit. If no limb lies on
                // it, hit.transform becomes null and the bullet carries on.
                if (hit.transform.GetComponent<goon>() || hit.transform.GetComponent<player>())
                {
                    mask = LayerMask.GetMask("Limbs");
                    Physics.Raycast(transform.position, lastPos - transform.position, out hit, Vector3.Distance(lastPos, transform.position), mask);
                }
                if (hit.transform != null)
                {
                    if (hit.transform.GetComponentInParent<goon>())
                    {
                        Instantiate(blood, hit.point, Quaternion.identity).transform.LookAt(hit.normal);
                        // Example with the 15 damage set by goon.aim: a head part takes 150, torso
                        // 60, leg 45, arm 30, and any other part 15.
                        hit.transform.GetComponentInParent<goon>().hurt(Mathf.RoundToInt(dmg * modCheck(hit.transform)), hit.point);
                        hurtPoint(hit.point, hit.transform.gameObject);

                        Debug.Log(hit.transform.name);
                    }

                    else if (hit.transform.GetComponentInParent<player>())
                    {
                        Instantiate(blood, hit.point, Quaternion.identity).transform.LookAt(hit.normal);
                        hit.transform.GetComponentInParent<player>().hurt(Mathf.RoundToInt(dmg * modCheck(hit.transform)), transform.position);
                        hurtPoint(hit.point, hit.transform.gameObject);
                    }

                    if (hit.transform.GetComponent<Rigidbody>())
                    {
                        // The bullet's velocity is applied as a force to the struck Rigidbody.
                        hit.transform.GetComponent<Rigidbody>().AddForce(GetComponent<Rigidbody>().velocity);
                    }

                    // Hitting another bullet does not end this one.
                    if (!hit.transform.GetComponent<bullet>())
                    {
                        Destroy(gameObject);
                    }

                }



            }
        }
        if (Vector3.Distance(transform.position, startPos) > 100f)
        {
            Destroy(gameObject);
        }
        // Has to come last, so the next frame's ray spans exactly the movement between frames.
        lastPos = transform.position;
    }

    /// <summary>
    /// Checks names in order and the first match wins. Contains is case-sensitive: "Arm" needs a
    /// capital A, while "torso" and "head" are lowercase. A part matching none of them gives 1.
    /// </summary>
    private float modCheck(Transform limb)
    {
        //modifier check

        if (limb.name.Contains("Arm"))
        {
            Debug.Log("Arm HIT!");
            return 2;

        }
        if (limb.name.Contains("Leg"))
        {
            Debug.Log("Leg HIT!");
            return 3;

        }
        if (limb.name.Contains("torso"))
        {
            Debug.Log("Torso HIT!");
            return 4;

        }
        if (limb.name.Contains("head"))
        {
            Debug.Log("HEADSHOT!!");
            return 10;

        }
        Debug.Log("idk");
        return 1;
    }

    /// <summary>
    /// Runs on any physics contact, and the bullet is always destroyed at the end. A struck goon,
    /// reached directly or through a limb, is also made alert. A limb hit sets the limb's velocity
    /// to the bullet's direction at speed 20.
    /// </summary>
    void OnCollisionEnter(Collision collision)
    {
        if (collision.transform.GetComponent<goon>())
        {
            collision.transform.GetComponent<goon>().hurt(Mathf.RoundToInt(dmg * modCheck(collision.transform)), transform.position);
            Instantiate(blood, collision.contacts[0].point, Quaternion.identity).transform.LookAt(collision.contacts[0].normal);
            collision.transform.GetComponent<goon>().alert = true;
            hurtPoint(collision.contacts[0].point, collision.gameObject);
        }
        else if (collision.transform.GetComponentInParent<goon>())
        {
            collision.rigidbody.velocity = GetComponent<Rigidbody>().velocity.normalized * 20;

            collision.transform.GetComponentInParent<goon>().hurt(Mathf.RoundToInt(dmg * modCheck(collision.transform)), transform.position);
            Instantiate(blood, collision.contacts[0].point, Quaternion.identity).transform.LookAt(collision.contacts[0].normal);
            collision.transform.GetComponentInParent<goon>().alert = true;
            hurtPoint(collision.contacts[0].point, collision.gameObject);
        }
        else if (collision.transform.GetComponentInParent<player>())
        {
            Instantiate(blood, collision.contacts[0].point, Quaternion.identity).transform.LookAt(collision.contacts[0].normal);
            collision.transform.GetComponentInParent<player>().hurt(Mathf.RoundToInt(dmg * modCheck(collision.transform)), transform.position);
            hurtPoint(collision.contacts[0].point, collision.gameObject);
        }
        else if (collision.transform.GetComponent<player>())
        {
            Instantiate(blood, collision.contacts[0].point, Quaternion.identity).transform.LookAt(collision.contacts[0].normal);
            collision.transform.GetComponent<player>().hurt(Mathf.RoundToInt(dmg * modCheck(collision.transform)), transform.position);
            hurtPoint(collision.contacts[0].point, collision.gameObject);
        }
        Destroy(gameObject);
    }

    void filter()
    {
        foreach (goon g in FindObjectsOfType<goon>())
        {
            Physics.IgnoreCollision(GetComponent<Collider>(), g.GetComponent<Collider>());
        }
        Physics.IgnoreCollision(GetComponent<Collider>(), FindObjectOfType<player>().GetComponent<Collider>());
    }

    /// <summary>
    /// Finds the torso under the target's root and flattens the wound onto its world z. It rotates
    /// the torso's up vector by the signed angle toward the wound, giving a unit direction from
    /// torso to wound. Its x and y go to the Animator with the "hurting" trigger. Example: a wound
    /// straight above the torso gives angle 0, so the direction is the torso's up. Both goons and
    /// the player need the Armature/pelvis/torso hierarchy.
    /// </summary>
    private void hurtPoint(Vector3 wound, GameObject target)
    {
        Animator anim = target.GetComponentInParent<Animator>();
        target = target.transform.root.Find("Armature/pelvis/torso").gameObject;


        wound.z = target.transform.position.z;
        var angle = Vector3.SignedAngle(target.transform.up, wound - target.transform.position, target.transform.forward);
        var hurtDir = target.transform.up;
        hurtDir = Quaternion.AngleAxis(angle, target.transform.forward) * hurtDir;
        hurtDir = hurtDir.normalized;


        anim.SetTrigger("hurting");
        anim.SetFloat("hurtX", hurtDir.x);
        anim.SetFloat("hurtY", hurtDir.y);
        Debug.Log(hurtDir);

    }
}
