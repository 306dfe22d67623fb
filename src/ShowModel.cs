/*
 * Destroys itself outside network sessions. For players this peer does not own, it moves the mesh
 * to layer 0, copies the Normal material's shader and texture onto its first material, and shows
 * the hair object.
 */
using UnityEngine;

public class ShowModel : MonoBehaviour
{
	public NetworkView View;
	public SkinnedMeshRenderer SMR;
	public Material Normal;
	public Material Hair;
	public WearItem[] WItem;
	public GameObject hair;

	private void Start()
    {
		if (!Network.isClient && !Network.isServer)
        {
			Destroy(this);
			return;
		}
		if (!this.View.isMine)
        {
			this.SMR.gameObject.layer = 0;
			this.SMR.materials [0].shader = this.Normal.shader;
			this.SMR.materials [0].mainTexture = this.Normal.mainTexture;
			this.hair.SetActive (true);
		}
	}

	private void Update ()
	{
	}
}
