/*
 * Picks a footstep clip from the texture name the local player's footstep system reports, and
 * crossfades to it. When the name changes, the volume falls by 1 per second, then the clip is
 * swapped and played, and the volume rises again to MaxVolume. It binds to Virtual.Player's
 * Inventory3D once that player exists.
 */
using UnityEngine;

public class SoundByStep : MonoBehaviour
{
	private float curVolume;
	public SoundStep[] SoundStep;
	public AudioSource PlayHere;
	public AdvFootstepSystem FootSteper;
	public AudioClip DefaultClip;
	private Inventory3D inv;
	private string Last;
	private string Naw;
	public float MaxVolume = 1f;

	private void Update ()
	{
		// inv stays unset until the local player is spawned.
		if (!this.inv) {
			if (Virtual.Player != null) {
				this.inv = Virtual.Player.GetComponent<Inventory3D> ();
				this.FootSteper = this.inv.FootSteper;
			}
		} else {
			this.Naw = this.FootSteper.NameCurTexture;
			if (this.Naw != this.Last && this.curVolume > 0f) {
				this.curVolume -= Time.deltaTime;
			} else if (this.Naw != this.Last && this.curVolume <= 0f) {
				this.curVolume = 0f;
				// Last is updated before the search, so the clip is chosen once per change; if the
				// name changes back during a fade, Naw equals Last and the volume rises again
				// without a swap.
				this.Last = this.Naw;
				this.PlayHere.Stop ();
				bool found = false;
				// The first step that has a matching texture wins, and DefaultClip is used when
				// none match.
				for (int i = 0; i < this.SoundStep.Length; i++) {
					SoundStep step = this.SoundStep [i];
					for (int j = 0; j < step.Textures.Length; j++) {
						Texture2D texture = step.Textures [j];
						if (texture.name == this.Naw) {
							this.PlayHere.clip = step.Audio;
							found = true;
							break;
						}
					}
					if (found) {
						break;
					}
				}
				if (!found) {
					this.PlayHere.clip = this.DefaultClip;
				}
				this.PlayHere.Play ();
			} else if (this.Naw == this.Last) {
				// From 0 with MaxVolume 1, the volume takes about a second to recover.
				if (this.curVolume < this.MaxVolume) {
					this.curVolume += Time.deltaTime;
				} else {
					this.curVolume = this.MaxVolume;
				}
			}
			this.PlayHere.volume = this.curVolume;
		}
	}
}
