using UnityEngine;
/// <summary>
/// 
/// Target Data:
/// serverside valid data for the vuforia targets
/// 
/// </summary>
public class TargetData : ScriptableObject {
	
	//unique id for package website
	public string id;
	//the name
	public string name;
	//image width
	public float width;
	//path to image
	public string imagePath;
	//does this exist in active storage (also stored local to read as persistent data)
	public bool active;
	//meta information	
	public byte[] metaData;
	//tracking quality 0-5
	public int trackingQuality;
	
	//check extention type: jpg/png
	public string fileExtention;
	
	//please note that this structure expects a unique cloud bundle only for one target
	//right now no support to share target for multiple bundles
	//index for associated cloud bundle
	public int curCloudBundle;
	
	//is still pending and not fully worked out on server?
	public bool isPending;
	
	//is target created and image uploaded
	public bool isCreated;
	
	/// <summary>
	/// Initilization happens at creation of the object and whenever more info is needed
	/// in case of copying the content
	/// </summary>
	public void init()
	{
		id = string.Empty;
		name = string.Empty;
		width = 0.0f;
		imagePath = string.Empty;
		active = false;
		metaData = null;
		// -1 marks unset. Tracking quality is otherwise 0 to 5, and curCloudBundle -1 means no
		// associated cloud bundle.
		trackingQuality = -1;
		fileExtention = string.Empty;
		curCloudBundle = -1;
		isPending = false;
		isCreated = false;
	}
	
	/// <summary>
	/// Copy the specified source.
	/// </summary>
	/// <param name="source">Source.</param>
	public static TargetData copy(TargetData source)
	{
		// Unlike CloudData.copy, a null source is logged as an error before null is returned.
		if(source == null)
		{
			Debug.LogError("TargetData: Source cant be null!");
			return null;
		}
		TargetData dest = ScriptableObject.CreateInstance<TargetData>();

		if(dest == null)
		{
			dest = ScriptableObject.CreateInstance<TargetData>();
			if(dest == null)
			{
				Debug.LogError("TargetData: Destinaton cant be null!");
				return null;
			}
		}

		// Strings are shared references, and the other fields here are value types.
		dest.id = source.id;
		dest.name = source.name;
		dest.width = source.width;
		dest.imagePath = source.imagePath;
		dest.active = source.active;
		dest.trackingQuality = source.trackingQuality;
		dest.fileExtention = source.fileExtention;
		dest.curCloudBundle = source.curCloudBundle;
		dest.isPending = source.isPending;
		dest.isCreated = source.isCreated;

		// Metadata gets its own array, so byte edits on the copy do not reach the source. Null and
		// empty source metadata both become null.
		if(source.metaData != null && source.metaData.Length > 0)
		{	
			dest.metaData = new byte[source.metaData.Length];
			for(int i = 0; i < source.metaData.Length; i ++)
			{
				dest.metaData[i] = source.metaData[i];
			}
		}
		else
		{
		Debug.Log ("Copy TargetData: MetaData is empty!");
			dest.metaData = null;
		}

		return dest;
	}
}
