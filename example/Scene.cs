// The example's scene: the objects and prefabs that the game's scripts look up, built as Unity's loader
// would, and the frames that a line of input makes. The tests use it too.
using System;
using System.Globalization;
using System.Linq;
using System.Reflection;
using TMPro;
using UnityEngine;
using UnityEngine.AI;

/// <summary>
/// Start must be called once before Run or Status, since both need the objects that Build makes; a
/// later Load runs Build again, which makes fresh objects and sets Info and Death anew.
/// </summary>
public static class Scene
{
    /// <summary>
    /// Kept as fields because GameObject.Find skips inactive objects, so Status could not look up a
    /// screen while it is hidden.
    /// </summary>
    public static GameObject Info, Death;

    public static void Start()
    {
        // Makes float.Parse in Run and the F1 formats in Status use a dot as the decimal mark on
        // any machine, so "MouseX=1.5" parses as 1.5.
        CultureInfo.CurrentCulture = CultureInfo.InvariantCulture;
        Host.layers[9] = "Limbs";
        // Build is registered as scene 0 and loaded at once; SceneManager.LoadScene(0) later
        // reruns it at the end of a frame, after Load has marked the old objects destroyed.
        Host.scenes[0] = Build;
        Host.Load(0);
    }

    static GameObject Make(string name, Transform parent, Vector3 position, Vector3 box = default)
    {
        var g = new GameObject(name);
        g.transform.parent = parent;
        g.transform.localPosition = position;
        // The default box is the zero vector, so objects such as Spawn and the camera get no
        // collider.
        if (box.magnitude > 0)
        {
            g.AddComponent<BoxCollider>().size = box;
        }
        return g;
    }

    // [SerializeField] private fields are set the way Unity's loader does
    static void Set(object script, string field, object value) =>
        script.GetType().GetField(field, BindingFlags.Instance | BindingFlags.NonPublic).SetValue(script, value);

    // a body without gravity, and an armature scaled like an imported model: its 0.01 limb boxes come out a quarter unit
    static GameObject Character(string name, Vector3 position)
    {
        var g = Make(name, null, position, new Vector3(0.3f, 1.8f, 0.3f));
        g.AddComponent<Rigidbody>().useGravity = false;
        g.AddComponent<Animator>();
        var armature = Make("Armature", g.transform, new Vector3(0, -0.9f, 0)).transform;
        // A local offset under this armature counts 25 times. The armature sits 0.9 below the body
        // and the pelvis 0.036 × 25 = 0.9 above the armature, so the pelvis lands at the body's
        // position, the torso 0.35 higher, and the head 0.8 above the body.
        armature.localScale = new Vector3(25, 25, 25);
        var pelvis = Make("pelvis", armature, new Vector3(0, 0.036f, 0)).transform;
        var torso = Make("torso", pelvis, new Vector3(0, 0.014f, 0)).transform;
        Make("head", torso, new Vector3(0, 0.018f, 0));
        Make("Arm.L", torso, new Vector3(-0.014f, 0, 0));
        Make("hand.R", Make("Arm.R", torso, new Vector3(0.014f, 0, 0)).transform, new Vector3(0, -0.01f, 0.008f));
        Make("Leg.L", pelvis, new Vector3(-0.005f, -0.02f, 0));
        Make("Leg.R", pelvis, new Vector3(0.005f, -0.02f, 0));
        return g;
    }

