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
		// The owner sends from Update; on the other peers Update eases toward what the RPCs bring.
		this.Enable = this.View.isMine;
		this.myTransform = base.transform;
		this.OldPos = this.myTransform.position;
	}

	private void Update ()
	{
		if (this.Enable) {
			// Only the latest position matters, so it is not buffered for players who join later.
			this.View.RPC ("SyncTPos", RPCMode.Others, new object[]
			{
				this.myTransform.position
			});
			if (!this.startsync) {
				// StartSync is sent buffered once, so players who join later start from it.
				this.View.RPC ("StartSync", RPCMode.OthersBuffered, new object[]
				{
					this.myTransform.position,
					this.myTransform.rotation
				});
				this.startsync = true;
			}
		} else if (this.startsync) {
			// The lerp factor grows with the time since the last SyncTPos, so a late update closes
			// the gap faster.
			this.OldPos = Vector3.Lerp (this.OldPos, this.NewPos, (Time.time - this.SyncTime) / this.Count);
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
