/*
 * Applies terrain quality options saved in PlayerPrefs at scene start, where a missing key reads
 * as 0, and forces the heightmap pixel error to 1000 on every frame.
 */
using UnityEngine;

public class AllOP : MonoBehaviour {

	private Terrain tr;
	void Start () 
	{
		tr = GetComponent<Terrain>();
		tr.treeDistance = PlayerPrefs.GetFloat("Billboard");
		tr.basemapDistance = PlayerPrefs.GetFloat("Basemap");
		tr.detailObjectDensity = PlayerPrefs.GetFloat("Grass");
		tr.detailObjectDistance = PlayerPrefs.GetFloat("GrassDistance");    
	}

    public Texture2D GrassA;

    private void Update()
    {
       
        tr.heightmapPixelError = 1000;
    }

}
