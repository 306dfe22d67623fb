/*
 * Breaks a felled tree into pieces. Start plays a random sound and makes the rigidbody kinematic
 * without gravity on networked copies owned elsewhere. Once WaitTime has passed and every
 * TreeCheck has fired, Update starts Dead once; Dead waits waitAfter seconds, spawns each TDestry
 * object at each of its points, and destroys the tree.
 */
using UnityEngine;
using System.Collections;

public class TreeDestroy : MonoBehaviour
{
	[SerializeField] float WaitTime = 7.0f;
	public TDestry[] Points;
	public TreeCheck[] CheckIT;
	bool Did;
	private NetworkView View;

	public AudioClip[] Audios;


	private float timer;

	public float waitAfter = 3f;

	// Use this for initialization
	void Start ()
	{
		timer = Time.timeSinceLevelLoad + WaitTime;
		GetComponent<AudioSource>().PlayOneShot(Audios[Random.Range(0,Audios.Length)]);
		View = GetComponent<NetworkView>();
		if(Virtual.InNetwork())
		{
			if(!View.isMine )
			{
				GetComponent<Rigidbody>().isKinematic = true;
				GetComponent<Rigidbody>().useGravity = false;
			}
		
		}
	}
	
	// Update is called once per frame
	void Update () {
		int cnt = 0;
		foreach(var CC in CheckIT)
		{
			if(CC.Collised)
			{
				cnt++;
			}
		}
		// Did keeps Dead from starting twice; with the defaults, breaking happens at least 10
		// seconds after spawn.
		if(cnt == CheckIT.Length && !Did)
		{
			if (timer < Time.timeSinceLevelLoad)
			{
				Did = true;
				StartCoroutine("Dead");
			}
		}

    }

	private IEnumerator Dead()
	{
		yield return new WaitForSeconds(waitAfter);
		foreach(var It in Points)
		{
			foreach(var pos in It.SpawnPoints)
			{
				Virtual.Instantiate(It.SpawnObject, pos.position, pos.rotation, Where.OnServer);
			}
		}
		Virtual.Destroy(gameObject);
	}


}

/// <summary>
/// A prefab and every point it is spawned at when the tree breaks.
/// </summary>
[System.Serializable]
public class TDestry
{
	public GameObject SpawnObject;
	public Transform[] SpawnPoints;
}
