using UnityEngine;
/// <summary>
/// 
/// Cloud Data:
/// Serverside valid data of the Cloud Content
/// 
/// </summary>
public class CloudData : ScriptableObject {
	
	//external id -1 is invalid 
	public int id;
	
	//the prefab (the actual object dragged into the gamewindow)
	public GameObject prefab;
	
	//the used server address
	public string ftpServer;
	
	//the sub-path on the address (e.g. ID1578)
	public string subfolder;
	
	//meta data
	public byte[] metaData;
	
	//is this flAR Object for multiplatform
	public bool multiPlatform;
	
	//current version of the cloud object in the cloud panel 
	public int version;
	
	//the platform flags
	public bool supportWebplayer;
	public bool supportWindows;
	public bool supportAndroid;
	public bool supportIOS;
	public bool supportLinux;
	public bool supportMacOS;
	
	//this is the id that is used to fetch it in case this object is not
	//yet send online. After registering the target this will be used as
	//the normal id and is not used for reference to the cloud anymore!
	public string tempTargetID;
	
	//send all platform binaries or only the active one
	public bool buildAllPlatforms;
	
	/// <summary>
	/// Initilization happens at creation of the object and whenever more info is needed
	/// in case of copying the content
	/// </summary>
	public void init()
	{
		// id and version start at -1, the value marking an object with no server-side record yet.
		id = -1;
		prefab = null;
		ftpServer = string.Empty;
		subfolder = string.Empty;
		metaData = null;
		multiPlatform = false;	
		supportWebplayer = false;
		supportWindows = false;
		supportAndroid = false;
		supportIOS = false;
		supportLinux = false;
		supportMacOS = false;
		tempTargetID = string.Empty;
		buildAllPlatforms = false;
		version = -1;
	}
	
	/// <summary>
	/// Copy the values from the specified source to a new instance.
	/// </summary>
	/// <param name="source">Source of copy.</param>
	public static CloudData copy(CloudData source)
	{
		// A null source gives null rather than an empty instance.
		if(source == null)
		{
			return null;
		}
		
		CloudData copyObj = ScriptableObject.CreateInstance<CloudData>();
		if(copyObj == null)
		{
			return null;
		}
		
		// prefab is copied by reference, so the copy still points at the same GameObject as the
		// source.
		copyObj.id = source.id;
		copyObj.prefab = source.prefab;
		copyObj.ftpServer = source.ftpServer;
		copyObj.subfolder = source.subfolder;
		// This shares the source array. The block below replaces it with a separate copy when the
		// array has elements, so an empty array stays shared.
		copyObj.metaData = source.metaData;
		copyObj.multiPlatform = source.multiPlatform;
		copyObj.supportWebplayer = source.supportWebplayer;
		copyObj.supportWindows = source.supportWindows;
		copyObj.supportAndroid = source.supportAndroid;
		copyObj.supportIOS = source.supportIOS;
		copyObj.supportLinux = source.supportLinux;
		copyObj.supportMacOS = source.supportMacOS;
		copyObj.tempTargetID = source.tempTargetID;
		copyObj.buildAllPlatforms = source.buildAllPlatforms;
		copyObj.version = source.version;
		// Only a non-empty array gets its own buffer, so byte edits on the copy do not reach the
		// source.
		if(source.metaData != null &&  source.metaData.Length > 0)
		{	
			copyObj.metaData = new byte[source.metaData.Length];
			for(int i = 0; i < source.metaData.Length; i ++)
			{
				copyObj.metaData[i] = source.metaData[i];
			}
		}
		return copyObj;
	}
	
}
