/*
 * Runs the game loop. It locks and hides the cursor, caps the frame rate and reloads scene 0 on
 * F1. Whenever no goon has health above zero, it spawns an enemy at the Spawn object's position.
 * At the start it keeps the info screen up and the game paused until the first key press.
 */
using UnityEngine;
using UnityEngine.SceneManagement;

public class director : MonoBehaviour
{
    private Vector3 spawn;

    [SerializeField]
    private GameObject enemy;

    private bool starting;
    // Start is called before the first frame update
    void Start()
    {
        Application.targetFrameRate = 60;
        Cursor.lockState = CursorLockMode.Locked;
        Cursor.visible = false;
        spawn = GameObject.Find("Spawn").transform.position;
        starting =true;
    }

    // Update is called once per frame
    void Update()
    {
        create();
        if (Input.GetKeyDown(KeyCode.F1))
        {
            SceneManager.LoadScene(0);
        }
        if(starting)
        {
            FindObjectOfType<gui>().info(starting);
            if(Input.anyKeyDown)
            {
                
                starting= false;
                FindObjectOfType<gui>().info(starting);

            }
        }
    }

    private void create()
    {
        bool create = true;
        // One living goon is enough to block spawning. With no goons at all, create stays true, so
        // one enemy is spawned this frame.
        foreach (goon g in FindObjectsOfType<goon>())
        {
            if (g.getHealth() > 0)
            {
                create = false;
            }

        }
        if (create)
        {
            Instantiate(enemy, spawn, Quaternion.identity);
        }
    }
}
