/*
 * Resolves hits for a bullet or a grenade; only the owner, or an offline game, runs that logic.
 * Bullets raycast ahead every physics step and, on a hit closer than 5 units, push the target,
 * spawn a surface effect, apply damage and destroy themselves. Grenades start Explosion on their
 * first collision. Explosion spawns explosionPrefab over the network and sends damage to networked
 * colliders within ExplosionRadius. Any projectile is destroyed by Dead 5 seconds after Start.
 */
using UnityEngine;
using System.Collections;

[RequireComponent (typeof (AudioSource))]
public class Bullet : MonoBehaviour
{
	public GameObject explosionPrefab;
	public bool Grenade;


	public AudioClip MySound;
	public float Force;
	public PartPrefab HitGameObject;

	
	public float BoomTimer;
	RaycastHit hit;
	[HideInInspector]private bool explosed;
	/// <summary>
	/// Guards against a second hit or a second grenade explosion.
	/// </summary>
	[HideInInspector]private bool  one;
	public float dmg;
	public float ExplosionRadius;
	public LayerMask Mask;
	public bool EnemyKill = true;
	public Collider myStartCollider;
	private Transform myTransform;
	private NetworkView View;

	void Start () {
		View = GetComponent<NetworkView>();
		one = true;
		Invoke("Dead" , 5);
		myTransform = transform;
	}

	void Dead()
	{
		Virtual.Destroy(gameObject);
	}


	void FixedUpdate()
	{
		if(!Virtual.InNetwork() || View.isMine)
		{
			if(!Grenade)
			{
				// The ray reaches 50 units, but only a hit under 5 units away is acted on.
				if ( Physics.Raycast ( myTransform.position, transform.forward, out hit, 50, Mask  ))
				{
					if(hit.distance < 5 && one)
					{
						// Jitters the push direction by ±0.01 sideways and ±0.02 vertically around
						// local forward.
						Vector3 Forward = myTransform.TransformDirection (new Vector3(Random.Range(-0.01f,0.01f)*1,Random.Range(-0.01f,0.01f)*2, 1));
						Debug.Log("Fire");
						Debug.Log(hit.collider.tag);
						
						Vector3 contact = hit.point;
						Quaternion rotation = Quaternion.FromToRotation( Vector3.up, hit.normal );
						if( hit.rigidbody )
							hit.rigidbody.AddForceAtPosition( Force*Forward, hit.point );

						// The first matching tag wins. Terrain gets the Default effect and Tree
						// the Wood effect. Any other tag without a DamageRegion gets Concrete.
						if ( hit.transform.CompareTag( "Untagged" ) || hit.transform.CompareTag( "MainTerrain" )) {
							Virtual.Instantiate ( HitGameObject.Default, contact, rotation, Where.OnServer, hit.transform );
						}
						else if (hit.transform.CompareTag ( "Concrete" )) {
							Virtual.Instantiate(HitGameObject.Concrete, contact, rotation, Where.OnServer, hit.transform);
						}
						else if (hit.transform.CompareTag ( "Wood" ) || hit.transform.CompareTag ( "Tree" )) {
							Virtual.Instantiate(HitGameObject.Wood, contact, rotation, Where.OnServer, hit.transform);
						}
						else if (hit.transform.CompareTag ( "Metal" )) {
							Virtual.Instantiate(HitGameObject.Concrete, contact, rotation, Where.OnServer, hit.transform);
						}
						else if (hit.transform.CompareTag ( "Dirt" )) {
							Virtual.Instantiate(HitGameObject.Dirt, contact, rotation, Where.OnServer, hit.transform);
						}
						else if(!hit.transform.GetComponent<DamageRegion>())
							Virtual.Instantiate(HitGameObject.Concrete, contact, rotation, Where.OnServer, hit.transform);



						// Player hits deal dmg directly or through an unbuffered RPC and spawn a
						// random blood effect.
						if( hit.transform.CompareTag( "Player" )) {
							if(!Virtual.InNetwork ())
							{
								hit.collider.SendMessage( "ApplyDamage", dmg, SendMessageOptions.DontRequireReceiver );
							}
							else 
							{
								hit.collider.GetComponent<NetworkView>().RPC( "ApplyDamage", RPCMode.All, dmg );
							}
							
							Virtual.Instantiate ( HitGameObject.Blood[Random.Range(0,HitGameObject.Blood.Length)], contact, rotation, Where.OnServer, hit.transform );
							one = false;
						}      
						else 
						{
							// Non-player hits: networked objects get a buffered RPC carrying dmg
							// and the hit transform; DamageRegions are damaged locally with blood.
							Debug.Log("Убил1");
							if(!hit.collider.GetComponent<DamageRegion>())
							{
								if(!Virtual.InNetwork ())
								{
									hit.collider.SendMessage( "ApplyDamage", dmg, SendMessageOptions.DontRequireReceiver );
								}
								else if( hit.collider.GetComponent<NetworkView>())
								{
									hit.collider.GetComponent<NetworkView>().RPC( "ApplyDamage", RPCMode.AllBuffered, dmg, hit.transform );
								}
								Debug.Log("Убил10");
								one = false;
							}
							else
							{
								hit.collider.SendMessage( "ApplyDamage", dmg, SendMessageOptions.DontRequireReceiver );
								Virtual.Instantiate ( HitGameObject.Blood[Random.Range(0,HitGameObject.Blood.Length)], contact, rotation, Where.OnServer, hit.transform );
								Debug.Log("Убил");
							}
						}
						// The bullet is removed after any hit inside the 5-unit window.
						Virtual.Destroy( gameObject );
					}
				}

			}
		}
	
	}

