// Jobs 1-11 of JOBS.md, driven through the example's scene with frames of input.
using UnityEngine;
using Xunit;
using static Game;

public class CoreTests
{
    /// <summary>
    /// Passes when actual lies within tolerance of expected on either side; the default tolerance
    /// is 0.05.
    /// </summary>
    static void Near(float expected, float actual, float tolerance = 0.05f) => Assert.InRange(actual, expected - tolerance, expected + tolerance);

    [Fact]
    public void StartScreenPausesUntilAnyKey()
    {
        New();
        // Without Return, thirty frames of mouse movement neither turn the player nor unpause
        // time.
        Run("", "30 MouseX=5 MouseY=5");
        Assert.Contains("scale=0.0 player=(0.0,0.9,0.0)", Status);
        Assert.Contains("info=on", Status);
        Assert.Contains("goons=[100@(0.0,0.9,6.0)", Status);
        Assert.Equal(CursorLockMode.Locked, Cursor.lockState);
        Assert.Equal(Vector3.forward, Player.transform.forward);
        Run("Return");
        Assert.Contains("scale=1.0", Status);
        Assert.Contains("info=off", Status);
    }

    [Fact]
    public void DirectorSpawnsAtStartAndAfterAKill()
    {
        New();
        Run("");
        Assert.Contains("goons=[100@(0.0,0.9,6.0)]", Status);
        // Return starts play, and N kills the goon after ten frames; one more frame gives the
        // director its chance to spawn.
        Run("Return", "10", "N", "");
        // The dead goon is listed first, with health -1, its position and an optional "*", and
        // then a new goon with full health at the spawn point.
        Assert.Matches(@"goons=\[-1@\([-0-9.,]+\)\*?,100@\(0\.0,0\.9,6\.0\)\]", Status);
        Run("30");
        // Thirty more frames add no third goon.
        Assert.Equal(2, Object.FindObjectsOfType<goon>().Length);
    }

    [Fact]
    public void F1RestartsAFreshScene()
    {
        Play();
        // The player dies holding the second gun, and 60 frames of W follow.
        Run("Alpha2", "M", "60 W");
        Assert.Contains("hp=-1 weapon=1 clip=5 ammo=45 info=off death=on", Status);
        // F1 and one more frame give exactly the status of a new scene.
        Run("F1", "");
        Assert.Contains("player=(0.0,0.9,0.0) hp=100 weapon=0 clip=12 ammo=200 info=on death=off goons=[100@(0.0,0.9,6.0)]", Status);
    }

    [Fact]
    public void HudShowsTheCurrentWeaponsClipAndReserve()
    {
        Play();
        Assert.Contains("clip=12 ammo=200", Status);
        Inventory.guns[0].curClip = 7;
        // One frame is enough for the status to show the changed clip.
        Run("");
        Assert.Contains("clip=7 ammo=200", Status);
        Run("Alpha2");
        Assert.Contains("clip=5 ammo=45", Status);
    }

    [Fact]
    public void WeaponSwitchKeepsOnlyTheSelectedModelAndWaitsForEquip()
    {
        Play();
        var beretta = GameObject.Find("Player").transform.Find("Armature/pelvis/torso/Arm.R/hand.R/beretta").gameObject;
        var shotgun = beretta.transform.parent.Find("shotgun").gameObject;
        Run("");
        Assert.True(beretta.activeSelf);
        Assert.False(shotgun.activeSelf);
        // Alpha2 changes the weapon number at once and starts the Equip state.
        Run("Alpha2");
        Assert.Contains("weapon=1", Status);
        Assert.True(Anim.GetCurrentAnimatorStateInfo(1).IsName("Equip"));
        // Alpha1 pressed during that equip is refused, though by then only the shotgun model is
        // shown.
        Run("Alpha1");
        Assert.Contains("weapon=1", Status);
        Assert.True(shotgun.activeSelf);
        Assert.False(beretta.activeSelf);
        // After 40 frames the equip is over and Alpha1 works.
        Run("40", "Alpha1");
        Assert.Contains("weapon=0", Status);
        Assert.True(beretta.activeSelf);
    }

    [Fact]
    public void ReloadRefillsTheClipUnlessItIsFull()
    {
        Play();
        // R with a full clip does not start a reload.
        Run("R", "");
        Assert.False(Anim.GetCurrentAnimatorStateInfo(1).IsName("Reload"));
        Inventory.guns[0].curClip = 5;
        Run("R");
        // The seven rounds missing from the clip come out of the reserve: 200 - 7 = 193.
        Assert.Contains("clip=12 ammo=193", Status);
        Assert.True(Anim.GetCurrentAnimatorStateInfo(1).IsName("Reload"));
    }

    [Fact]
    public void ReloadFillsPartlyFromAShortReserveAndNotFromAnEmptyOne()
    {
        var beretta = new gun("beretta", 12, 3, 10, 0.25f, false) { curClip = 5 };
        beretta.reload();
        // Only the 3 rounds in reserve can be added: 5 + 3 = 8, which leaves 0.
        Assert.Equal((8f, 0f), (beretta.curClip, beretta.ammoCount));
        beretta.reload();
        // With an empty reserve a reload changes nothing.
        Assert.Equal((8f, 0f), (beretta.curClip, beretta.ammoCount));
    }

