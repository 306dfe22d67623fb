/*
 * Drives a melee weapon: each frame Update forwards the fire input to the Fire coroutine, paints
 * the weapon renderers with the current blood texture, and crossfades movement animations from
 * RC's state and the mobile axes. Fire plays a random swing and waits half its length. It then
 * raycasts from cameraCast, spawns a surface effect chosen by the hit's tag, applies damage
 * locally or by RPC, plays a tag-matched sound, and reopens firing after the second half. CanFire
 * keeps swings from overlapping, and curBlood carries the blood stage from Fire and water triggers
 * to Update.
 */
using UnityEngine;
using System.Collections;

public class AxeControl : MonoBehaviour {
	/// <summary>
	/// Set true in Start; it gates both firing and the locomotion crossfades in Update.
	/// </summary>
	private bool CanDoFire;
	public Mobile mobile;
	public AnimPack Animations;
	 Animation animHere;
	public Transform cameraCast;
	public PartPrefab HitGameObject;
	public Harvest harvest;
	public float FireDistance;
	public float Force;

	public Renderer[] renders;

	public Texture[] Blood;

	public LayerMask Mask;
	public RigidControl RC;
	public bool CanWood;
	public bool AlwaysCanFire;
	/// <summary>
	/// Cleared when Fire starts and set again when it ends, so a held fire button begins one swing
	/// at a time.
	/// </summary>
	bool CanFire = true;
	/// <summary>
	/// Index into Blood: raised by one per flesh hit, clamped in Update to the last index, and
	/// reset to 0 by water.
	/// </summary>
	int curBlood;
	private Inventory3D inv;
	public string WeaponName;
	public float dmg = 30;


	
	public AudioSource AS;
	public SoundBase[] Sounds;
	


	
	/// <summary>
	/// Last blood index applied to the renderers; starting it at 5, unlike curBlood's 0, makes the
	/// first Update apply Blood[0].
	/// </summary>
	int wasB;

	void Start ()
	{
		wasB = 5;
		animHere = GetComponent<Animation>();
		if( ! cameraCast )
			cameraCast = Camera.main.transform;
		CanDoFire = true;
		// Cached from RC so Update can check the open menu; RC must be assigned before Start.
		inv = RC.inv;
	}
	
	void Update ()
	{
		mobile.ShowNawWeaponInfo (WeaponName, string.Empty);
		// Swings start only in the "Game" menu, and only when both gates are open.
		if ( CanDoFire == true && CanFire == true && inv.CurMenu == "Game" && mobile.Fire )
		{
			StartCoroutine( "Fire" );
		}
			
			// Clamp example: with 3 blood textures, a curBlood of 5 becomes 2.
			if(curBlood > Blood.Length-1)
			curBlood = Blood.Length-1;

			// Textures are reassigned only when the stage changes, since Renderer.material makes a
			// per-renderer material copy.
			if(wasB != curBlood)
			{
				foreach(var Re in renders)
				{
					Re.material.mainTexture = Blood[curBlood];
				}
				wasB = curBlood;
			}
	
		

		if( CanDoFire == true ) {
			// RC.state picks the set: 0 uses Walk, or Run when RC.run; 1 uses CWalk; 2 uses PWalk.
			// Other states leave the current clip playing.
			if(mobile.x != 0 || mobile.y != 0)
			{
				if(RC.state == 0 && !RC.run)
				{
					animHere.CrossFade (Animations.Walk);
				}
				else if(RC.state == 0 && RC.run)
				{
					animHere.CrossFade (Animations.Run);
				}
				else if(RC.state == 1)
				{
					animHere.CrossFade (Animations.CWalk);
				}
				else if(RC.state == 2)
				{
					animHere.CrossFade (Animations.PWalk);
				}
			}
			else
			{
				// With no stick input, the same state values pick Idle, CIdle or PIdle.
				if(RC.state == 0)
				{
					animHere.CrossFade (Animations.Idle);
				}
				else if(RC.state == 1)
				{
					animHere.CrossFade (Animations.CIdle);
				}
				else if(RC.state == 2)
				{
					animHere.CrossFade (Animations.PIdle);
				}
			}
		}

	}

