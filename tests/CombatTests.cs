// Jobs 12-18 of JOBS.md, driven through the example's scene with frames of input, and the bullet and
// vision rules that they rest on.
using System.Linq;
using UnityEngine;
using UnityEngine.AI;
using Xunit;
using static Game;

public class CombatTests
{
    /// <summary>
    /// Viewport (0.5, 0.5) is the middle of the screen, so the crosshair is the main camera's ray
    /// through it.
    /// </summary>
    static readonly Vector3 Centre = new Vector3(0.5f, 0.5f, 0);

    /// <summary>
    /// Read anew on each use, so it follows the camera as mouse input turns it.
    /// </summary>
    static Ray Crosshair => UnityEngine.Camera.main.ViewportPointToRay(Centre);
    /// <summary>
    /// Returns a fresh array of the live bullets on each read, which lets NextShot hold an older
    /// array to compare against.
    /// </summary>
    static bullet[] Bullets => Object.FindObjectsOfType<bullet>();
    /// <summary>
    /// Matches whole names, so clones are counted under names such as "Grenade(Clone)".
    /// </summary>
    static int Count(string name) => Object.FindObjectsOfType<Transform>().Count(t => t.name == name);
    /// <summary>
    /// The path runs below the goon's Armature/pelvis, so "torso/head" reaches the head through the
    /// torso.
    /// </summary>
    static Transform Limb(string path) => Goon.transform.Find("Armature/pelvis/" + path);

    // the goon standing still where it is put, facing +z
    static goon Place(Vector3 position)
    {
        // Rotation and velocity are reset as well, so the goon starts at rest, facing +z, whatever
        // it was doing before.
        Goon.transform.position = position;
        Goon.transform.rotation = Quaternion.identity;
        Goon.GetComponent<Rigidbody>().velocity = Vector3.zero;
        return Goon;
    }

    // a bullet from the player's prefab flying from one point to another, as the scripts fire them
    static bullet Shoot(Vector3 from, Vector3 to, float speed, GameObject owner)
    {
        // The bullet starts with identity rotation; only its velocity, pointed from one point to
        // the other, sets where it flies.
        var b = Object.Instantiate(Player.bullet, from, Quaternion.identity).GetComponent<bullet>();
        b.GetComponent<Rigidbody>().velocity = (to - from).normalized * speed;
        // The owner decides whom the bullet may hurt: ABulletNeverHitsItsOwner fires through the
        // goon with the goon as owner.
        b.owner = owner;
        return b;
    }

    // a fresh scene: the goon at (0, 0.9, 6) and a fast bullet, the player's or the goon's, fired through one of its limbs
    static goon FireThrough(string limb, bool byGoon)
    {
        Play();
        var goon = Place(new Vector3(0, 0.9f, 6));
        var at = Limb(limb).position;
        // The bullet starts 1.5 units short of the limb on -z and flies along +z at 50, which is 1
        // unit per fixed step of 0.02 s.
        Shoot(at - new Vector3(0, 0, 1.5f), at, 50, byGoon ? goon.gameObject : Player.gameObject);
        // Ten frames give the bullet time to reach the limb and for the goon to react.
        Run("10");
        return goon;
    }

    // runs frames until the goon fires a new bullet; returns it and the frames it took
    static (bullet, int) NextShot(goon goon)
    {
        // The snapshot is taken before any frame runs, so a bullet counts as new only if it is
        // absent here and owned by this goon.
        var old = Bullets;
        // Gives up after 199 frames and returns (null, 0).
        for (int frames = 1; frames < 200; frames++)
        {
            Run("");
            var shot = Bullets.FirstOrDefault(b => b.owner == goon.gameObject && !old.Contains(b));
            // Unity's bool conversion treats both null and a destroyed bullet as false.
            if (shot)
            {
                return (shot, frames);
            }
        }
        return (null, 0);
    }