    static void Build()
    {
        Make("Floor", null, new Vector3(0, -0.5f, 0), new Vector3(200, 1, 200));
        Make("Cover", null, new Vector3(4, 0.9f, 9), new Vector3(1, 1.8f, 1)).tag = "Cover";
        Make("Spawn", null, new Vector3(0, 0.9f, 6));
        var camera = Make("Main Camera", null, new Vector3(0.2f, 1, -2.6f));
        camera.tag = "MainCamera";
        camera.AddComponent<Camera>();

        // Host.Prefab takes an object and its children out of Host.objects, so a prefab gets no
        // frames and no search finds it; only copies made by Instantiate join the scene.
        var blood = Host.Prefab(new GameObject("Blood"));
        var bullet = Make("Bullet", null, Vector3.zero, new Vector3(0.1f, 0.1f, 0.1f));
        bullet.AddComponent<Rigidbody>().useGravity = false;
        // Set throws NullReferenceException when GetField finds no non-public instance field of
        // that name.
        Set(bullet.AddComponent<bullet>(), "blood", blood);
        var grenade = Make("Grenade", null, Vector3.zero, new Vector3(0.2f, 0.2f, 0.2f));
        grenade.AddComponent<Rigidbody>();
        var enemy = Character("Goon", Vector3.zero);
        enemy.AddComponent<NavMeshAgent>();
        enemy.AddComponent<LineRenderer>();
        // The bullet becomes a prefab only after its blood field is set. A goon copied by
        // Instantiate keeps this reference, since the bullet lies outside the copied tree.
        Set(enemy.AddComponent<goon>(), "bullet", Host.Prefab(bullet));
        Host.Prefab(grenade);
        Host.Prefab(enemy);

        var body = Character("Player", new Vector3(0, 0.9f, 0));
        var anim = body.GetComponent<Animator>();
        anim.AddState(0, "Roll", "rolling", 1);
        // Step tests layer 1 triggers in this order. If reloading and switching are both set in
        // one frame, Reload plays, and the switching trigger waits until Reload's 1.5 seconds end.
        anim.AddState(1, "Reload", "reloading", 1.5f);
        anim.AddState(1, "Equip", "switching", 0.5f);
        anim.AddState(1, "Hurt", "hurting", 0.5f);
        anim.AddState(1, "Throw", "throwing", 0.5f);
        // Seconds 0 makes Aim a held state. It starts only when aiming is true and no layer 1
        // state is playing, and any triggered layer 1 state replaces it.
        anim.AddState(1, "Aim", "aiming", 0);
        Make("Gun", body.transform, new Vector3(0.35f, 0.3f, 0.3f), new Vector3(0.1f, 0.1f, 0.1f));
        // The path follows the names that Character gave the limbs. If a limb is renamed there,
        // hand is null and the weapons below become root objects.
        var hand = body.transform.Find("Armature/pelvis/torso/Arm.R/hand.R");
        Make("beretta", hand, Vector3.zero).tag = "weapon";
        Make("shotgun", hand, Vector3.zero).tag = "weapon";
        var shells = Make("Shells", hand, Vector3.zero).AddComponent<ParticleSystem>();
        body.AddComponent<inventory>();
        var script = body.AddComponent<player>();
        // Public fields are set directly; bullet and grenade here are the prefabs, not live
        // objects.
        script.bullet = bullet;
        script.grenade = grenade;
        Set(script, "shells", shells);

        // Canvas stays a root object, which GameObject.Find needs to resolve the
        // "Canvas/ClipCounter" paths in Status.
        var canvas = new GameObject("Canvas").transform;
        Make("ClipCounter", canvas, Vector3.zero).AddComponent<TextMeshProUGUI>();
        Make("AmmoCounter", canvas, Vector3.zero).AddComponent<TextMeshProUGUI>();
        Death = Make("DeathScreen", canvas, Vector3.zero);
        Info = Make("InfoScreen", canvas, Vector3.zero);
        var hud = canvas.gameObject.AddComponent<gui>();
        Set(hud, "dscreen", Death);
        Set(hud, "infoscreen", Info);
        Set(new GameObject("Director").AddComponent<director>(), "enemy", enemy);
    }

    // a line: an optional count of frames, then key names, axes such as MouseX=3 and animation events such as event:meleeCast
    public static void Run(string line)
    {
        var tokens = line.Split(' ', StringSplitOptions.RemoveEmptyEntries).ToList();
        var frames = 1;
        // A leading number sets the frame count. "30 W Mouse0" runs 30 frames holding W and
        // Mouse0, and 0 or a negative count runs none.
        if (tokens.Count > 0 && int.TryParse(tokens[0], out var count))
        {
            frames = count;
            tokens.RemoveAt(0);
        }
        // "MouseX=3" gives the axis MouseX the value 3 for every frame of the line. A name given
        // twice makes ToDictionary throw, and a value that is not a number makes float.Parse
        // throw.
        var axes = tokens.Where(t => t.Contains('=')).ToDictionary(t => t.Split('=')[0], t => float.Parse(t.Split('=')[1]));
        var events = tokens.Where(t => t.StartsWith("event:")).Select(t => t.Substring(6)).ToList();
        var keys = tokens.Where(t => !t.Contains('=') && !t.StartsWith("event:")).ToList();
        for (int i = 0; i < frames; i++)
        {
            // The same held set goes to every frame. GetKeyDown therefore sees a key only on the
            // first frame of a line, and not at all if the previous line already held it.
            Host.Frame(keys, axes, events);
        }
    }

    static string V(Vector3 v) => $"({v.x:F1},{v.y:F1},{v.z:F1})";

    public static string Status()
    {
        var p = GameObject.Find("Player").GetComponent<player>();
        // FindObjectsOfType only sees objects in the scene, so the goon prefab is not listed; each
        // goon shows as health@position, with * added while alert is true.
        var goons = UnityEngine.Object.FindObjectsOfType<goon>().Select(g => $"{g.health}@{V(g.transform.position)}{(g.alert ? "*" : "")}");
        // The bullet count likewise leaves out the bullet prefab.
        return $"frame={Host.frameCount} time={Time.time:F1} scale={Time.timeScale:F1} player={V(p.transform.position)} hp={p.health} " +
            $"weapon={p.weaponNum} clip={GameObject.Find("Canvas/ClipCounter").GetComponent<TextMeshProUGUI>().text} " +
            $"ammo={GameObject.Find("Canvas/AmmoCounter").GetComponent<TextMeshProUGUI>().text} info={(Info.activeSelf ? "on" : "off")} " +
            $"death={(Death.activeSelf ? "on" : "off")} goons=[{string.Join(",", goons)}] bullets={UnityEngine.Object.FindObjectsOfType<bullet>().Length}";
    }
}
