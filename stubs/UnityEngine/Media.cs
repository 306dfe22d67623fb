// Stand-in for the engine: renderers, materials, textures, cameras, lights, GUI, audio and
// animation. Nothing is drawn or heard; the state the scripts read is kept.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using StbImageWriteSharp;

namespace UnityEngine
{
	/// <summary>
	/// Audio sources and Animation components log each clip or animation started into their Played
	/// lists, and AudioSource also into Engine.Sounds, so the host can check what the scripts
	/// triggered.
	/// </summary>
	public class Renderer : Component
	{
		[SerializeField] internal bool m_Enabled = true;
		[SerializeField] internal Material[] m_Materials = { new Material((Shader)null) };
		bool instanced;
		public bool enabled { get => m_Enabled; set => m_Enabled = value; }
		public Material sharedMaterial { get => m_Materials[0]; set => m_Materials[0] = value; }
		/// <summary>The renderer's own copy of its materials, made on first use as the engine does.</summary>
		public Material[] materials
		{
			get
			{
				if (!instanced) { m_Materials = m_Materials.Select(m => m is null ? null : new Material(m)).ToArray(); instanced = true; }
				return m_Materials;
			}
			set { m_Materials = value; instanced = true; }
		}
		public Material material { get => materials[0]; set => materials[0] = value; }
		/// <summary>
		/// The box is centred on the position and sized by lossyScale, so a mesh scaled by 2 gives
		/// size (2, 2, 2) whatever its shape; Unity measures the mesh itself.
		/// </summary>
		public Bounds bounds => new Bounds(transform.position, transform.lossyScale);
	}
	public class MeshRenderer : Renderer { }
	public class SkinnedMeshRenderer : Renderer { }

	public class Shader : Object
	{
		internal static readonly Dictionary<string, Texture> globals = new Dictionary<string, Texture>();
		/// <summary>
		/// Any name gives a new Shader here; Unity's Find gives null for a shader it lacks.
		/// </summary>
		public static Shader Find(string name) => new Shader { name = name };
		public static void SetGlobalTexture(string name, Texture value) => globals[name] = value;
		public static Texture GetGlobalTexture(string name) => globals.TryGetValue(name, out Texture t) ? t : null;
	}

	public class Material : Object
	{
		public Shader shader;
		public Texture mainTexture;
		public Color color = Color.white;
		public Material(Shader shader) { this.shader = shader; }
		public Material(Material source) { name = source.name; shader = source.shader; mainTexture = source.mainTexture; color = source.color; }
	}

	public class Texture : Object
	{
		public virtual int width { get; set; }
		public virtual int height { get; set; }
	}

	public class Texture2D : Texture
	{
		byte[] pixels;
		public Texture2D(int width, int height) { this.width = width; this.height = height; pixels = new byte[width * height * 4]; }
		/// <summary>Reads the screen, which the stand-in keeps blank (opaque black).</summary>
		public void ReadPixels(Rect source, int destX, int destY)
		{
			for (int y = 0; y < (int)source.height && y + destY < height; y++)
				for (int x = 0; x < (int)source.width && x + destX < width; x++)
					pixels[((y + destY) * width + x + destX) * 4 + 3] = 255;
		}
		public void Apply() { }
		public byte[] EncodeToPNG()
		{
			using var stream = new MemoryStream();
			new ImageWriter().WritePng(pixels, width, height, ColorComponents.RedGreenBlueAlpha, stream);
			return stream.ToArray();
		}
	}

	public class RenderTexture : Texture { }
	public class Sprite : Object { }

	public class Camera : Behaviour
	{
		public float fieldOfView = 60;
		public static Camera main => Object.FindObjectsOfType<Camera>().FirstOrDefault(c => c.enabled && c.CompareTag("MainCamera"));
		/// <summary>A ray from the camera through the screen point, for a pinhole of fieldOfView degrees.</summary>
		public Ray ScreenPointToRay(Vector3 point)
		{
			float h = MathF.Tan(fieldOfView * Mathf.Deg2Rad / 2), aspect = (float)Screen.width / Screen.height;
			var local = new Vector3((point.x / Screen.width * 2 - 1) * h * aspect, (point.y / Screen.height * 2 - 1) * h, 1);
			// The ray starts at the camera's position here, where Unity starts it on the near clip
			// plane.
			return new Ray(transform.position, transform.rotation * local);
		}
	}

	public class Light : Behaviour
	{
		public float intensity = 1;
	}

	public class TextMesh : Component
	{
		public string text = "";
	}

	public class GUIStyle { }
	public class GUISkin : Object
	{
		public GUIStyle label = new GUIStyle(), horizontalSlider = new GUIStyle(), horizontalSliderThumb = new GUIStyle();
	}

