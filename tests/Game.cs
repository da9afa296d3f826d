// Drives the example's scene with lines of input, as a player types them.
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// Every member looks the scene up again on each use, because New replaces it.
/// </summary>
static class Game
{
    // a fresh scene, nothing held, at the default time settings
    public static void New()
    {
        Scene.Run("");
        // Time settings are static engine state, so a test such as the Q test would otherwise leak
        // into the next one.
        Time.timeScale = 1;
        Time.fixedDeltaTime = 0.02f;
        Scene.Start();
    }

    // a fresh scene past the start screen; unless asked for, the goon is switched off so that its shots don't interfere
    public static void Play(bool goon = false)
    {
        New();
        Run("", "Return");
        // Goon is looked up after Return.
        Goon.enabled = goon;
        Goon.GetComponent<Rigidbody>().velocity = Vector3.zero;
    }

    public static void Run(params string[] lines)
    {
        foreach (var line in lines)
        {
            Scene.Run(line);
        }
    }

    public static string Status => Scene.Status();
    public static player Player => GameObject.Find("Player").GetComponent<player>();
    public static Animator Anim => GameObject.Find("Player").GetComponent<Animator>();
    public static inventory Inventory => GameObject.Find("Player").GetComponent<inventory>();
    public static goon Goon => Object.FindObjectOfType<goon>();
    public static Transform View => Camera.main.transform;
}