    [Fact]
    public void AimedClicksFireTheCurrentGunTowardTheCrosshair()
    {
        Play();
        var shells = GameObject.Find("Player").GetComponentsInChildren<ParticleSystem>()[0];
        // Twenty frames of clicking without aiming must fire nothing; the ten aimed frames then
        // put the upper-body layer into Aim.
        Run("20 Mouse0", "10 Mouse1");
        Assert.Empty(Bullets);
        Assert.True(Anim.GetCurrentAnimatorStateInfo(1).IsName("Aim"));
        // The second click, two frames after the first, fires no bullet and spends no ammo, so the
        // clip drops from 12 to 11 only once.
        Run("Mouse1 Mouse0", "Mouse1", "Mouse1 Mouse0");
        Assert.Contains("clip=11 ammo=200", Status);
        var shot = Assert.Single(Bullets);
        Assert.Equal((10f, Player.gameObject), (shot.dmg, shot.owner));
        var velocity = shot.GetComponent<Rigidbody>().velocity;
        Assert.InRange(velocity.magnitude, 49.9f, 50.1f);
        // The bullet flies at about 50 units per second, within one degree of the crosshair.
        Assert.InRange(Vector3.Angle(velocity, Crosshair.direction), 0, 1);
        // Each shot fired ejects one shell particle.
        Assert.Equal(1, shells.particleCount);

        // Alpha2 selects the second gun and 40 frames let its equip finish; one aimed shot then
        // takes its clip from 5 to 4 and leaves nine live bullets, with one more shell.
        Run("Alpha2", "40", "10 Mouse1", "Mouse1 Mouse0");
        Assert.Contains("clip=4 ammo=45", Status);
        Assert.Equal(9, Bullets.Length);
        Assert.Equal(2, shells.particleCount);

        // With the clip emptied, an aimed click fires nothing: the clip stays 0, the reserve stays
        // 45 and no shell is added.
        Inventory.guns[1].curClip = 0;
        Run("60 Mouse1", "Mouse1 Mouse0");
        Assert.Contains("clip=0 ammo=45", Status);
        Assert.Equal(2, shells.particleCount);
    }

    [Fact]
    public void GrenadeIsThrownBesideTheGunButNotDuringReloadEquipOrRoll()
    {
        Play();
        var gun = GameObject.Find("Player").transform.Find("Gun");
        // The player stands well away from the goon at (0, 0.9, 6).
        Player.transform.position = new Vector3(20, 0.9f, 20);
        Run("", "G");
        Assert.InRange(Vector3.Angle(gun.forward, Crosshair.direction), 0, 1);
        var grenade = GameObject.Find("Grenade(Clone)");
        var p = Player.transform;
        // The grenade appears half a unit to the player's right and half a unit up from the gun,
        // to within 0.01.
        Assert.InRange(Vector3.Distance(grenade.transform.position, gun.position + (p.right + p.up) * 0.5f), 0, 0.01f);
        // The player faces +z, so a forward throw has a positive z velocity.
        Assert.True(grenade.GetComponent<Rigidbody>().velocity.z > 1);
        Assert.True(Anim.GetCurrentAnimatorStateInfo(1).IsName("Throw"));
        // G is pressed during the second gun's equip and again during the dodge roll.
        Run("40", "Alpha2", "G", "40", "Mouse2", "G", "70");
        Inventory.guns[1].curClip = 1;
        // With one round left in the clip, R reloads and G is pressed during that reload.
        Run("R", "G");
        // None of the three refused presses has added a grenade.
        Assert.Equal(1, Count("Grenade(Clone)"));
        // After 120 quiet frames a throw is allowed again.
        Run("120", "G");
        Assert.Equal(2, Count("Grenade(Clone)"));
    }

