// Stand-in for the Unity engine's WWW downloads, the bundle cache and asset bundles. A WWW is
// a real HTTP GET (or file:// read) in the background, through the proxy that HTTP_PROXY names
// at the time of the request. An asset bundle's bytes are a JSON serialization of one prefab.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Reflection;
using System.Security.Cryptography;
using System.Text;
using System.Text.Json;
using System.Threading.Tasks;

namespace UnityEngine
{
	public partial class WWW : IDisposable
	{
		readonly Task<byte[]> task;
		readonly string cacheFile;
		string failure;
		AssetBundle bundle;

		public string url { get; private set; }

		public WWW(string url) : this(url, null) { }

		WWW(string url, string cacheFile)
		{
			this.url = url;
			this.cacheFile = cacheFile;
			task = cacheFile != null && File.Exists(cacheFile) ? Task.Run(() => File.ReadAllBytes(cacheFile)) : Task.Run(() => fetch(url));
		}

		byte[] fetch(string address)
		{
			try
			{
				if (address.StartsWith("file://")) return File.ReadAllBytes(address.Substring("file://".Length));
				HttpClientHandler handler = new HttpClientHandler();
				string proxy = Environment.GetEnvironmentVariable("HTTP_PROXY") ?? Environment.GetEnvironmentVariable("http_proxy");
				if (!string.IsNullOrEmpty(proxy)) { handler.Proxy = new WebProxy(proxy); handler.UseProxy = true; }
				else handler.UseProxy = false;
				using (HttpClient client = new HttpClient(handler) { Timeout = TimeSpan.FromSeconds(30) })
				using (HttpResponseMessage answer = client.GetAsync(address).GetAwaiter().GetResult())
				{
					byte[] body = answer.Content.ReadAsByteArrayAsync().GetAwaiter().GetResult();
					if (!answer.IsSuccessStatusCode) { failure = (int)answer.StatusCode + " " + answer.ReasonPhrase; return new byte[0]; }
					if (cacheFile != null) { Directory.CreateDirectory(Path.GetDirectoryName(cacheFile)); File.WriteAllBytes(cacheFile, body); }
					return body;
				}
			}
			catch (Exception e)
			{
				while (e.InnerException != null) e = e.InnerException;
				failure = e.Message;
				return new byte[0];
			}
		}

		public bool isDone { get { return task.IsCompleted; } }
		/// <summary>
		/// Only 0 or 1, unlike Unity, which reports the share of the download already received.
		/// </summary>
		public float progress { get { return isDone ? 1f : 0f; } }
		public string error { get { return isDone ? failure : null; } }
		public byte[] bytes { get { return isDone ? task.Result : new byte[0]; } }
		public string text { get { return Encoding.UTF8.GetString(bytes); } }

		public AssetBundle assetBundle
		{
			get
			{
				if (bundle == null && isDone && failure == null && bytes.Length > 0) bundle = AssetBundle.FromJson(text);
				return bundle;
			}
		}

		/// <summary>
		/// Both arguments are ignored and the bytes are kept as they came, where Unity decodes them
		/// into playable audio.
		/// </summary>
		public AudioClip GetAudioClip(bool threeD, bool stream)
		{
			byte[] data = bytes;
			return data.Length == 0 ? null : new AudioClip { name = Path.GetFileName(url), data = data };
		}

		/// <summary>
		/// Empty here, so a download still running goes on; Unity's Dispose aborts it and frees the
		/// request.
		/// </summary>
		public void Dispose() { }

		public static WWW LoadFromCacheOrDownload(string url, int version) { return new WWW(url, Caching.FileFor(url, version)); }
	}

	public static partial class Caching
	{
		internal static string FileFor(string url, int version)
		{
			string hash = Convert.ToHexString(SHA1.HashData(Encoding.UTF8.GetBytes(url)));
			return Path.Combine(Application.persistentDataPath, "Cache", hash + "_" + version);
		}

