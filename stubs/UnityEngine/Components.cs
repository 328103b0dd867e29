// Stand-in for the Unity engine's built-in components and assets: renderers, materials,
// textures, colliders with plain box physics, the camera, animations, particle systems and
// audio. They hold state; nothing is drawn or heard.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
	public partial class Texture : Object
	{
		public int width, height;
	}

	public partial class Texture2D : Texture
	{
		public Texture2D() { }
		public Texture2D(int width, int height) { this.width = width; this.height = height; }
	}

	[Serializable]
	public partial class Material : Object
	{
		public Texture mainTexture;
		public Color color = Color.white;
	}

	public partial class Renderer : Component
	{
		public bool enabled = true;
		public Material material = new Material();
		public int lightmapIndex = -1;
	}

	public partial class MeshRenderer : Renderer { }

	public partial class Collider : Component
	{
		public bool enabled = true;

		/// <summary>
		/// Every collider other than BoxCollider misses in this stub, whatever the ray; Unity tests
		/// the ray against the collider's actual shape.
		/// </summary>
		public virtual bool Raycast(Ray ray, out RaycastHit hitInfo, float distance)
		{
			hitInfo = new RaycastHit();
			return false;
		}
	}

	public partial class BoxCollider : Collider
	{
		public Vector3 center = Vector3.zero;
		public Vector3 size = Vector3.one;

		// The box is the transform's world position and scale times the size, axis aligned.
		public override bool Raycast(Ray ray, out RaycastHit hitInfo, float distance)
		{
			hitInfo = new RaycastHit();
			if (!enabled || !gameObject.activeInHierarchy) return false;
			Vector3 scale = transform.lossyScale;
			Vector3 c = transform.position + Vector3.Scale(scale, center);
			Vector3 half = Vector3.Scale(scale, size) * 0.5f;
			float[] o = { ray.origin.x, ray.origin.y, ray.origin.z };
			float[] d = { ray.direction.x, ray.direction.y, ray.direction.z };
			float[] lo = { c.x - Math.Abs(half.x), c.y - Math.Abs(half.y), c.z - Math.Abs(half.z) };
			float[] hi = { c.x + Math.Abs(half.x), c.y + Math.Abs(half.y), c.z + Math.Abs(half.z) };
			float tmin = 0, tmax = distance;
			for (int i = 0; i < 3; i++)
			{
				if (Math.Abs(d[i]) < 1e-8f)
				{
					if (o[i] < lo[i] || o[i] > hi[i]) return false;
					continue;
				}
				float t1 = (lo[i] - o[i]) / d[i], t2 = (hi[i] - o[i]) / d[i];
				tmin = Math.Max(tmin, Math.Min(t1, t2));
				tmax = Math.Min(tmax, Math.Max(t1, t2));
				if (tmin > tmax) return false;
			}
			hitInfo = new RaycastHit { distance = tmin, point = ray.origin + ray.direction * tmin, collider = this };
			return true;
		}
	}

	public partial struct Ray
	{
		public Vector3 origin, direction;
		public Ray(Vector3 origin, Vector3 direction) { this.origin = origin; this.direction = direction.normalized; }
	}

	public partial struct RaycastHit
	{
		public Vector3 point;
		public float distance;
		public Collider collider;
		public Transform transform { get { return collider == null ? null : collider.transform; } }
	}

	public static partial class Physics
	{
		// The nearest enabled collider that the ray hits.
		public static bool Raycast(Ray ray, out RaycastHit hitInfo) { return Raycast(ray, out hitInfo, float.PositiveInfinity); }

		public static bool Raycast(Ray ray, out RaycastHit hitInfo, float distance)
		{
			hitInfo = new RaycastHit();
			bool any = false;
			foreach (Collider c in Object.FindObjectsOfType(typeof(Collider)))
			{
				RaycastHit h;
				if (c.Raycast(ray, out h, distance) && (!any || h.distance < hitInfo.distance)) { hitInfo = h; any = true; }
			}
			return any;
		}
	}

	public partial class Camera : Behaviour
	{
		// The enabled camera tagged MainCamera.
		public static Camera main
		{
			get
			{
				foreach (GameObject go in GameObject.FindGameObjectsWithTag("MainCamera"))
				{
					Camera c = go.GetComponent<Camera>();
					if (c != null && c.enabled) return c;
				}
				return null;
			}
		}

		// Straight into the scene from the screen point: screen pixels and world units are the same.
		public Ray ScreenPointToRay(Vector3 position)
		{
			return new Ray(new Vector3(position.x, position.y, transform.position.z), Vector3.forward);
		}
	}

	[Serializable]
	public partial class AnimationClip : Object
	{
		public float length = 1f;
	}

	public partial class AnimationState
	{
		public string name;
		public AnimationClip clip;
		public float time;
		public float speed = 1f;
		public bool enabled;
		public float length { get { return clip == null ? 0f : clip.length; } }
		public float normalizedTime { get { return length == 0 ? 0 : time / length; } set { time = value * length; } }
	}

	public partial class Animation : Component, IEnumerable, ITick
	{
		public AnimationClip clip;
		public AnimationClip[] clips = new AnimationClip[0];
		public bool playAutomatically = true;
		Dictionary<string, AnimationState> states;
		bool begun;

		Dictionary<string, AnimationState> all
		{
			get
			{
				if (states == null)
				{
					states = new Dictionary<string, AnimationState>();
					foreach (AnimationClip c in clips.Concat(new[] { clip }))
						if (c != null && !states.ContainsKey(c.name)) states[c.name] = new AnimationState { name = c.name, clip = c };
				}
				return states;
			}
		}

		public AnimationState this[string name] { get { AnimationState s; return all.TryGetValue(name, out s) ? s : null; } }
		public IEnumerator GetEnumerator() { return all.Values.ToList().GetEnumerator(); }
		public int GetClipCount() { return all.Count; }
		public bool isPlaying { get { return all.Values.Any(s => s.enabled); } }

		public bool Play() { return clip != null && Play(clip.name); }

		public bool Play(string name)
		{
			AnimationState s = this[name];
			if (s == null) return false;
			foreach (AnimationState o in all.Values) if (o != s) { o.enabled = false; o.time = 0; }
			s.enabled = true;
			return true;
		}

		/// <summary>
		/// No blending takes place in this stub: the named state starts at once and all others stop
		/// and rewind, whereas Unity fades weights over fadeLength seconds.
		/// </summary>
		public void CrossFade(string name, float fadeLength) { Play(name); }
		public void Stop() { foreach (AnimationState s in all.Values) { s.enabled = false; s.time = 0; } }
		public void Stop(string name) { AnimationState s = this[name]; if (s != null) { s.enabled = false; s.time = 0; } }
		public void Rewind() { foreach (AnimationState s in all.Values) s.time = 0; }
		/// <summary>
		/// Sample does nothing in this stub, unlike Unity, which applies the enabled states'
		/// current poses to the object.
		/// </summary>
		public void Sample() { }

		// The default clip plays on the first frame the object is active, if playAutomatically; a
		// playing state's time advances by its speed and, at the clip's end, stops and rewinds.
		void ITick.Tick(float deltaTime)
		{
			if (!begun) { begun = true; if (playAutomatically) Play(); }
			foreach (AnimationState s in all.Values)
			{
				if (!s.enabled) continue;
				s.time += deltaTime * s.speed;
				if (s.time >= s.length) { s.time = 0; s.enabled = false; }
			}
		}
	}

	public partial class ParticleSystem : Component
	{
		public bool playOnAwake = true;
		bool playing, paused;
		bool started;

		bool state() { if (!started) { started = true; playing = playOnAwake; } return playing; }

		public bool isPlaying { get { return state(); } }
		public bool isPaused { get { state(); return paused; } }
		public void Play() { state(); playing = true; paused = false; }
		public void Pause() { state(); if (playing) { playing = false; paused = true; } }
		public void Stop() { state(); playing = false; paused = false; }
	}

	public partial class AudioClip : Object
	{
		public byte[] data;
		/// <summary>
		/// Length here is the number of bytes in data, not the clip's duration in seconds as Unity
		/// reports it.
		/// </summary>
		public float length { get { return data == null ? 0 : data.Length; } }
	}

	public partial class AudioSource : Behaviour
	{
		public AudioClip clip;
		bool playing;
		/// <summary>
		/// Playback never ends by itself in this stub, so isPlaying stays true until Stop or Pause;
		/// in Unity it turns false once the clip has played through.
		/// </summary>
		public bool isPlaying { get { return playing && clip != null; } }
		public void Play() { playing = true; }
		public void Stop() { playing = false; }
		public void Pause() { playing = false; }
	}
}
