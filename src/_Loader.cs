/*
 * Loads build scene 1 at start, but only once a NetworkManager has registered itself in Virtual.
 */
using UnityEngine;

public class _Loader:MonoBehaviour 
{	
	void Start()
	{
        if(Virtual.NetworkManager!=null)
            Application.LoadLevel (1);
	}	
}