		public static bool IsVersionCached(string url, int version) { return File.Exists(FileFor(url, version)); }
	}

	public partial class AssetBundle : Object
	{
		public Object mainAsset { get; private set; }

		/// <summary>
		/// The argument is ignored and nothing is destroyed; in Unity, passing true also destroys
		/// every object loaded from the bundle.
		/// </summary>
		public void Unload(bool unloadAllLoadedObjects) { mainAsset = null; }

		// {"name":..,"position":[..],"rotation":[..],"scale":[..],"layer":0,"tag":..,"active":true,
		//  "components":[{"type":"X","field":value,..}],"children":[..]}
		internal static AssetBundle FromJson(string json)
		{
			JsonElement root = JsonDocument.Parse(json).RootElement;
			List<(Component, JsonElement)> fields = new List<(Component, JsonElement)>();
			GameObject prefab = Engine.CreatePrefab(() => build(root, null, fields));
			foreach ((Component c, JsonElement e) in fields)
				foreach (JsonProperty p in e.EnumerateObject())
					if (p.Name != "type") setMember(c, p.Name, p.Value, prefab);
			return new AssetBundle { name = prefab.name, mainAsset = prefab };
		}

		static GameObject build(JsonElement e, Transform parent, List<(Component, JsonElement)> fields)
		{
			GameObject go = new GameObject(str(e, "name", "GameObject"));
			// A child's transform values are local to its parent: it starts at the parent's origin.
			if (parent != null) { go.transform.parent = parent; go.transform.localPosition = Vector3.zero; go.transform.localRotation = Quaternion.identity; go.transform.localScale = Vector3.one; }
			JsonElement v;
			if (e.TryGetProperty("position", out v)) go.transform.localPosition = (Vector3)convert(v, typeof(Vector3), null);
			if (e.TryGetProperty("rotation", out v)) go.transform.localRotation = Quaternion.Euler((Vector3)convert(v, typeof(Vector3), null));
			if (e.TryGetProperty("scale", out v)) go.transform.localScale = (Vector3)convert(v, typeof(Vector3), null);
			if (e.TryGetProperty("layer", out v)) go.layer = v.GetInt32();
			go.tag = str(e, "tag", "Untagged");
			if (e.TryGetProperty("active", out v)) go.activeSelfFlag = v.GetBoolean();
			if (e.TryGetProperty("components", out v))
				foreach (JsonElement c in v.EnumerateArray())
				{
					Component comp = c.GetProperty("type").GetString() == "Transform" ? go.transform : go.AddComponent(c.GetProperty("type").GetString());
					if (comp != null) fields.Add((comp, c));
				}
			if (e.TryGetProperty("children", out v))
				foreach (JsonElement c in v.EnumerateArray()) build(c, go.transform, fields);
			return go;
		}

		static string str(JsonElement e, string key, string fallback)
		{
			JsonElement v;
			return e.TryGetProperty(key, out v) ? v.GetString() : fallback;
		}

		static void setMember(object target, string name, JsonElement value, GameObject root)
		{
			const BindingFlags flags = BindingFlags.Instance | BindingFlags.Public;
			FieldInfo f = target.GetType().GetField(name, flags);
			if (f != null) { f.SetValue(target, convert(value, f.FieldType, root)); return; }
			PropertyInfo p = target.GetType().GetProperty(name, flags);
			if (p != null && p.CanWrite) p.SetValue(target, convert(value, p.PropertyType, root));
			else Debug.LogWarning("Asset bundle: " + target.GetType().Name + " has no member " + name);
		}