	public static class GUI
	{
		internal static float? dragged;
		public static void Label(Rect position, string text, GUIStyle style) { }
		/// <summary>Returns the value clamped to the range, or where the host dragged the slider to.</summary>
		public static float HorizontalSlider(Rect position, float value, float leftValue, float rightValue, GUIStyle slider, GUIStyle thumb)
		{
			if (dragged is float d) { value = d; dragged = null; }
			return Mathf.Clamp(value, Math.Min(leftValue, rightValue), Math.Max(leftValue, rightValue));
		}
	}

	public static class Gizmos
	{
		public static Color color { get; set; }
		public static void DrawWireSphere(Vector3 center, float radius) { }
		public static void DrawLine(Vector3 from, Vector3 to) { }
	}

	public class AudioClip : Object
	{
		public float length { get; private set; }
		public static AudioClip Create(string name, int lengthSamples, int channels, int frequency, bool stream) =>
			new AudioClip { name = name, length = (float)lengthSamples / frequency };
	}

	public class AudioSource : Behaviour
	{
		public AudioClip clip;
		public float volume = 1;
		/// <summary>A looping source plays until Stop.</summary>
		public bool loop;
		float playingUntil = -1;
		/// <summary>Every clip started on this source, for the host to read.</summary>
		public List<AudioClip> Played { get; } = new List<AudioClip>();
		public bool isPlaying => Time.time < playingUntil;
		public void Play() { if (clip) Begin(clip, loop); }
		public void Stop() => playingUntil = -1;
		public void PlayOneShot(AudioClip oneShot) => PlayOneShot(oneShot, 1);
		/// <summary>
		/// volumeScale is ignored here; Unity scales the clip's volume by it.
		/// </summary>
		public void PlayOneShot(AudioClip oneShot, float volumeScale) { if (oneShot) Begin(oneShot); }
		void Begin(AudioClip started, bool looping = false)
		{
			Played.Add(started);
			Engine.Sounds.Add((this, started));
			playingUntil = looping ? float.PositiveInfinity : Math.Max(playingUntil, Time.time + started.length);
		}
	}

	public class AnimationClip : Object
	{
		public float length { get; private set; }
		public AnimationClip() { }
		public AnimationClip(string name, float length) { this.name = name; this.length = length; }
	}

	public class AnimationState
	{
		public string name;
		public float length;
		public int layer;
	}

	public class Animation : Behaviour
	{
		[SerializeField] internal AnimationClip[] m_Clips = new AnimationClip[0];
		Dictionary<string, AnimationState> states;
		/// <summary>Every animation played or crossfaded, for the host to read.</summary>
		public List<string> Played { get; } = new List<string>();
		public void AddClip(AnimationClip clip, string newName) { m_Clips = m_Clips.Append(new AnimationClip(newName, clip.length)).ToArray(); states = null; }
		public AnimationClip GetClip(string name) => m_Clips.FirstOrDefault(c => c.name == name);
		public AnimationState this[string name]
		{
			get
			{
				states ??= m_Clips.ToDictionary(c => c.name, c => new AnimationState { name = c.name, length = c.length });
				return states.TryGetValue(name ?? "", out AnimationState s) ? s : null;
			}
		}
		public bool Play(string name) { if (this[name] == null) return false; Played.Add(name); return true; }
		/// <summary>
		/// The switch happens at once here; Unity fades the new animation in over 0.3 seconds by
		/// default.
		/// </summary>
		public void CrossFade(string name) => Play(name);
		public string Current => Played.LastOrDefault();
	}

	public class Animator : Behaviour
	{
		readonly Dictionary<string, object> parameters = new Dictionary<string, object>();
		public void SetFloat(string name, float value) => parameters[name] = value;
		public void SetBool(string name, bool value) => parameters[name] = value;
		public float GetFloat(string name) => parameters.TryGetValue(name, out object v) ? (float)v : 0;
		public bool GetBool(string name) => parameters.TryGetValue(name, out object v) && (bool)v;
	}

	public enum FontStyle { Normal, Bold, Italic, BoldAndItalic }
}

namespace UnityEngine.UI
{
	public class Text : Behaviour
	{
		public string text = "";
		public FontStyle fontStyle;
		public Color color = Color.white;
	}

	public class Image : Behaviour
	{
		public Sprite sprite;
		public Color color = Color.white;
	}

	public class Button : Behaviour { }
}

// Imported by scripts, none of their types used; a namespace needs a type to exist.
namespace UnityEngine.SceneManagement { internal static class Imported { } }
namespace UnityEngine.EventSystems { internal static class Imported { } }
namespace UnityEngine.Networking.Match { internal static class Imported { } }
