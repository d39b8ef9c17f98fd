// Stand-in for Unity's rendering, audio and UI types: they keep the values the scripts give them and draw nothing.
using System;
using System.Collections.Generic;

namespace UnityEngine {

	public class Shader : Object {
		/// <summary>
		/// Any name gives a new shader here, while Unity returns null for a shader it cannot find.
		/// </summary>
		public static Shader Find (string name) { return new Shader { name = name }; }
	}

	public class Texture : Object { }
	public class Cubemap : Texture { }

	public class RenderTexture : Texture {
		public int width, height, depth;
		public RenderTexture (int width, int height, int depth) { this.width = width; this.height = height; this.depth = depth; }
	}

	public class Material : Object {
		public Shader shader;
		public Color color = Color.white;
		Dictionary<string, float> floats = new Dictionary<string, float>();
		Dictionary<string, Texture> textures = new Dictionary<string, Texture>();

		public Material (Shader shader) { this.shader = shader; }
		public Material (Material source) {
			name = source.name;
			shader = source.shader;
			color = source.color;
			floats = new Dictionary<string, float>(source.floats);
			textures = new Dictionary<string, Texture>(source.textures);
		}
		public void SetFloat (string property, float value) { floats[property] = value; }
		public float GetFloat (string property) { return floats.TryGetValue(property, out float value) ? value : 0f; }
		public void SetTexture (string property, Texture value) { textures[property] = value; }
		public Texture GetTexture (string property) { return textures.TryGetValue(property, out Texture value) ? value : null; }
	}

	// material and materials give each renderer its own copies on first use, as Unity does.
	public class Renderer : Component {
		public Material[] sharedMaterials = new Material[0];
		[NonSerialized] bool instanced;

		public Material sharedMaterial {
			get { return sharedMaterials.Length > 0 ? sharedMaterials[0] : null; }
			set { sharedMaterials = new Material[] { value }; instanced = false; }
		}
		public Material[] materials {
			get {
				if (!instanced) sharedMaterials = Array.ConvertAll(sharedMaterials, m => m == null ? null : new Material(m));
				instanced = true;
				return sharedMaterials;
			}
			set { sharedMaterials = value; instanced = false; }
		}
		public Material material {
			get { return materials.Length > 0 ? materials[0] : null; }
			set { sharedMaterial = value; }
		}
	}

	public class MeshRenderer : Renderer { }

	public class SkinnedMeshRenderer : Renderer {
		public Bounds localBounds;
	}

	public class Mesh : Object {
		public CombineInstance[] combined = new CombineInstance[0];
		/// <summary>
		/// This only stores the array, while Unity merges the meshes' geometry into this mesh.
		/// </summary>
		public void CombineMeshes (CombineInstance[] combine) { combined = combine; }
		/// <summary>
		/// These do nothing here, while Unity recomputes normals and bounds from the vertices.
		/// </summary>
		public void RecalculateNormals () { }
		public void RecalculateBounds () { }
	}

	public struct CombineInstance {
		public Mesh mesh;
		public Matrix4x4 transform;
	}

	public class MeshFilter : Component {
		public Mesh sharedMesh;
		/// <summary>
		/// Returns the shared mesh itself, while Unity's mesh getter gives the filter its own copy
		/// on first use.
		/// </summary>
		public Mesh mesh {
			get { return sharedMesh; }
			set { sharedMesh = value; }
		}
	}

	public enum RenderingPath { VertexLit, Forward }

	public class Camera : Behaviour {
		public RenderingPath renderingPath = RenderingPath.Forward;
		public RenderTexture targetTexture;
	}

	public class LightmapData { }

	public static class LightmapSettings {
		public static LightmapData[] lightmaps = new LightmapData[0];
	}

	public struct GradientColorKey {
		public Color color;
		public float time;
		public GradientColorKey (Color color, float time) { this.color = color; this.time = time; }
	}

	public class Gradient {
		public GradientColorKey[] colorKeys = { new GradientColorKey(Color.white, 0f), new GradientColorKey(Color.white, 1f) };
	}

	public class AudioClip : Object { }

	public class AudioSource : Behaviour {
		public AudioClip clip;
		public float volume = 1f, time;
		public bool isPlaying { get; private set; }
		public List<AudioClip> oneShots = new List<AudioClip>();
		/// <summary>
		/// isPlaying turns true on Play and never goes back, and PlayOneShot only records the clip,
		/// ignoring the volume. Unity plays the sound and clears isPlaying when the clip ends.
		/// </summary>
		public void Play () { isPlaying = true; }
		public void PlayOneShot (AudioClip clip, float volumeScale) { oneShots.Add(clip); }
	}

	public class RectTransform : Transform {
		public Vector2 sizeDelta;
	}

	namespace UI {
		public class RawImage : Behaviour {
			public Color color = Color.white;
			public Texture texture;
			public RectTransform rectTransform = new RectTransform();
		}
	}
}
