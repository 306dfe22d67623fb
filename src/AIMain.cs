/*
 * Drives a melee enemy that patrols ground-snapped waypoints, chases the nearest player who comes
 * within aggro range, attacks on a cooldown, and ragdolls and dies when its health runs out. Start
 * scales health and squares the range fields. It then starts two Invoke loops that each reschedule
 * themselves: GetMoreEnemy picks a target while patrolling, and ChangeState drops a target that
 * has moved too far away. Update runs only on the owning peer or offline; it steers the
 * NavMeshAgent and ramps an animator speed value between 0 and 1. Online, animation, melee and
 * ragdoll changes go out as RPCs so every peer shows them. Colliders under Model get DamageRegion
 * components that route hits back to ApplyDamage.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class AIMain : MonoBehaviour {
	[Header("Здоровье x150")]
	public float Health = 5;
	[Header("Время повтора атаки")]
	public float AttackRange = 1;
	[Header("Имя врага моба(Player)")]
	public string EnemyName = "Player";
	[Header("Время поиска новых врагов")]
	public float GetEnemyTime = 1;
	[Header("Дистанция догода")]
	public float MaxGo = 30;
	[Header("Дистанция агра")]
	public float Agr = 10;
	[Header("Атака")]
	public float DMG = 1000;
	[Header("Ждать по прибытии на точку")]
	public float WaypointWait = 2;
	[Header("Дистанция остановки и начала атаки")]
	public float StopDistance = 2;
	[Header("Скорость")]
	public float Speed = 2;
	[Header("Урон по SendMessage")]
	public string DamageName = "ApplyDamage";
	private NavMeshAgent agent;
	private GameObject[] MyEnemys;
	private Transform myTransform;
	[Header("Искать врагов?")]
	public bool FindEnemy = true;
	/// <summary>
	/// Time before which the mob stays at the waypoint it reached; compared with
	/// Time.timeSinceLevelLoad.
	/// </summary>
	private float nawWait = 0;
	[Header("Модель с рэгдолом")]
	public Transform Model;
	/// <summary>
	/// Ground points built in Start; Update walks through them in order using lastWayPoint as the
	/// index.
	/// </summary>
	private Vector3[] wayPoints;
	[Header("Приоритетный враг")]
	public Transform curEnemy;
	private float lastAttack;
	[Header("Нынешний выйпоинт")]
	private int lastWayPoint;
	public Animator anim;
	public GameObject Meat;
	[Header("Что щас делает моб")]
	public AIState AiState;
	[Header("Поинт для головы")]
	public Transform HeadSpawnPoint;
	[Header("Выключаемая голова")]
	public GameObject HeadDisable;
	[Header("Кровь после отключения головы")]
	public GameObject SpawnBloodHead;
	[Header("Место спавна крови")]
	public Transform BloodHeadPos;
	[Header("Голова")]
	public GameObject Head;
	private bool Dead;
	private NetworkView View;
	private AudioSource AttackSound;
	public AudioClip[] AttackClips;
	private RandomTex RT;
	private RagdollState Ragdoll = RagdollState.Ragdolled;
	private bool InNetwork;
	void Start () 
	{
		lS = GameObject.FindGameObjectWithTag("System").GetComponent<LootSpawn>();
		RT = GetComponentInChildren<RandomTex>();
		InNetwork = Virtual.InNetwork();
		View = GetComponent<NetworkView>();
		AttackSound = GetComponent<AudioSource>();
		// Runs on every peer, before the owner check, so a hit on any copy of the mob reaches
		// ApplyDamage.
		AddHealth();
		// View.isMine is read before InNetwork, so a NetworkView component is needed even offline.
		// Only the owner, or an offline game, sets up movement; other peers only receive RPCs.
		if((View.isMine && InNetwork) || !InNetwork)
		{
			Health = Health * 150;
			// The ranges are squared once here so later checks can use sqrMagnitude without a
			// square root. For example, Agr 10 becomes 100, and a player 8 units away gives 64 <
			// 100 and is aggroed.
			MaxGo *= MaxGo;
			Agr *= Agr;
			StopDistance *= StopDistance;
			myTransform = this.transform;
			agent = GetComponent<NavMeshAgent>();
			if(!InNetwork)
			{
				SetRagdoll(0);
			}
			else if(InNetwork && View.isMine)
			{
				// Buffered so that peers joining later also receive the rigidbody state.
				View.RPC("SetRagdoll",RPCMode.AllBuffered,0);
			}
			if(FindEnemy)
			{
				if((View.isMine && InNetwork) || !InNetwork)
				{
					// Both calls reschedule themselves with Invoke, so these single calls start
					// the polling loops.
					GetMoreEnemy();
					ChangeState();
				}
			}
			agent.speed = Speed;

			Vector3 RayCast = Vector3.down;
			
			List<Vector3> wayPoints = new List<Vector3>(); 
			// Each waypoint is shifted up to 10 units sideways (the int Random.Range gives -10 to
			// 9), lifted 10 units and raycast 20 units down. Only hits are kept, and the waypoint
			// object is moved to the hit point, so a waypoint with no ground within that span is
			// left out.
			foreach (GameObject go in GetComponentInChildren<WaypointManager>().waypointList)
			{
				var pos = go.transform.position;
				pos.y += 10;
				pos.x += Random.Range(-10,10);
				pos.z += Random.Range(-10,10);

					RaycastHit hit;
					if(Physics.Raycast(pos, RayCast,out hit, 20.0f))
					{
					wayPoints.Add(hit.point);
						go.transform.position = hit.point;
					}
				
			}
			this.wayPoints = wayPoints.ToArray();
		}
	}
	/// <summary>
	/// While the mob is alive this repeats every GetEnemyTime and ends a chase once the squared
	/// distance exceeds MaxGo. For example, a target 31 units away gives 961 &gt; 900, and the mob
	/// goes back to patrol.
	/// </summary>
	void ChangeState()
	{
		if((View.isMine && InNetwork) || !InNetwork)
		{
			if(!Dead)
			{
				Invoke("ChangeState",GetEnemyTime);
				if(AiState == AIState.GoTo)
				{
					if(((curEnemy.position - myTransform.position).sqrMagnitude > MaxGo))
					{
						AiState = AIState.Patrol;
					}
				}
			}
		}
	}
	void GetMoreEnemy()
	{
		if(!Dead)
		{
			// Rescheduling comes first, so the loop keeps running in every state and stops only
			// once Dead is set.
			Invoke("GetMoreEnemy",GetEnemyTime);
			MyEnemys = lS.Players;
			
			if(AiState == AIState.Patrol)
			{
				float myFN = 0;
				float CurFN=float.PositiveInfinity;
				Transform LastEnemy = null;
				foreach(GameObject GO in MyEnemys)
				{
					// A player who left since the last rescan is skipped.
					if(!GO)
						continue;
					Transform NextEnemy = GO.transform;
					myFN = (NextEnemy.position - myTransform.position).sqrMagnitude;
					if(myFN < CurFN)
					{
						CurFN = myFN;
						LastEnemy = NextEnemy;
					}
					
				}
				// LastEnemy stays null when the list is empty or every entry is gone, so no target
				// is chosen.
				if(LastEnemy && MyEnemys.Length > 0)
				{
					
					
					if(CurFN < Agr )
					{
						curEnemy = LastEnemy;
						AiState = AIState.GoTo;
					}
					
				}
			}
		}
	}
	LootSpawn lS;
	Vector3 curWp;
	float wayDist;
	float time;
	Vector3 enemyPos;
	float enemyDist;
	float speed = 0;
	bool stops;
	bool lastStop;
	void Update ()
	{
		if((View.isMine && InNetwork) || !InNetwork)
		{
			if(!Dead)
			{
				// Acts only when stops changes value; a change to false resumes the agent.
				if(lastStop != stops)
				{
					if(stops)
					{
					}
					else
					{
						agent.Resume();
					}
					lastStop = stops;
				}
				// Holds the model at the root's origin on every frame while the mob is alive.
				Model.localPosition = new Vector3(0,0,0);
				Model.localRotation = Quaternion.identity;
				time = Time.timeSinceLevelLoad;
				if(AiState == AIState.Patrol)
				{
					curWp = wayPoints[lastWayPoint];
					wayDist = (myTransform.position - curWp).sqrMagnitude;
					
					// On arrival the index advances and wraps to 0 after the last point, the speed
					// eases down, and a wait deadline is set. The next point is usually farther
					// away than StopDistance, so the following frames take the waiting branch
					// until WaypointWait (2 s by default) has passed.
					if(wayDist < StopDistance)
					{
						lastWayPoint++;
						if(lastWayPoint == wayPoints.Length)
						{
							lastWayPoint = 0;
						}
						stops = true;
						speed -= Time.deltaTime;
						if(speed < 0)
						{
							speed = 0;
						}
						if(!InNetwork)
						{
							AnimSpeed(speed,true);
						}
						else
						{
							View.RPC("AnimSpeed",RPCMode.All,speed,true);
						}
						nawWait = time + WaypointWait;
						
					}
					else if(nawWait < time)
					{
						// speed grows by the frame time and is capped at 1, so from rest it
						// reaches full speed after about one second. This value feeds only the
						// animator; the agent moves at Speed.
						speed += Time.deltaTime;
						if(speed > 1)
						{
							speed = 1;
						}
						agent.SetDestination(curWp);
						if(!InNetwork)
						{
							AnimSpeed(speed,true);
						}
						else
						{
							View.RPC("AnimSpeed",RPCMode.All,speed,true);
						}
						
					}
					else
					{
						speed -= Time.deltaTime;
						if(speed < 0)
						{
							speed = 0;
						}
						if(!InNetwork)
						{
							AnimSpeed(speed,true);
						}
						else
						{
							View.RPC("AnimSpeed",RPCMode.All,speed,true);
						}
					}
				}
				else if(AiState == AIState.GoTo)
				{
					// The target object can be destroyed between frames, so a missing target sends
					// the mob back to patrol.
					if(!curEnemy)
					{
						AiState = AIState.Patrol;
						return;
					}
					enemyPos = curEnemy.position;
					enemyDist = (myTransform.position - enemyPos).sqrMagnitude;
					
					if(enemyDist < StopDistance)
					{
						stops = true;
						
						// lastAttack holds the earliest time of the next strike, so with
						// AttackRange 1 a mob within reach strikes once per second.
						if(lastAttack < time)
						{
							Attack();
							
						}
						else
						{
							speed -= Time.deltaTime;
							if(speed < 0)
							{
								speed = 0;
							}
							if(!InNetwork)
							{
								AnimSpeed(speed,true);
							}
							else
							{
								View.RPC("AnimSpeed",RPCMode.All,speed,true);
								
							}
							stops = true;
						}
					}
					else
					{
						// The destination is refreshed every frame so the chase follows a moving
						// target.
						agent.destination = enemyPos;
						speed += Time.deltaTime;
						if(speed > 1)
						{
							speed = 1;
						}
						if(!InNetwork)
						{
							AnimSpeed(speed,true);
						}
						else
						{
							View.RPC("AnimSpeed",RPCMode.All,speed,true);
						}
					}
				}
				// On the owner, health at zero or below switches the mob to ragdoll and then kills
				// it; online, Die is sent only when this peer is the server.
				if(Health <= 0)
				{
					if(!InNetwork)
					{
						SetRagdoll(1);
					}
					else
					{
						View.RPC("SetRagdoll",RPCMode.AllBuffered,1);
					}
					if(!InNetwork)
					{
						Die();
					}
					else if(Network.isServer)
					{
						View.RPC("Die",RPCMode.AllBuffered);
					}
				}
			}
		}
	}
	[RPC]
	void Die()
	{
		
		// Dead guards the body, so repeated Die calls, such as buffered RPCs, take effect only
		// once.
		if(!Dead)
		{
			if(!InNetwork)
			{
				// The animator is disabled with speed 0 so that it stops driving the model once
				// the ragdoll takes over.
				AnimSpeed(0,false);
			}
			else
			{
				View.RPC("AnimSpeed",RPCMode.AllBuffered,0f,false);
			}
			if(!InNetwork)
			{
				SetMelee(false);
			}
			else
			{
				View.RPC("SetMelee",RPCMode.AllBuffered,false);
			}
			// Meat is spawned once, offline or by the server, not by every peer that runs this
			// RPC.
			if((Meat != null && !InNetwork) || (Network.isServer && Meat != null))
			{
				Virtual.Instantiate(Meat,myTransform.position,myTransform.rotation, Where.OnServer);
				
			}
			if((View.isMine && InNetwork) || !InNetwork)
			{
				// Only the owner schedules removal after 10 seconds and stops the agent.
				Invoke("DestroyMe",10);
				agent.Stop();
			}
			Dead = true;
		}
	}
	[RPC]
	void AnimSpeed(float spd, bool enabl)
	{
		anim.SetFloat("Speed",spd);
		anim.enabled = enabl;
	}
	[RPC]
	void SetMelee(bool st)
	{
		anim.SetBool("DoMelee",st);
	}
	void DestroyMe()
	{
		Virtual.Destroy(this.gameObject);
	}
	void Attack()
	{
		StartCoroutine("_Attack");
	}
	/// <summary>
	/// Sets the cooldown, plays a random clip and raises DoMelee. It then sends DamageName with DMG
	/// to the target: by SendMessage offline, or by RPC on the target's NetworkView online, so the
	/// target needs one. After one physics step it lowers DoMelee, so the animator sees a short
	/// pulse.
	/// </summary>
	IEnumerator _Attack()
	{
		if(!InNetwork || (View.isMine && InNetwork))
		{
			lastAttack = Time.timeSinceLevelLoad + AttackRange;
			if(AttackSound && AttackClips.Length > 0)
			{
				AttackSound.PlayOneShot(AttackClips[Random.Range(0,AttackClips.Length)]);
			}
			if(!InNetwork)
			{
				SetMelee(true);
			}
			else
			{
				View.RPC("SetMelee",RPCMode.All,true);
			}
			if(!InNetwork)
			{
				curEnemy.SendMessage(DamageName,DMG);
			}
			else
			{
				curEnemy.GetComponent<NetworkView>().RPC(DamageName,RPCMode.All,DMG);
			}
			yield return new WaitForFixedUpdate();
			if(!InNetwork)
			{
				SetMelee(false);
			}
			else
			{
				View.RPC("SetMelee",RPCMode.All,false);
			}
		}
	}
	[RPC]
	public void ApplyDamage(float dmg, bool head)
	{
		this.Health -= dmg;
		if(head == true)
		{
			Health = 0;
			if(Head)
			{
				HeadDisable.SetActive(false);
				if(Network.isServer || !InNetwork)
				{
					Virtual.Instantiate(SpawnBloodHead,BloodHeadPos.position,BloodHeadPos.rotation, Where.OnServer);
					GameObject go = (GameObject)Instantiate(Head,HeadSpawnPoint.position,HeadSpawnPoint.rotation);
					go.GetComponent<Renderer>().material.mainTexture = RT.Texture2[RT.RandomT];
				}
			}
		}
	}
	void OnDrawGizmos()
	{
		Gizmos.color = Color.red; 
		Gizmos.DrawWireSphere(transform.position, StopDistance); 
		Gizmos.color = Color.green; 
		Gizmos.DrawWireSphere(transform.position, MaxGo); 
		Gizmos.color = Color.yellow; 
		Gizmos.DrawWireSphere(transform.position, Agr); 
	}
	[RPC]
	void SetRagdoll(int _ragdol)
	{
		RagdollState rags = (RagdollState)_ragdol;
		if(rags == RagdollState.Animated)
		{
			var comps = Model.GetComponentsInChildren<Rigidbody>(); 
			foreach(Rigidbody rg in comps)
			{
				rg.isKinematic = true;
			}

		}else{
			var comps = Model.GetComponentsInChildren<Rigidbody>(); 
			foreach(Rigidbody rg in comps)
			{
				rg.isKinematic = false;
			}
		}
		Ragdoll = rags;
	}
	void AddHealth()
	{
		// Adds a DamageRegion to each collider under Model and points it back here; a collider
		// named exactly Head marks head hits, which kill at once.
		var comps = Model.GetComponentsInChildren<Collider>(); 
		foreach(Collider col in comps)
		{
			DamageRegion dr = col.gameObject.AddComponent<DamageRegion>();
			if(col.name == "Head")
			{
				dr.head = true;
			}
			dr.healthManager = this;
		}
	}
}
