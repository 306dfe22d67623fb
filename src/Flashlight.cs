/*
 * Each frame, mirrors mobile.Light onto the Light object's active state and then calls
 * mobile.ShowTheLight.
 */
using UnityEngine;

public class Flashlight : MonoBehaviour
{
    public GameObject Light;
	public GameObject MpLight;
    public Mobile mobile;
    bool liight;
    void Update()
    {
        if (mobile.Light)
        {
            Light.SetActive(true);
        }
        else
        {
            Light.SetActive(false);
        }

		if(Light)
			mobile.ShowTheLight ();
    }

}