    [Fact]
    public void BulletsFromTheGunHurtTheGoonTheyReachAndFadeFarAway()
    {
        Play();
        Run("10 MouseY=-1", "60");
        // The goon stands six units along the crosshair, lowered by 0.35.
        var goon = Place(Crosshair.origin + Crosshair.direction * 6 - new Vector3(0, 0.35f, 0));
        Run("10 Mouse1", "Mouse1 Mouse0", "10");
        // A hit takes at least 10 health, removes the bullet and spawns one blood effect.
        Assert.InRange(goon.health, 0, 90);
        Assert.Empty(Bullets);
        Assert.Equal(1, Count("Blood(Clone)"));
        Assert.NotEqual(0, goon.GetComponent<Animator>().GetFloat("hurtY"));

        // The goon is moved twenty units below ground, so the next shot meets nothing.
        Place(new Vector3(0, -20, 0));
        Run("60 MouseY=5", "Mouse1", "Mouse1 Mouse0", "110");
        // A bullet that hits nothing is still alive 110 frames after the shot and gone 20 frames
        // later.
        Assert.Single(Bullets);
        Run("20");
        Assert.Empty(Bullets);
    }

    [Fact]
    public void FastBulletsHitThroughTheirPathAndSlowOnesOnContact()
    {
        var goon = FireThrough("torso", byGoon: false);
        var torso = Limb("torso").position;
        // The fast bullet through the torso takes 40 health, leaves the goon calm and pushes the
        // torso limb.
        Assert.Equal((60f, false), (goon.health, goon.alert));
        Assert.NotEqual(Vector3.zero, Limb("torso").GetComponent<Rigidbody>().velocity);
        // At speed 2 this bullet crosses the half unit in 0.25 s, about 12 fixed steps of 0.02 s,
        // so it meets the torso by contact.
        Shoot(torso - new Vector3(0, 0, 0.5f), torso, 2, Player.gameObject);
        Run("30");
        // The slow hit takes another 40, from 60 to 20, and alerts the goon.
        Assert.Equal((20f, true), (goon.health, goon.alert));
        Assert.Empty(Bullets);
    }

    [Theory]
    [InlineData("torso/Arm.L", 80, -1)]
    [InlineData("Leg.R", 70, 0.15)]
    [InlineData("torso/head", 0, 0)]
    [InlineData("torso/Arm.R/hand.R", 90, 0.81)]
    public void LimbsMultiplyTheDamageAndTheHurtReactionFacesTheWound(string limb, float health, float hurtX)
    {
        var goon = FireThrough(limb, byGoon: false);
        Assert.Equal(health, goon.health);
        // The sign of hurtX follows the side of the wound: -1 for the left arm and 0.81 for the
        // right hand.
        Assert.Equal(hurtX, goon.GetComponent<Animator>().GetFloat("hurtX"), 0.02f);
    }

    [Fact]
    public void ABulletNeverHitsItsOwner()
    {
        Assert.Equal(100f, FireThrough("torso", byGoon: true).health);
        // The owner's bullet is not used up: it is still alive ten frames after passing through
        // the goon.
        Assert.Single(Bullets);
    }

    [Fact]
    public void GoonPatrolsThenSeesThePlayerRunsToCoverAndShoots()
    {
        Play(goon: true);
        // At (0, 0.9, -40) the player is too far away for the goon to see.
        Player.transform.position = new Vector3(0, 0.9f, -40);
        Run("60");
        var goon = Goon;
        var nav = goon.GetComponent<NavMeshAgent>();
        Assert.False(goon.alert);
        Assert.InRange(goon.GetComponent<Rigidbody>().velocity.magnitude, 1.49f, 1.51f);
        // The patrol target lies within five units of the origin on x and z.
        Assert.InRange(nav.destination.x, -5, 5);
        Assert.InRange(nav.destination.z, -5, 5);
        var line = goon.GetComponent<LineRenderer>();
        // The goon's line renderer draws two points, ending at its navigation destination.
        Assert.Equal((2, nav.destination), (line.positionCount, line.GetPosition(1)));

        // Five units straight ahead of the goon is inside its sight range.
        Player.transform.position = goon.transform.position + goon.transform.forward * 5;
        Run("", "");
        Assert.True(goon.alert);
        // Once alert, the goon heads for the first object tagged Cover and speeds up from 1.5 to
        // 3.5.
        Assert.Equal(GameObject.FindGameObjectsWithTag("Cover")[0].transform.position, nav.destination);
        Assert.InRange(goon.GetComponent<Rigidbody>().velocity.magnitude, 3.49f, 3.51f);
        var (shot, _) = NextShot(goon);
        Assert.Equal(15f, shot.dmg);
        Assert.InRange(shot.GetComponent<Rigidbody>().velocity.magnitude, 19.9f, 20.1f);
        // The goon's next shot comes 89 to 91 frames after this one.
        Assert.InRange(NextShot(goon).Item2, 89, 91);
    }

