using UnityEngine;
using System.Collections;

/// <summary>
/// Server-only: when the player count changes, disconnects players whose Inventory3D.Version
/// differs from the stored Version.
/// </summary>
public class MultyControl : MonoBehaviour {
	private int LastConnections;
	private int myVersion;
	// Update is called once per frame
	private bool Started;
	void Update () 
	{
		if(!Started)
		{
		if(!Virtual.InNetwork())
		{
			Object.Destroy(this);
		}
		myVersion = PlayerPrefs.GetInt("Version");
			AutoUpdate();
			Started = true;
		}
	}
	void AutoUpdate()
	{
		if(Network.isServer)
		{
			// Players are counted, not connections, so a player object that comes after its
			// connection is still checked.
			GameObject[] pls = GameObject.FindGameObjectsWithTag("Player");
			if(pls.Length != LastConnections)
			{
				foreach(GameObject pl in pls)
				{
					Inventory3D pli = pl.GetComponent<Inventory3D>();
					if(pli.Version != myVersion)
					{
						DisconIt(pl.GetComponent<NetworkView>().owner, pli.Name);
						Debug.Log("Disconnect " + pli.Name);
					}
				}
				LastConnections = pls.Length;
			}
			Invoke("AutoUpdate",2);
		}
	}
	void DisconIt(NetworkPlayer np, string name)
	{
		StartCoroutine(discon(np,name));
	}
	IEnumerator discon(NetworkPlayer np, string name)
	{
		// The connection closes 5 seconds later, with a disconnect notification.
		yield return new WaitForSeconds(5);
		Network.CloseConnection(np,true);
	}
}
