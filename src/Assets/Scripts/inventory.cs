using System.Collections.Generic;
using UnityEngine;

public class inventory : MonoBehaviour {
    public List<gun> guns;
    // Start is called before the first frame update
    void Start() {
        fill();
    }

    // Update is called once per frame
    void Update() {

    }

    void fill() {
        guns = new List<gun>();
        guns.Add(new gun("beretta", 12, 200, 10, 0.25f, false));
        guns.Add(new gun("shotgun", 5, 45, 5, 1f, false));
    }

}
