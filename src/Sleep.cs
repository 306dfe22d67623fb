using System.Collections;
using UnityEngine;

/// <summary>
/// Shows the sleep prompt when this building is visible and the player is close; sleeping triggers
/// a save.
/// </summary>
public class Sleep : MonoBehaviour
{
	public BluePrint BP;
	private Mobile mobile;
	private bool See;
	private float curDist;
	private Transform player;
	private Vector3 pos;
	private float MaxDist;
	private SaveLoad Save;

	private void Start ()
	{
		this.Save = GameObject.FindWithTag ("System").GetComponent<SaveLoad> ();
		this.curDist = float.PositiveInfinity;
		// Distance is measured to this peer's own player.
		this.mobile = Virtual.Player.GetComponent<Mobile> ();
		this.pos = this.BP.Render.bounds.center;
		this.player = this.mobile.transform;
		// BluePrint.Start has already squared MaxDistance (this script is enabled only once the
		// building is complete), so it is compared with the squared distance as it is.
		this.MaxDist = this.BP.MaxDistance;
		base.StartCoroutine ("AutoUpdate");
	}

	private void Update ()
	{
		if (this.See && this.MaxDist > this.curDist) {
			this.mobile.ShowSleep ();
			if (this.mobile.Sleep) {
				this.mobile.Sleep = false;
				// Sleep is consumed here, so one sleep leads to exactly one save.
				this.Save.DoSave = true;
			}
		}
	}

	private IEnumerator AutoUpdate ()
	{
		while (true) {
			// Distance is refreshed only every five seconds.
			this.curDist = (this.player.position - this.pos).sqrMagnitude;
			yield return new WaitForSeconds (5f);
		}
	}

	private void OnBecameVisible ()
	{
		this.See = true;
	}

	private void OnBecameInvisible ()
	{
		this.See = false;
	}
}
