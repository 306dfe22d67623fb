using UnityEngine;

/// <summary>
/// The owner sends its position every frame, and the other peers ease toward the last position they
/// received.
/// </summary>
public class SyncPosition : MonoBehaviour
{
	private NetworkView View;
	private bool Enable;
	private float SyncTime;
	private Vector3 NewPos;
	private Vector3 OldPos;
	private bool startsync;
	private Transform myTransform;
	private int Count;

	private void Start ()
	{
		this.View = base.GetComponent<NetworkView> ();
		// Only the owner keeps Update running; on the other peers the component just receives
		// RPCs.
		if (!this.View.isMine) {
			this.enabled = false;
		} else {
			this.Enable = true;
		}
		this.myTransform = base.transform;
		this.OldPos = this.myTransform.position;
	}

	private void Update ()
	{
		if (this.Enable) {
			// OthersBuffered keeps each call so players who join later have them replayed.
			this.View.RPC ("SyncTPos", RPCMode.OthersBuffered, new object[]
			{
				this.myTransform.position
			});
			if (!this.startsync) {
				// startsync is never true on the owner, so StartSync is also sent buffered on
				// every frame.
				this.View.RPC ("StartSync", RPCMode.OthersBuffered, new object[]
				{
					this.myTransform.position,
					this.myTransform.rotation
				});
			}
		} else if (this.startsync) {
			// The lerp factor grows with the time since the last SyncTPos, so a late update closes
			// the gap faster.
			this.OldPos = Vector3.Lerp (this.OldPos, this.NewPos, (Time.time - this.SyncTime) / (float)this.Count);
			this.SyncTime += Time.deltaTime;
			this.myTransform.position = this.OldPos;
		}
	}

	[RPC]
	private void StopSync ()
	{
		this.startsync = false;
	}

	[RPC]
	private void StartSync (Vector3 Pos, Quaternion Rot)
	{
		this.startsync = true;
		this.myTransform.position = Pos;
		this.myTransform.rotation = Rot;
		this.Count = 1;
	}

	[RPC]
	private void SyncTPos (Vector3 Pos)
	{
		this.NewPos = Pos;
		this.SyncTime = Time.time;
	}
}