		static object convert(JsonElement v, Type type, GameObject root)
		{
			if (v.ValueKind == JsonValueKind.Null) return null;
			if (type == typeof(string)) return v.GetString();
			if (type == typeof(bool)) return v.GetBoolean();
			if (type.IsEnum) return Enum.Parse(type, v.GetString());
			if (type.IsPrimitive) return Convert.ChangeType(v.GetDouble(), type);
			if (type == typeof(Vector3) || type == typeof(Vector2) || type == typeof(Vector4) || type == typeof(Quaternion) || type == typeof(Color))
			{
				float[] n = v.EnumerateArray().Select(x => (float)x.GetDouble()).ToArray();
				float at(int i) { return i < n.Length ? n[i] : 0f; }
				if (type == typeof(Vector3)) return new Vector3(at(0), at(1), at(2));
				if (type == typeof(Vector2)) return new Vector2(at(0), at(1));
				if (type == typeof(Vector4)) return new Vector4(at(0), at(1), at(2), at(3));
				if (type == typeof(Color)) return new Color(at(0), at(1), at(2), n.Length > 3 ? n[3] : 1f);
				return Quaternion.Euler(at(0), at(1), at(2));
			}
			if (type.IsArray)
			{
				JsonElement[] items = v.EnumerateArray().ToArray();
				Array arr = Array.CreateInstance(type.GetElementType(), items.Length);
				for (int i = 0; i < items.Length; i++) arr.SetValue(convert(items[i], type.GetElementType(), root), i);
				return arr;
			}
			if (v.ValueKind == JsonValueKind.String && (type == typeof(GameObject) || typeof(Component).IsAssignableFrom(type)))
			{
				// A reference to an object of the same prefab, by its path from the root.
				Transform t = root.transform;
				foreach (string part in v.GetString().Split('/', StringSplitOptions.RemoveEmptyEntries)) t = t == null ? null : t.Find(part);
				if (t == null) return null;
				return type == typeof(GameObject) ? t.gameObject : (object)t.gameObject.GetComponent(type);
			}
			if (v.ValueKind == JsonValueKind.Object)
			{
				// A plain class (or an asset such as a clip) described by its public members.
				object o = Activator.CreateInstance(type);
				foreach (JsonProperty p in v.EnumerateObject()) setMember(o, p.Name, p.Value, root);
				return o;
			}
			return null;
		}
	}

	public partial class AndroidJavaObject : IDisposable
	{
		internal string kind;
		internal long length;

		internal AndroidJavaObject() { }

		/// <summary>
		/// No Java class is reached: any field name and any T give a new object whose kind is that
		/// field name.
		/// </summary>
		public T GetStatic<T>(string fieldName) { return (T)(object)new AndroidJavaObject { kind = fieldName }; }

		// The phone's package: openFd finds a file in streamingAssetsPath, else throws.
		public T Call<T>(string methodName, params object[] args)
		{
			switch (methodName)
			{
				case "getAssets": return (T)(object)new AndroidJavaObject { kind = "assets" };
				case "openFd":
					string file = Path.Combine(Application.streamingAssetsPath, (string)args[0]);
					if (!File.Exists(file)) throw new AndroidJavaException("java.io.FileNotFoundException: " + args[0]);
					return (T)(object)new AndroidJavaObject { kind = "fd", length = new FileInfo(file).Length };
				// A fixed 0, as if the file began at the start of the package; a real Android file
				// descriptor gives the file's offset inside the package.
				case "getStartOffset": return (T)(object)0L;
				case "getLength": return (T)(object)length;
			}
			throw new AndroidJavaException("java.lang.NoSuchMethodError: " + methodName);
		}

		public void Dispose() { }
	}

	public partial class AndroidJavaClass : AndroidJavaObject
	{
		public AndroidJavaClass(string className) { kind = className; }
	}

	public partial class AndroidJavaException : Exception
	{
		public AndroidJavaException(string message) : base(message) { }
	}

	public static partial class AndroidJNI
	{
		/// <summary>
		/// A fixed zero, so a pending Java exception is never reported, and the two calls below do
		/// nothing.
		/// </summary>
		public static IntPtr ExceptionOccurred() { return IntPtr.Zero; }
		public static void ExceptionDescribe() { }
		public static void ExceptionClear() { }
	}
}
