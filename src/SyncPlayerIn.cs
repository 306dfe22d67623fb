/*
 * Replicates position and rotation from the owning peer to the others. The owner sends its
 * transform as an RPC every frame. Receivers store the latest pose and its arrival time, then move
 * toward it each frame by Slerp, Lerp or an instant snap, depending on _SyncType. WatsSync chooses
 * whether position, rotation or both are applied. Offline, the component removes itself, and
 * rigidbodies on copies owned by others are made kinematic without gravity.
 */
using System;
using UnityEngine;

using Random = UnityEngine.Random;

/// <summary>
/// Synch player in.
/// </summary>
public class SyncPlayerIn : MonoBehaviour {
	private NetworkView View;
	private float SyncTime;
	private Vector3 NewPos;
	private Quaternion NewRot;
	public bool PlayerIn;
	private bool Synced;
	public float SyncTimeError;
	//точно Синхронизация вещей
	public SyncType _SyncType;
	public WatsSync WatsSync;
	private Transform myTransform;
	private Rigidbody rg;
	void Start () 
	{
		SyncTimeError = -0.15f;
	

	}
	bool started;
	void Update () 
	{
		if(!started)
		{
			
			View = GetComponent<NetworkView>();
			if(!Virtual.InNetwork())
			{
				DestroyImmediate(this);
				return;
			}
			rg = GetComponent<Rigidbody>();
			// Other peers' copies stop simulating physics so that it does not fight the received
			// pose.
			if(rg && !View.isMine)
			{
				rg.isKinematic = true;
				rg.useGravity = false;
			}
			
			
			View = GetComponent<NetworkView>();


			if(Virtual.InNetwork() && !View.isMine)
			{
				if(rg)
				{
					rg.isKinematic = true;
					rg.useGravity = false;
				}
			}
			
			myTransform = this.transform;
			started = true;
		}
		if(!myTransform)
		{
			myTransform = this.transform;
		}
		// Repeats the setup if the NetworkView was lost after the first frame.
		if(!View)
		{

			 View = GetComponent<NetworkView>();
			if(!Virtual.InNetwork())
			{
				DestroyImmediate(this);
				return;
			}
			if(!rg)
			{
				rg = GetComponent<Rigidbody>();
			}
			if(rg && !View.isMine)
			{
				rg.isKinematic = true;
				rg.useGravity = false;
			}
			View = GetComponent<NetworkView>();
			
			
			if(Virtual.InNetwork() && !View.isMine)
			{
				if(rg)
				{
					rg.isKinematic = true;
					rg.useGravity = false;
				}
			}
			
			
			myTransform = this.transform;

			Debug.Log("Нет нетворка" + name);

		}

		tt = Time.time;
		// Sends every frame to Others, which is one RPC per rendered frame.
		if(View.isMine && Virtual.InNetwork())
		{
		 
			View.RPC("SyncPosRot",RPCMode.Others,myTransform.position,myTransform.rotation);
		

		}
		else if(!Mathf.Approximately(tt, 0.0f))
		{
			Vector3 SR;
			Quaternion RS;
			SR = new Vector3(0,0,0);
			RS = new Quaternion(0,0,0,0);
			Vector3 pos = myTransform.position;
			Quaternion rot = myTransform.rotation;
			switch (_SyncType)
			{
				case SyncType.Slerp:
				
				// The blend factor is the time since the last message plus 0.15, since
				// SyncTimeError is -0.15. Right on arrival it is 0.15, and after 0.85 s it reaches
				// 1, where Lerp and Slerp clamp and the target is reached. Rotation always snaps.
				SR = Vector3.Slerp(pos, NewPos, tt - SyncTime - SyncTimeError);
				if(WatsSync == WatsSync.All || WatsSync ==  WatsSync.Position)
				{
					myTransform.position = SR;
				}
				if(WatsSync == WatsSync.All || WatsSync ==  WatsSync.Rotation)
				{
					myTransform.rotation = NewRot;
				}
				break;
				case SyncType.Lerp:
					
				SR = Vector3.Lerp(pos, NewPos, tt - SyncTime - SyncTimeError);
				if(WatsSync == WatsSync.All || WatsSync ==  WatsSync.Position)
				{
					myTransform.position = SR;
				}
				if(WatsSync == WatsSync.All || WatsSync ==  WatsSync.Rotation)
				{
					myTransform.rotation = NewRot;
				}
				break;

				default:

				if(WatsSync == WatsSync.All || WatsSync ==  WatsSync.Position)
				{
					myTransform.position = NewPos;
				}
				if(WatsSync == WatsSync.All || WatsSync ==  WatsSync.Rotation)
				{
					myTransform.rotation = NewRot;
				}
				break;

			}
			


		}
		
		
		
	}
	float tt;
	[RPC] 
	void SyncPosRot(Vector3 pos, Quaternion rot)
	{
		NewPos = pos;
		NewRot = rot;
		// Stores the time read by the last Update instead of the current time.
		SyncTime = tt;
	}
	

	[RPC]
	void StartPosRot(Vector3 pos, Quaternion rot)
	{

		// Places the object at once and marks it Synced.
		myTransform.position = pos;
		myTransform.rotation = rot;

		Synced = true;

	}
}