    [Fact]
    public void GoonSeesWithinSevenUnitsAndFortyDegrees()
    {
        // This runs on the fresh scene without pressing Return.
        New();
        Run("", "");
        // Each pair of cases sits just inside and just outside a limit: 6.9 against 7.1 units
        // straight ahead, and 39 against 41 degrees at 5 units.
        foreach (var (angle, distance, seen) in new[] { (0f, 6.9f, true), (0f, 7.1f, false), (39f, 5f, true), (41f, 5f, false) })
        {
            Place(new Vector3(0, 0.9f, 0)).transform.rotation = Quaternion.identity;
            // Alert is cleared before each case, so one case cannot carry over into the next.
            Goon.alert = false;
            // Quaternion.Euler(0, angle, 0) turns the forward vector about the vertical axis, so
            // the player stands angle degrees off the goon's facing.
            Player.transform.position = new Vector3(0, 0.9f, 0) + Quaternion.Euler(0, angle, 0) * Vector3.forward * distance;
            Run("");
            Assert.Equal(seen, Goon.alert);
        }
    }

    [Fact]
    public void GoonCalmsThreeSecondsAfterLosingThePlayer()
    {
        Play(goon: true);
        Place(new Vector3(0, 0.9f, 0)).transform.rotation = Quaternion.identity;
        Player.transform.position = new Vector3(0, 0.9f, 5);
        Run("");
        Assert.True(Goon.alert);
        // Fifty units behind the goon, the player is out of its sight.
        Player.transform.position = new Vector3(0, 0.9f, -50);
        Run("170");
        // The goon stays alert 170 frames after losing sight, and calms within 20 frames more.
        Assert.True(Goon.alert);
        Run("20");
        Assert.False(Goon.alert);
    }

    [Fact]
    public void DeadGoonsRagdollAreKnockedAwayReplacedAndIgnored()
    {
        Play(goon: true);
        var dead = Goon;
        Run("N");
        // N kills the goon; its status entry then shows health -1.
        Assert.Contains("goons=[-1@", Status);
        Assert.False(dead.GetComponent<Animator>().enabled);
        Assert.Null(dead.GetComponent<NavMeshAgent>());
        var body = dead.GetComponent<Rigidbody>();
        Assert.True(body.useGravity);
        // A positive dot product means the body moves away from the player.
        Assert.True(Vector3.Dot(body.velocity, dead.transform.position - Player.transform.position) > 0);
        var head = Limb("torso/head");
        Assert.False(head.GetComponent<Rigidbody>().isKinematic);
        // Each ragdoll limb is jointed to its parent limb's body, with limited swing about its X
        // axis.
        var joint = head.GetComponent<ConfigurableJoint>();
        Assert.Equal(head.parent.GetComponent<Rigidbody>(), joint.connectedBody);
        Assert.Equal(ConfigurableJointMotion.Limited, joint.angularXMotion);

        // Two frames let a replacement spawn; Single checks that exactly one goon besides the dead
        // one exists, and that it has full health.
        Run("", "");
        var next = Object.FindObjectsOfType<goon>().Single(g => g != dead);
        Assert.Equal(100f, next.health);
        Run("event:filterDead");
        Assert.True(Physics.GetIgnoreCollision(head.GetComponent<Collider>(), next.GetComponent<Collider>()));
        var player = GameObject.Find("Player").GetComponent<Collider>();
        // The dead body still collides with the player at first.
        Assert.False(Physics.GetIgnoreCollision(dead.GetComponent<Collider>(), player));
        body.velocity = Vector3.zero;
        // The body is stopped and its gravity turned off, so it stays where the player is put on
        // top of it.
        body.useGravity = false;
        Player.transform.position = dead.transform.position;
        Run("5");
        // After five frames of contact, collisions between the player and the dead body are
        // ignored.
        Assert.True(Physics.GetIgnoreCollision(dead.GetComponent<Collider>(), player));
    }

