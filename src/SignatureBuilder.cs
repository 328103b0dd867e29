using System;
using System.Security.Cryptography;
using System.Text;
using System.IO;
using UnityEngine;

/// <summary>
/// prepare the siganture token for making a valid http request
/// </summary>
public class SignatureBuilder
{
	/// <summary>
	/// inizialization of the HMAC signature of our cloud request
	/// based on the unique private /publickey.
	/// </summary>
	/// <returns>tms signature for the VWS</returns>
	/// <param name="data">the body data as byte array</param>
	/// <param name="requestMethod">the request method e.g. POST</param>
	/// <param name="date">the timestamp (current UTC) of the request</param>
	/// <param name="url">the actual server address we are calling</param>
	/// <param name="secretKey">our unqie privatekey which is used to make the encryption</param>
	public string tmsSignature(byte[] data, string requestMethod, string date, string url, string secretKey)
	{
		// calculate MD5 for body content, encoding that md5 in base64, and setting that as the Content-MD5 header.
		string contentType = string.Empty;
		// Kept for POST or PUT without a body and for unknown methods. GET and DELETE overwrite it
		// below.
		string contentMD5 = "d41d8cd98f00b204e9800998ecf8427e";
		
		if( requestMethod == "GET"  || requestMethod == "DELETE")
		{
			// the default option values for emty string hashes
			// no need to do calculation here, we can just return this default 
			// string as we dont have body content
			MD5 emptyMD5 = MD5.Create();
			// Lowercase hex, two characters per byte, so the 16-byte MD5 becomes 32 characters.
			byte[]  emptyHash = emptyMD5.ComputeHash(Encoding.ASCII.GetBytes( string.Empty ));
        	StringBuilder emptySb = new StringBuilder();
	        for (int i = 0; i < emptyHash.Length; i++) 
			{
	            emptySb.Append(emptyHash[i].ToString("x2"));
	        }	
			contentMD5 = emptySb.ToString();
		}
		else if(requestMethod == "POST" || requestMethod == "PUT")
		{
			// Only POST and PUT send a content type. For GET and DELETE the third line of the
			// signed string stays empty.
			contentType = "application/json";
			//calculate the md5 encryption of the content
			if(data != null)
			{
				MD5 bodyMD5 = MD5.Create();
				byte[]  MD5Hash = bodyMD5.ComputeHash(data);
		    	StringBuilder MD5sb = new StringBuilder();
		        for (int k = 0; k < MD5Hash.Length; k++) 
				{
		            MD5sb.Append(MD5Hash[k].ToString("x2"));
		        }	
				contentMD5 = MD5sb.ToString();
				Debug.Log ("Convert to MD5-String: " + contentMD5);
			//copy the buffer byte to the content md5
			}
			else
			{
			  Debug.Log("ERROR: No request body found!Add a request body to your " + requestMethod + " request!");	
			}
		}
		else
		{
			Debug.Log("ERROR: Invalid web method passed to Sig Builder! Use PUT,DELETE,GET or POST!");
		}
		
		// For PUT and POST - must include the Content-Type header.
		// The canonicalized Headers are skipped if none are used by the request.		
		
		// The field order and newlines form the string to sign. An empty content type still leaves
		// its blank line, so GET gives method, hash, empty line, date, url.
		string s = string.Format("{0}\n{1}\n{2}\n{3}\n{4}", requestMethod, contentMD5, contentType, date, url);	
		
		string base64 = string.Empty;
		try
		{
			
			//generate the public key
			var hmac = new HMACSHA1(Encoding.ASCII.GetBytes(secretKey));
			var bytes = Encoding.ASCII.GetBytes(s);
			var ms = new System.IO.MemoryStream(bytes);
			var hash = hmac.ComputeHash(ms);
			// SHA1 yields 20 bytes, so the signature is 28 base64 characters. If hashing throws,
			// base64 stays empty and the caller gets an empty string.
			base64 = Convert.ToBase64String(hash);
		}
		catch (Exception e)
		{
			Debug.Log("ERROR: cant compute RFC2104HMAC!");
			Debug.Log (e.ToString ());	
		}
		
		
		return base64;
	}

	public string contentToMD5( byte[] data)
	{
		StringBuilder sb = new StringBuilder();
		using (MD5 md5 = MD5.Create()) {
			// A null array makes ComputeHash throw, and nothing here catches it.
			byte[] hash = md5.ComputeHash(data);
			for (int i = 0; i < hash.Length; i++)
				sb.Append(hash[i].ToString("x2"));
		}	
		
		return sb.ToString();
	}
	
	public string calculateRFC2104HMAC( string key, string data)
	{
		var sb = new StringBuilder();
		       
		string base64 = string.Empty;
		try
		{
			// Same HMAC-SHA1 over ASCII bytes as tmsSignature, but over a caller-built string.
			// Returns empty if hashing throws.
			HMACSHA1 hmac = new HMACSHA1(StringToByteArray(key));
			var bytes = Encoding.ASCII.GetBytes(data);		
			var hash = hmac.ComputeHash(bytes);
			base64 = Convert.ToBase64String(hash);				
		} 
		catch (Exception e)
		{
			Debug.Log(e.ToString());	
		}
		return base64;
	}
	
	 private byte[] StringToByteArray(string str)
	 {
	     ASCIIEncoding encoding = new ASCIIEncoding();
	     return encoding.GetBytes(str);
	 }
}
