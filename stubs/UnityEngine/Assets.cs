// Stand-ins for Unity's art, audio and rendering types: blank assets and components that keep the values
// set on them and draw or play nothing.
using System;

namespace UnityEngine
{
	public class Sprite : Object
	{
		public Texture2D texture { get; private set; }
		public Rect rect { get; private set; }
		public Vector2 pivot { get; private set; }
		public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot) { return new Sprite { texture = texture, rect = rect, pivot = pivot, name = texture?.name ?? "" }; }
	}

	public class Texture : Object
	{
		public virtual int width { get; set; }
		public virtual int height { get; set; }
	}

	public class Texture2D : Texture
	{
		public Texture2D() { }
		public Texture2D(int width, int height) { this.width = width; this.height = height; }
		public Texture2D(int width, int height, TextureFormat format, bool mipChain) : this(width, height) { }
		/// <summary>
		/// Does nothing in this stub, so the texture keeps no pixels; Unity copies the given screen
		/// rectangle into the texture.
		/// </summary>
		public void ReadPixels(Rect source, int destX, int destY) { }
		public void Apply() { }
		/// <summary>
		/// Always returns an empty array here, while Unity returns the texture's pixels encoded as
		/// PNG bytes.
		/// </summary>
		public byte[] EncodeToPNG() { return new byte[0]; }
	}

	public enum TextureFormat { RGB24 = 3 }

	public class Material : Object
	{
		public Shader shader { get; set; }
		public Color color { get; set; } = Color.white;
		public Material(Shader shader) { this.shader = shader; }
		public Material(Material source) { shader = source.shader; color = source.color; }
	}

	public class Shader : Object
	{
		public static Shader Find(string name) { return new Shader { name = name }; }
	}

	public class Font : Object { }
	public class AudioClip : Object
	{
		public float length { get; set; } = 1f;
	}

	public class Renderer : Component
	{
		public bool enabled { get; set; } = true;
		public string sortingLayerName { get; set; } = "Default";
		public int sortingOrder { get; set; }
		public Material material { get; set; } = new Material((Shader)null);
		public Material sharedMaterial { get { return material; } set { material = value; } }
	}

	public class SpriteRenderer : Renderer
	{
		public Sprite sprite { get; set; }
		public Color color { get; set; } = Color.white;
	}
	public class MeshRenderer : Renderer { }
	public class TrailRenderer : Renderer
	{
		public float time { get; set; }
		public void Clear() { }
	}
	public class LineRenderer : Renderer
	{
		public int positionCount { get; set; }
		public float startWidth { get; set; }
		public float endWidth { get; set; }
		public Color startColor { get; set; }
		public Color endColor { get; set; }
		public void SetPositions(Vector3[] positions) { positionCount = positions.Length; }
		public void SetColors(Color start, Color end) { startColor = start; endColor = end; }
		public void SetWidth(float start, float end) { startWidth = start; endWidth = end; }
		public void SetVertexCount(int count) { positionCount = count; }
	}

	public class Animator : Behaviour
	{
		public void Play(string stateName) { }
		public void Play(string stateName, int layer, float normalizedTime = 0f) { }
		public void CrossFade(string stateName, float normalizedTransitionDuration) { }
		public void SetBool(string name, bool value) { }
	}
	public class Animation : Behaviour
	{
		public bool Play() { return true; }
		public bool Play(string name) { return true; }
		public void Stop() { }
		/// <summary>
		/// Always false in this stub, even right after Play, whereas Unity reports whether any
		/// animation is running.
		/// </summary>
		public bool isPlaying { get { return false; } }
	}

	public class ParticleSystem : Component
	{
		public bool isPlaying { get; private set; }
		/// <summary>
		/// Each read builds a fresh struct whose duration is fixed at 1, and a startColor set on it
		/// is lost; in Unity the module's setters write through to the particle system and duration
		/// is the configured value.
		/// </summary>
		public MainModule main { get { return new MainModule(); } }
		public float duration { get { return main.duration; } }
		public float startLifetime { get; set; } = 1f;
		public void Play() { Play(true); }
		public void Play(bool withChildren) { isPlaying = true; }
		public void Stop() { Stop(true); }
		public void Stop(bool withChildren) { isPlaying = false; }
		public void Clear() { }
		public struct MainModule
		{
			public float duration { get { return 1f; } }
			public MinMaxGradient startColor { get; set; }
		}
		public struct MinMaxGradient
		{
			public Color color;
			public MinMaxGradient(Color color) { this.color = color; }
			public static implicit operator MinMaxGradient(Color c) { return new MinMaxGradient(c); }
		}
	}
	public class ParticleSystemRenderer : Renderer
	{
		public float lengthScale { get; set; }
	}

	/// <summary>The camera: orthographic, centred on its position; maps screen points to the world and back.</summary>
	public class Camera : Behaviour
	{
		public float orthographicSize { get; set; } = 6.4f;
		public float aspect { get { return (float)Screen.width / Screen.height; } }
		public static Camera main
		{
			get
			{
				Camera found = Object.FindObjectOfType<Camera>();
				// Takes any Camera found, or creates one when there is none; Unity returns only an
				// enabled camera tagged MainCamera, and null when there is none.
				return found != null ? found : new GameObject("Main Camera").AddComponent<Camera>();
			}
		}
		float UnitsPerPixel { get { return orthographicSize * 2f / Screen.height; } }
		public Vector3 ScreenToWorldPoint(Vector3 p)
		{
			Vector3 c = transform.position;
			return new Vector3(c.x + (p.x - Screen.width / 2f) * UnitsPerPixel, c.y + (p.y - Screen.height / 2f) * UnitsPerPixel, c.z + p.z);
		}
		public Vector3 WorldToScreenPoint(Vector3 w)
		{
			Vector3 c = transform.position;
			return new Vector3((w.x - c.x) / UnitsPerPixel + Screen.width / 2f, (w.y - c.y) / UnitsPerPixel + Screen.height / 2f, w.z - c.z);
		}
		public Vector3 ViewportToWorldPoint(Vector3 v) { return ScreenToWorldPoint(new Vector3(v.x * Screen.width, v.y * Screen.height, v.z)); }
	}

	public static class RectTransformUtility
	{
		public static Vector2 WorldToScreenPoint(Camera cam, Vector3 worldPoint) { return cam != null ? (Vector2)cam.WorldToScreenPoint(worldPoint) : (Vector2)worldPoint; }
	}

	public static class Physics2D
	{
		static readonly bool[,] ignored = new bool[32, 32];
		public static void IgnoreLayerCollision(int layer1, int layer2, bool ignore = true) { ignored[layer1, layer2] = ignored[layer2, layer1] = ignore; }
	}

	public struct LayerMask
	{
		static readonly string[] names = { "Default", "TransparentFX", "Ignore Raycast", "", "Water", "UI", "", "", "PopupEffect" };
		public int value;
		public static int NameToLayer(string name) { return Array.IndexOf(names, name); }
		public static implicit operator int(LayerMask mask) { return mask.value; }
		public static implicit operator LayerMask(int value) { return new LayerMask { value = value }; }
	}

	public class AudioSource : Behaviour
	{
		public AudioClip clip { get; set; }
		public bool loop { get; set; }
		public float pitch { get; set; } = 1f;
		public float time { get; set; }
		public bool playOnAwake { get; set; } = true;
		public Audio.AudioMixerGroup outputAudioMixerGroup { get; set; }
		public bool isPlaying { get { return playing && clip != null && Time.time < startedAt + clip.length / Math.Max(pitch, 0.01f) || playing && loop; } }
		bool playing;
		float startedAt;
		public void Play() { playing = true; startedAt = Time.time; }
		public void Stop() { playing = false; }
		public void Pause() { playing = false; }
	}

	public class UnityException : Exception
	{
	}
}