    [Fact]
    public void QTogglesSlowMotion()
    {
        Play();
        Run("Q");
        Assert.Contains("scale=0.3", Status);
        // The fixed step is scaled along with time: 0.02 × 0.3 = 0.006.
        Near(0.006f, Time.fixedDeltaTime, 0.0001f);
        Run("", "Q");
        Assert.Contains("scale=1.0", Status);
        Near(0.02f, Time.fixedDeltaTime, 0.0001f);
    }

    [Fact]
    public void MovementWalksRunsAndJumpsOnlyFromTheGround()
    {
        Play();
        var start = Player.transform.position;
        Run("60 W");
        // Sixty frames of walking cover about 2 units.
        Near(2, Player.transform.position.z - start.z);
        Assert.True(Anim.GetBool("walking"));
        Run("60 W LeftShift");
        Assert.True(Anim.GetBool("running"));
        Run("");
        // Sixty frames of running, plus one frame, bring the total to about 6, so running adds
        // about 4.
        Near(6, Player.transform.position.z - start.z, 0.1f);
        Run("30 D");
        Near(1, Player.transform.position.x - start.x);
        // Moving on flat ground leaves the height at exactly 0.9.
        Assert.Equal(0.9f, Player.transform.position.y);
        // Space is pressed on two frames with a plain frame between, and ten frames follow.
        Run("Space", "", "Space", "10");
        Assert.True(Player.transform.position.y > 1.2f);
        Assert.True(Anim.GetBool("jumping"));
        Run("60");
        var landed = Player.transform.position.y;
        Assert.InRange(landed, 0.6f, 1.02f);
        Assert.False(Anim.GetBool("jumping"));
        Run("30");
        // After landing, the height stays exactly the same.
        Assert.Equal(landed, Player.transform.position.y);
        Player.transform.position = new Vector3(0, 5, 0);
        // From y = 5 the player is in the air, so the same presses do not lift it.
        Run("Space", "", "Space", "10");
        Assert.True(Player.transform.position.y < 5);
        // In each fresh scene, a jump after a wait of 1 to 6 frames still leaves the ground.
        for (int wait = 1; wait <= 6; wait++)
        {
            Play();
            Run(wait.ToString(), "Space", "10");
            Assert.True(Player.transform.position.y > 1.2f);
        }
    }

    [Fact]
    public void MouseTurnsThePlayerAndTiltsTheCameraThatWallsPullIn()
    {
        Play();
        Run("10 MouseX=5");
        var facing = Player.transform.forward;
        Assert.True(facing.x > 0.5f);
        var start = Player.transform.position;
        Run("30 W", "60");
        var p = Player.transform.position;
        Near(1, Vector3.Dot(p - start, facing));
        // The camera stays about 2.6 units from the player.
        Near(2.6f, Vector3.Distance(View.position, p), 0.1f);

        var wall = new GameObject("Wall");
        wall.AddComponent<BoxCollider>().size = new Vector3(1, 4, 1);
        // The wall stands 1.5 units behind the player, between the player and the camera.
        wall.transform.position = p - facing * 1.5f;
        Run("60");
        Assert.InRange(Vector3.Distance(View.position, p), 0.8f, 1.2f);
        Object.Destroy(wall);

        Run("60 MouseY=-5");
        // Sixty frames of MouseY=-5 pitch the camera to 80 degrees: p.y + 0.1 + 2.5 × sin 80° ≈
        // p.y + 2.56.
        Near(p.y + 0.1f + 2.5f * System.MathF.Sin(80 * System.MathF.PI / 180), View.position.y, 0.01f);
        var torso = GameObject.Find("Player").transform.Find("Armature/pelvis/torso");
        // The torso stays level until the player aims, and aiming bends it down.
        Near(0, torso.forward.y, 0.001f);
        Run("Mouse1");
        Assert.True(torso.forward.y < -0.1f);
    }

    [Fact]
    public void DodgeRollBoostsAlongTheMotionThenWaitsThreeUnscaledSeconds()
    {
        Play();
        Run("D Mouse2", "10 D");
        Assert.True(Anim.GetCurrentAnimatorStateInfo(0).IsName("Roll"));
        // The roll turns the Armature toward +x, the direction of motion.
        Assert.True(GameObject.Find("Player").transform.Find("Armature").forward.x > 0.9f);
        Run("110");
        var x = Player.transform.position.x;
        Assert.InRange(x, 2.5f, 4);
        Run("10");
        // Ten more frames leave x unchanged, so the roll's push has ended.
        Near(x, Player.transform.position.x, 0.01f);
        // Q slows time, and a roll tried at this point is refused.
        Run("Q", "Mouse2", "");
        Assert.False(Anim.GetCurrentAnimatorStateInfo(0).IsName("Roll"));
        // After 60 more frames a roll starts again.
        Run("60", "Mouse2", "");
        Assert.True(Anim.GetCurrentAnimatorStateInfo(0).IsName("Roll"));
    }

    [Fact]
    public void PoseHoldsThePlayerAndMovesThePoseWithinItsClamp()
    {
        Play();
        Run("30 LeftControl D W");
        // While LeftControl is held, D and W leave the player at the origin.
        Assert.Contains("player=(0.0,0.9,0.0)", Status);
        Assert.True(Anim.GetBool("posing"));
        // Thirty frames of D and W drive both pose values to 1, where they stop.
        Assert.Equal((1f, 1f), (Anim.GetFloat("poseX"), Anim.GetFloat("poseY")));
        Run("30 LeftControl A");
        Assert.Equal(-1f, Anim.GetFloat("poseX"));
        Run("5");
        // Five frames without LeftControl end the pose.
        Assert.False(Anim.GetBool("posing"));
    }
}
