using UnityEngine;

public class Woodcontrol : MonoBehaviour {

    public GameObject[] wood;
    public Inventory3D inv;
    public Mobile mobile;
    bool askedHands;
    // Update is called once per frame
    void Update () {

        int a = inv.CountItem("Wood");

        // With no wood left, the hands are requested once, not on every frame of the lowering
        // animation; NewWeapon ignores the request if wood is present.
        if (a == 0 && !askedHands) {
            inv.SendMessage("NewWeapon","Hands");
        }
        askedHands = a == 0;
        if (a > 0) {
            mobile.ShowDropWood();
        }

        // One wood model is shown per wood item, up to the length of the array.
        for (int i = 0; i < wood.Length; i++)
        {
            if (i < a)
            {
                wood[i].SetActive(true);
            }
            else {
                wood[i].SetActive(false);
            }
        }
	}
}
