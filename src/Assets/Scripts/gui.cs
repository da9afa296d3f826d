/*
 * Shows the current gun's clip and reserve ammo each frame and toggles the death and info panels.
 * Start finds the player and two text labels by scene path and hides the death panel. Update
 * indexes the player's inventory gun list by its weaponNum. info also pauses or resumes game time.
 */
using UnityEngine;
using TMPro;
public class gui : MonoBehaviour
{
    private GameObject player;
    private TextMeshProUGUI clipCounter, ammoCounter;

    [SerializeField]
    private GameObject dscreen, infoscreen;

    // Start is called before the first frame update
    void Start()
    {
        player = GameObject.Find("Player");
        clipCounter = GameObject.Find("Canvas/ClipCounter").GetComponent<TextMeshProUGUI>();
        ammoCounter = GameObject.Find("Canvas/AmmoCounter").GetComponent<TextMeshProUGUI>();
        dscreen.SetActive(false);
    }

    // Update is called once per frame
    void Update()
    {
        clipCounter.text = player.GetComponent<inventory>().guns[player.GetComponent<player>().weaponNum].curClip.ToString();
        ammoCounter.text = player.GetComponent<inventory>().guns[player.GetComponent<player>().weaponNum].ammoCount.ToString();
    }

    public void death()
    {
        dscreen.SetActive(true);
    }
    public void info(bool active)
    {
        if (active == true)
        {
            infoscreen.SetActive(true);
            // A zero timeScale freezes time-scaled movement while the info panel is shown;
            // info(false) sets it back to 1.
            Time.timeScale = 0;
        }
        else
        {
            infoscreen.SetActive(false);
            Time.timeScale = 1;
        }
    }
}