	/// <summary>
	/// Runs one swing; damage lands halfway through the chosen clip, and the whole swing lasts one
	/// clip length.
	/// </summary>
	private IEnumerator Fire()
	{
		CanFire = false;
		int RandomAnim = Random.Range (0, Animations.Fire.Length);
		// Layer 1 lets the swing override the layer-0 locomotion crossfades that Update keeps
		// issuing; it is reset to 0 at the end.
		animHere[Animations.Fire[RandomAnim]].layer = 1;
		animHere.CrossFade ( Animations.Fire[RandomAnim] );

		// DAMAGE
		yield return new WaitForSeconds ( animHere[Animations.Fire[RandomAnim]].length/2 );
		RaycastHit hit;
		// A miss within FireDistance on Mask skips all effects, but the swing still waits out its
		// second half.
		if ( Physics.Raycast ( cameraCast.position, cameraCast.forward, out hit, FireDistance, Mask  )) {
			Vector3 contact = hit.point;
			Quaternion rotation = Quaternion.FromToRotation( Vector3.up, hit.normal );
			if( hit.rigidbody )
				hit.rigidbody.AddForceAtPosition( cameraCast.forward*Force, hit.point );

			
			
          
            
			
			// The first matching tag wins. MainTerrain counts only when CanWood is set, and then
			// also hands the hit to harvest. Tree sends the hit point so the tree can pick its
			// nearest part. Metal reuses the Concrete effect.
			if ( hit.transform.CompareTag( "Untagged" ) && !hit.collider.GetComponent<DamageRegion>() )
            {
                Virtual.Instantiate(HitGameObject.Default, contact, rotation, Where.OnServer, hit.transform);

			} else if( hit.transform.CompareTag( "MainTerrain" ) && CanWood)
            {
                Virtual.Instantiate(HitGameObject.Wood, contact, rotation, Where.OnServer, hit.transform);
                harvest.CheckHit(hit);
			}
			else if (hit.transform.CompareTag ( "Concrete" )) {
				Virtual.Instantiate(HitGameObject.Concrete, contact, rotation, Where.OnServer, hit.transform);
			}
			else if (hit.transform.CompareTag ( "Wood" )) {
				Virtual.Instantiate(HitGameObject.Wood, contact, rotation, Where.OnServer, hit.transform);
			}
			else if (hit.transform.CompareTag ( "Tree" )) {
				hit.collider.SendMessage( "ApplyDamage", hit.point, SendMessageOptions.DontRequireReceiver );
				Instantiate(HitGameObject.Wood, contact, rotation);
			}
			else if (hit.transform.CompareTag ( "Metal" )) {
				Virtual.Instantiate(HitGameObject.Concrete, contact, rotation, Where.OnServer, hit.transform);
			}
			else if (hit.transform.CompareTag ( "Dirt" )) {
				Virtual.Instantiate(HitGameObject.Dirt, contact, rotation, Where.OnServer, hit.transform);
			}

			// Players take damage locally or through an unbuffered RPC, and each hit raises the
			// blood stage by one.
			if( hit.transform.CompareTag( "Player" )) {
				if(!Virtual.InNetwork ())
				{
					hit.collider.SendMessage( "ApplyDamage", dmg, SendMessageOptions.DontRequireReceiver );

                }
				else if( hit.collider.GetComponent<NetworkView>() )
				{
					hit.collider.GetComponent<NetworkView>().RPC( "ApplyDamage", RPCMode.All, dmg );

                }
                
				// One prefab is picked at random from the Blood pool, and the weapon's blood stage
				// rises by one.
				Virtual.Instantiate ( HitGameObject.Blood[Random.Range(0,HitGameObject.Blood.Length)], contact, rotation, Where.OnServer, hit.transform );
				curBlood++;
			} 
			else if( !hit.collider.GetComponent<DamageRegion>() && hit.collider.GetComponent<NetworkView>() )
			{
				if(!Virtual.InNetwork ())
				{
					hit.collider.SendMessage( "ApplyDamage", dmg, SendMessageOptions.DontRequireReceiver );
				}
				else if( hit.collider.GetComponent<NetworkView>())
				{
					hit.collider.GetComponent<NetworkView>().RPC( "ApplyDamage", RPCMode.AllBuffered, dmg );
                    
				}
			}
			else if( hit.collider.GetComponent<DamageRegion>() && !hit.collider.GetComponent<NetworkView>() )
			{
                if (AS && hit.collider.GetComponent<DamageRegion>()){ 
					AudioClip ac = FindAudio("Enemy");
					if(ac)
					AS.PlayOneShot(ac);
				}
                
				hit.collider.SendMessage( "ApplyDamage", dmg, SendMessageOptions.DontRequireReceiver );
				Virtual.Instantiate ( HitGameObject.Blood[Random.Range(0,HitGameObject.Blood.Length)], contact, rotation, Where.OnServer, hit.transform );
				curBlood++;
			}

            // Every hit without a DamageRegion, players included, plays a clip from the Sounds
            // entry whose Tag equals the hit's tag.
            if (AS && !hit.collider.GetComponent<DamageRegion>()){ 
				AudioClip ac = FindAudio( hit.transform.tag);
				if(ac)
					AS.PlayOneShot(ac);
			}
        }
	
		yield return new WaitForSeconds ( animHere[Animations.Fire[RandomAnim]].length/2 );
		animHere[Animations.Fire[RandomAnim]].layer = 0;
		
		CanFire = true;
	}

    /// <summary>
    /// Entering a trigger tagged "water" washes the weapon back to blood stage 0.
    /// </summary>
    void OnTriggerEnter(Collider col)
    {
        if(col.tag == "water")
        {
            curBlood = 0;
        }
    }


	/// <summary>
	/// Returns a random clip from the first SoundBase whose Tag equals name. It stops at that match
	/// even when its Audio is empty, and returns null when nothing matches.
	/// </summary>
	private AudioClip FindAudio(string name)
	{
		AudioClip part = null;
		foreach(var S in Sounds)
		{
			if(S.Tag == name)
			{
				if(S.Audio.Length > 0)
					part = S.Audio[Random.Range(0,S.Audio.Length)];
				break;
			}
		}
		return part;
	}
}


/// <summary>
/// Clip names for the Animation component; Fire lists the swing clips, one chosen at random per
/// swing.
/// </summary>
[System.Serializable]
public class AnimPack
{
    public string Idle;
    public string Run;
    public string Walk;
	public string CIdle;
	public string CWalk;
	public string PIdle;
	public string PWalk;
    public string[] Fire;
    public string Reload = "Reload";
    public string AimIdle = "AimIdle";
    public string AimFire = "AimFire";



}

/// <summary>
/// Hit-effect prefabs per surface; Blood is a pool that callers pick from at random.
/// </summary>
[System.Serializable]
public class PartPrefab
{
	public GameObject Dirt;
    public GameObject[] Blood;
    public GameObject Concrete;
    public GameObject Wood;
    public GameObject Default;
}

/// <summary>
/// A tag and the clips that FindAudio picks from when that tag is requested.
/// </summary>
[System.Serializable]
public class SoundBase
{
	public string Tag;
	public AudioClip[] Audio;
}