    [Fact]
    public void MKillsThePlayerWhoRagdollsAndStops()
    {
        Play();
        Run("M", "");
        // Killing the player leaves the weapon, clip and reserve as they were.
        Assert.Contains("hp=-1 weapon=0 clip=12 ammo=200 info=off death=on", Status);
        Assert.False(Anim.enabled);
        Assert.True(Player.GetComponent<Rigidbody>().useGravity);
        var pelvis = GameObject.Find("Player").transform.Find("Armature/pelvis");
        Assert.False(pelvis.Find("torso").GetComponent<Rigidbody>().isKinematic);
        Assert.Equal(ConfigurableJointMotion.Limited, pelvis.Find("torso").GetComponent<ConfigurableJoint>().angularXMotion);
        var p = Player.transform.position;
        Run("30 W Mouse1 Mouse0");
        // Thirty frames of walking, aiming and firing move the dead player on neither x nor z and
        // fire no bullet.
        Assert.Equal((p.x, p.z), (Player.transform.position.x, Player.transform.position.z));
        Assert.Empty(Bullets);
        // The camera keeps looking at the dead player's pelvis, within five degrees.
        Assert.InRange(Vector3.Angle(View.forward, pelvis.position - View.position), 0, 5);
    }

    [Fact]
    public void GoonBulletsHurtThePlayer()
    {
        Play(goon: true);
        Player.transform.position = new Vector3(4, 0.9f, 6);
        // The goon stands two units from the player and faces it, turned 180 degrees toward -z.
        Place(new Vector3(4, 0.9f, 8)).transform.rotation = Quaternion.Euler(0, 180, 0);
        // Runs up to 60 batches of 60 frames, stopping at the first batch after which the player
        // has lost health.
        for (int i = 0; i < 60 && Player.health == 100; i++)
        {
            Run("60");
        }
        Assert.True(Player.health < 100);
    }

    [Fact]
    public void MeleeHitsWhatIsUnderTheCrosshairWithinOneUnit()
    {
        Play();
        Run("11 MouseY=1", "60");
        var ray = Crosshair;
        // Finds where the crosshair ray reaches 0.85 above the player's position, by solving
        // origin.y + t·direction.y for t; a level ray, with direction.y of zero, would have no
        // such point.
        var face = ray.origin + ray.direction * ((Player.transform.position.y + 0.85f - ray.origin.y) / ray.direction.y);
        // The goon stands 0.15 beyond that point on z, at standing height.
        var goon = Place(new Vector3(face.x, 0.9f, face.z + 0.15f));
        Run("event:meleeCast");
        // One melee hit takes 15 health.
        Assert.Equal(85f, goon.health);
        goon.health = 10;
        Run("event:meleeCast");
        // A hit on a goon with only 10 health left throws its body along the crosshair, faster
        // than 1.9 in that direction.
        Assert.True(Vector3.Dot(goon.GetComponent<Rigidbody>().velocity, ray.direction) > 1.9f);

        Place(new Vector3(0, -20, 0));
        var crate = new GameObject("Crate");
        // A thin, tall box gives the melee cast something other than a goon to hit.
        crate.AddComponent<BoxCollider>().size = new Vector3(0.3f, 6, 0.3f);
        var rb = crate.AddComponent<Rigidbody>();
        rb.isKinematic = true;
        crate.transform.position = new Vector3(face.x, 0.9f, face.z + 1);
        Run("event:meleeCast");
        // One unit past the face point, the crate is out of melee reach and is not moved.
        Assert.Equal(Vector3.zero, rb.velocity);
        crate.transform.position = new Vector3(face.x, 0.9f, face.z + 0.15f);
        Run("event:meleeCast");
        Assert.True(Vector3.Dot(rb.velocity, ray.direction) > 1.9f);
    }
}
