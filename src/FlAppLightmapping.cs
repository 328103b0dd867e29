/*
 * Builds one lightmap from the far and near textures on Awake and tags this object's
 * Lightmap-layer renderers with index 0. It puts that lightmap into the global LightmapSettings
 * when a marker is found and empties them when the marker is lost.
 */
using UnityEngine;

public class FlAppLightmapping : MonoBehaviour {
	public LightmapData lightmap;
	public LightmapsMode lightmapMode;
	public Texture2D farMap;
	public Texture2D nearMap;
	
	// Use this for initialization
	void Awake () {
		createLightMaps();
	}

	public void OnMarkerFound ()
	{ // trigger from FlAppPage
		if(lightmap!=null)
		{
			// Replacing the whole array makes index 0 refer to this lightmap, which matches the
			// index set by setLightMapIndex.
			LightmapSettings.lightmaps = new LightmapData[]{lightmap};
			LightmapSettings.lightmapsMode = lightmapMode;
		}
	}
	
	public void OnMarkerLost ()
	{ // trigger from FlAppPage
		if(lightmap!=null)
		{
			LightmapSettings.lightmaps = new LightmapData[0];
			LightmapSettings.lightmapsMode = lightmapMode;
		}
	}
	
	private void createLightMaps()
	{
		lightmap = new LightmapData();
		lightmap.lightmapFar = farMap;
		lightmap.lightmapNear = nearMap;
		setLightMapIndex(this.gameObject,0);
	}
	
	private void setLightMapIndex(GameObject go, int newLightmapIndex) {
		Renderer r = go.GetComponent<Renderer>();
		// Only renderers on the layer named Lightmap get the index, but the recursion still visits
		// every child whatever its layer.
		if (r != null && go.layer == LayerMask.NameToLayer("Lightmap")) {
	    	r.lightmapIndex = newLightmapIndex;     
		}
	   	for (int i=0; i<go.transform.childCount; i++) {
	 		setLightMapIndex(go.transform.GetChild(i).gameObject, newLightmapIndex);
		}
	}
	
}