    void OnCollisionEnter( Collision collision )
	{	
		// As with bullets, only the owner, or a game not in a network, explodes the grenade.
		if(Grenade && (!Virtual.InNetwork() || View.isMine))
		{
	        if(!explosed && one)
	        {
	            StartCoroutine( Explosion( collision ) );
				one = false;
	        }
		}
    }

	/// <summary>
	/// Plays MySound and destroys the object over the network once the clip ends.
	/// </summary>
	IEnumerator Boom()
	{	
		GetComponent<AudioSource>().clip = MySound;
		GetComponent<AudioSource>().Play();
		
		yield return new WaitForSeconds(MySound.length);
		
		Network.Destroy(gameObject);
	}
	
	
	IEnumerator Explosion( Collision collision)
	{	
		// The blast comes half of BoomTimer after the first collision.
		yield return new WaitForSeconds ( BoomTimer/2 );
		
		Vector3 pos = myTransform.position;
		Quaternion rot =  myTransform.rotation;                     
		Network.Instantiate(explosionPrefab, pos, rot, 11);

        Vector3 explosionPosition = myTransform.position;
        Collider[] colliders = Physics.OverlapSphere(explosionPosition, ExplosionRadius);

		GetComponent<AudioSource>().clip = MySound;
		GetComponent<AudioSource>().Play();

        foreach (Collider hit in colliders)
        {
            Vector3 closestPoint = hit.ClosestPointOnBounds(explosionPosition); 
            float distance = Vector3.Distance(closestPoint, explosionPosition);
            
            // Example: 2 units away with radius 4 gives 100 − 0.5 = 99.5, times dmg 10 is 995; the
            // result is only logged.
            float hitPoints = 100-Mathf.Clamp01(distance/ExplosionRadius);
            hitPoints *= dmg;
            Debug.Log(hitPoints);

            // Each collider with a NetworkView receives the full dmg through an RPC to all peers.
            if(hit.GetComponent<NetworkView>() != null)
            {
                hit.GetComponent<NetworkView>().RPC("ApplyDamage", RPCMode.All, dmg);
            }
        }
		Network.Destroy(gameObject);
	}


	/// <summary>
	/// Shows the blast radius in the Scene view.
	/// </summary>
	void OnDrawGizmos () {
		Gizmos.DrawWireSphere (transform.position, ExplosionRadius);
	}

}
