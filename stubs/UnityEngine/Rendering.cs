// Stand-in for Unity 4's rendering, audio and effects types: plain data, nothing is drawn or heard.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	public class Shader : Object
	{
		/// <summary>
		/// Any name yields a new Shader here, whereas Unity's Shader.Find returns null for a shader
		/// it cannot find.
		/// </summary>
		public static Shader Find(string name) { return new Shader { name = name }; }
	}

	public class Texture : Object
	{
		public int width = 1, height = 1;
	}
	public class Texture2D : Texture
	{
		public Texture2D() { }
	}

	public class Material : Object
	{
		public Shader shader;
		public Color color = Color.white;
		public Texture mainTexture;
		public Vector2 mainTextureOffset;
		readonly Dictionary<string, Color> colors = new Dictionary<string, Color>();
		readonly Dictionary<string, Texture> textures = new Dictionary<string, Texture>();
		public Material() { shader = Shader.Find("Diffuse"); }
		public Material(Shader shader) { this.shader = shader; }
		public Material(Material source) { shader = source.shader; color = source.color; mainTexture = source.mainTexture; mainTextureOffset = source.mainTextureOffset; name = source.name; }
		public void SetColor(string propertyName, Color c) { if (propertyName == "_Color") color = c; colors[propertyName] = c; }
		public Color GetColor(string propertyName) { Color c; return propertyName == "_Color" ? color : colors.TryGetValue(propertyName, out c) ? c : Color.black; }
		public void SetTexture(string propertyName, Texture t) { if (propertyName == "_MainTex") mainTexture = t; textures[propertyName] = t; }
		public Texture GetTexture(string propertyName) { Texture t; return propertyName == "_MainTex" ? mainTexture : textures.TryGetValue(propertyName, out t) ? t : null; }
	}

	public class Renderer : Component
	{
		public bool enabled = true;
		public bool castShadows = true;
		// Unity hands out an instance of the shared materials the first time `material(s)` is read.
		Material[] shared = { new Material() };
		bool instanced;
		public Material sharedMaterial { get { return shared.Length > 0 ? shared[0] : null; } }
		public Material[] sharedMaterials { get { return (Material[])shared.Clone(); } set { shared = (Material[])value.Clone(); } }
		public Material material
		{
			get { Instance(); return shared.Length > 0 ? shared[0] : null; }
		}
		public Material[] materials
		{
			get { Instance(); return (Material[])shared.Clone(); }
		}
		void Instance()
		{
			if (instanced) return;
			instanced = true;
			for (int i = 0; i < shared.Length; i++) if (shared[i] != null) shared[i] = new Material(shared[i]);
		}
		/// <summary>
		/// This is a box centred on the transform and sized by its lossy scale, unlike Unity, which
		/// bounds the rendered mesh in world space.
		/// </summary>
		public Bounds bounds { get { return new Bounds(transform.position, transform.lossyScale); } }
	}
	public class MeshRenderer : Renderer { }

	public class Camera : Behaviour
	{
		public float fieldOfView = 60f;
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
		/// <summary>A plain perspective projection onto the fixed-size screen (z = distance in front).</summary>
		public Vector3 WorldToScreenPoint(Vector3 position)
		{
			Vector3 local = transform.InverseTransformPoint(position);
			float h = Mathf.Sin(fieldOfView * 0.5f * Mathf.Deg2Rad) / Mathf.Cos(fieldOfView * 0.5f * Mathf.Deg2Rad);
			float z = Math.Abs(local.z) < 1e-4f ? 1e-4f : local.z;
			float sy = local.y / (z * h), sx = local.x / (z * h * Screen.width / Screen.height);
			return new Vector3((sx + 1f) * 0.5f * Screen.width, (sy + 1f) * 0.5f * Screen.height, local.z);
		}
	}

	public class Light : Behaviour
	{
		public Color color = Color.white;
		public float range = 10f;
	}

	public class AudioClip : Object
	{
		public float length = 1f;
	}
	public class AudioSource : Behaviour
	{
		public AudioClip clip;
		public float volume = 1f;
		public float pitch = 1f;
		public bool loop;
		public bool playOnAwake = true;
		/// <summary>Every clip this source played, for the host to read.</summary>
		public readonly List<string> played = new List<string>();
		public void Play() { played.Add(clip == null ? "" : clip.name); }
		/// <summary>
		/// Stop does nothing here and Play only records the clip name, while Unity's halt and start
		/// real playback.
		/// </summary>
		public void Stop() { }
		public void PlayOneShot(AudioClip c) { played.Add(c == null ? "" : c.name); }
	}
	public class AudioListener : Behaviour
	{
		public static float volume = 1f;
	}

	public class ParticleEmitter : Component
	{
		public bool enabled = true;
		public bool emit = true;
		public float minEmission = 50f, maxEmission = 50f;
	}
	public class ParticleSystem : Component
	{
		bool playing;
		public bool playOnAwake = true;
		public bool loop = true;
		public bool isPlaying { get { return playing; } }
		public bool isStopped { get { return !playing; } }
		/// <summary>
		/// This only sets the flag read by isPlaying, which stays true until Stop; a non-looping
		/// Unity system stops by itself.
		/// </summary>
		public void Play() { playing = true; }
		public void Stop() { playing = false; }
	}

	public static class Gizmos
	{
		public static Color color;
		public static Matrix4x4 matrix = Matrix4x4.identity;
		public static void DrawLine(Vector3 from, Vector3 to) { }
		public static void DrawRay(Vector3 from, Vector3 direction) { }
		public static void DrawSphere(Vector3 center, float radius) { }
		public static void DrawWireSphere(Vector3 center, float radius) { }
		public static void DrawWireCube(Vector3 center, Vector3 size) { }
	}

}
