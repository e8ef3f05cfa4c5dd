// Stand-in for the Unity engine (UnityEngine): renderers, materials, textures, cameras, lights, screen (state only, no pixels drawn).
using System.Collections.Generic;

namespace UnityEngine
{
	public enum TextureFormat { ARGB32 = 5 }
	public enum FilterMode { Point, Bilinear }
	public enum TextureWrapMode { Repeat, Clamp }

	// A stand-in component whose drawn size is its own (a sprite, say) gives it to the Renderer beside it.
	internal interface IRendererBounds
	{
		Bounds RendererBounds { get; }
	}

	public class Renderer : Component
	{
		public bool enabled = true;
		internal override bool IsEnabled { get { return enabled; } }

		// What the renderer draws with: shared between copies of a prefab, as in Unity.
		Material[] sharedMaterialsValue = new Material[] { Material.Default() };
		// The copies this renderer made for itself on reading material/materials.
		[System.NonSerialized] List<Material> owned = new List<Material>();

		public Material sharedMaterial
		{
			get { return sharedMaterialsValue.Length > 0 ? sharedMaterialsValue[0] : null; }
		}

		// Reading material gives this renderer its own copy of its material (made once), as Unity does.
		public Material material
		{
			get { return Own(0); }
			set { SetSlot0(value); }
		}

		public Material[] materials
		{
			get
			{
				for (int i = 0; i < sharedMaterialsValue.Length; i++) Own(i);
				return (Material[])sharedMaterialsValue.Clone();
			}
			set { sharedMaterialsValue = value == null ? new Material[0] : (Material[])value.Clone(); }
		}

		// The transform's position with its scale as size, unless a component beside it has a drawn size of its own.
		public Bounds bounds
		{
			get
			{
				foreach (Component c in gameObject.GetComponents<Component>())
				{
					IRendererBounds own = c as IRendererBounds;
					if (own != null) return own.RendererBounds;
				}
				Vector3 s = transform.lossyScale;
				return new Bounds(transform.position, new Vector3(Mathf.Abs(s.x), Mathf.Abs(s.y), Mathf.Abs(s.z)));
			}
		}

		void SetSlot0(Material value)
		{
			if (sharedMaterialsValue.Length == 0) sharedMaterialsValue = new Material[1];
			sharedMaterialsValue[0] = value;
		}

		Material Own(int slot)
		{
			if (slot >= sharedMaterialsValue.Length) return null;
			Material m = sharedMaterialsValue[slot];
			if ((object)m == null || owned.Contains(m)) return m;
			Material copy = new Material(m);
			copy.name = m.name + " (Instance)";
			owned.Add(copy);
			sharedMaterialsValue[slot] = copy;
			return copy;
		}
	}

	public class MeshRenderer : Renderer { }
	public class SkinnedMeshRenderer : Renderer { }

	public class LineRenderer : Renderer
	{
		internal Vector3[] positions = new Vector3[0];

		public void SetVertexCount(int count)
		{
			Vector3[] next = new Vector3[Mathf.Max(0, count)];
			for (int i = 0; i < next.Length && i < positions.Length; i++) next[i] = positions[i];
			positions = next;
		}

		public void SetPosition(int index, Vector3 position)
		{
			if (index < 0 || index >= positions.Length)
			{
				Debug.LogError("LineRenderer.SetPosition index out of bounds!");
				return;
			}
			positions[index] = position;
		}
	}

	// A text mesh is drawn by the MeshRenderer beside it (scene builders add one with it).
	[RequireComponent(typeof(MeshRenderer))]
	public class TextMesh : Component
	{
		public string text = "";
		public Color color = Color.white;
	}

	public class Shader : Object
	{
		public static Shader Find(string name)
		{
			Shader s = new Shader();
			s.name = name;
			return s;
		}

		public bool isSupported { get { return true; } }
	}

	public class Material : Object
	{
		// The property store: names and their values (Color, float, Vector4 or Texture), in parallel lists.
		List<string> propertyNames = new List<string>();
		List<object> propertyValues = new List<object>();

		public Shader shader;

		Material() { }

		public Material(Shader shader)
		{
			this.shader = shader;
			name = shader == null ? "" : shader.name;
		}

		public Material(Material source)
		{
			shader = source.shader;
			name = source.name;
			propertyNames.AddRange(source.propertyNames);
			propertyValues.AddRange(source.propertyValues);
		}

		internal static Material Default()
		{
			Material m = new Material(Shader.Find("Diffuse"));
			m.name = "Default-Diffuse";
			return m;
		}

		// The stand-in's property ids: 0 is the main texture.
		static string PropertyName(int nameID) { return nameID == 0 ? "_MainTex" : "#" + nameID; }

		public Color color
		{
			get { return GetColor("_Color"); }
			set { SetColor("_Color", value); }
		}

		public bool HasProperty(string propertyName)
		{
			return propertyName == "_Color" || propertyName == "_MainTex" || propertyNames.Contains(propertyName);
		}

		public void SetColor(string propertyName, Color value) { Set(propertyName, value); }
		public Color GetColor(string propertyName)
		{
			object v = Get(propertyName);
			if (v is Color) return (Color)v;
			if (v is Vector4) return (Vector4)v;
			return propertyName == "_Color" ? Color.white : new Color(0f, 0f, 0f, 0f);
		}

		public void SetFloat(string propertyName, float value) { Set(propertyName, value); }
		public float GetFloat(string propertyName)
		{
			object v = Get(propertyName);
			return v is float ? (float)v : 0f;
		}

		public void SetVector(string propertyName, Vector4 value) { Set(propertyName, value); }
		public Vector4 GetVector(string propertyName)
		{
			object v = Get(propertyName);
			if (v is Vector4) return (Vector4)v;
			if (v is Color) return (Color)v;
			return Vector4.zero;
		}

		public void SetTexture(string propertyName, Texture value) { Set(propertyName, value); }
		public void SetTexture(int nameID, Texture value) { Set(PropertyName(nameID), value); }
		public Texture GetTexture(string propertyName) { return Get(propertyName) as Texture; }
		public Texture GetTexture(int nameID) { return GetTexture(PropertyName(nameID)); }

		void Set(string propertyName, object value)
		{
			int i = propertyNames.IndexOf(propertyName);
			if (i < 0)
			{
				propertyNames.Add(propertyName);
				propertyValues.Add(value);
			}
			else propertyValues[i] = value;
		}

		object Get(string propertyName)
		{
			int i = propertyNames.IndexOf(propertyName);
			return i < 0 ? null : propertyValues[i];
		}
	}

	public class Texture : Object
	{
		internal int widthValue;
		internal int heightValue;

		public int width { get { return widthValue; } }
		public int height { get { return heightValue; } }
		public FilterMode filterMode = FilterMode.Bilinear;
		public TextureWrapMode wrapMode = TextureWrapMode.Repeat;
		public float mipMapBias;
	}

	public class Texture2D : Texture
	{
		Color[] pixels = new Color[0];

		Texture2D() { }

		public Texture2D(int width, int height, TextureFormat format, bool mipmap)
		{
			widthValue = width;
			heightValue = height;
			pixels = new Color[width * height];
		}

		// Outside the texture, a clamped texture gives its edge pixel and a repeating one wraps around.
		int Index(int x, int y)
		{
			if (wrapMode == TextureWrapMode.Clamp)
			{
				x = Mathf.Clamp(x, 0, widthValue - 1);
				y = Mathf.Clamp(y, 0, heightValue - 1);
			}
			else
			{
				x = ((x % widthValue) + widthValue) % widthValue;
				y = ((y % heightValue) + heightValue) % heightValue;
			}
			return y * widthValue + x;
		}

		public Color GetPixel(int x, int y)
		{
			if (pixels.Length == 0) return Color.clear;
			return pixels[Index(x, y)];
		}

		public void SetPixel(int x, int y, Color color)
		{
			if (x < 0 || y < 0 || x >= widthValue || y >= heightValue) return;
			pixels[y * widthValue + x] = color;
		}

		public Color[] GetPixels() { return (Color[])pixels.Clone(); }

		public void SetPixels(Color[] colors)
		{
			if (colors.Length != pixels.Length)
			{
				Debug.LogError("SetPixels: " + colors.Length + " colours given for a texture of " + pixels.Length + " pixels");
				return;
			}
			System.Array.Copy(colors, pixels, pixels.Length);
		}

		// Uploading to the graphics card: nothing to do without one.
		public void Apply(bool updateMipmaps) { }
		public void Apply(bool updateMipmaps, bool makeNoLongerReadable) { }
	}

	public class RenderTexture : Texture
	{
		internal RenderTexture() { }
	}

	public static class Graphics
	{
		// Draws source through a material into destination: nothing is drawn here.
		public static void Blit(Texture source, RenderTexture dest, Material mat) { }
	}

	public class Light : Behaviour
	{
		public float intensity = 1f;
	}

	public static class RenderSettings
	{
		public static Color ambientLight = new Color(0.2f, 0.2f, 0.2f, 1f);

		public static void Reset() { ambientLight = new Color(0.2f, 0.2f, 0.2f, 1f); }
	}

	public static class QualitySettings
	{
		public static int vSyncCount = 1;

		public static void Reset() { vSyncCount = 1; }
	}

	public struct Resolution
	{
		public int width;
		public int height;
	}

	public static class Screen
	{
		static int widthValue = 1280;
		static int heightValue = 720;
		static bool fullScreenValue;

		public static bool showCursor = true;
		public static int width { get { return widthValue; } }
		public static int height { get { return heightValue; } }
		public static bool fullScreen { get { return fullScreenValue; } }

		// The display modes of the (absent) monitor, smallest first as Unity lists them.
		public static Resolution[] resolutions
		{
			get
			{
				return new Resolution[]
				{
					Mode(1280, 720), Mode(1366, 768), Mode(1600, 900), Mode(1920, 1080)
				};
			}
		}

		static Resolution Mode(int w, int h)
		{
			Resolution r = new Resolution();
			r.width = w;
			r.height = h;
			return r;
		}

		public static void SetResolution(int width, int height, bool fullscreen)
		{
			widthValue = width;
			heightValue = height;
			fullScreenValue = fullscreen;
		}

		public static void Reset()
		{
			SetResolution(1280, 720, false);
			showCursor = true;
		}
	}

	public class Camera : Behaviour
	{
		public float orthographicSize = 5f;
		public float nearClipPlane = 0.3f;
		public float farClipPlane = 1000f;
		public float depth;
		public int cullingMask = -1;
		public Color backgroundColor = new Color(0.192f, 0.302f, 0.475f, 0.02f);
		// The viewport rectangle, in fractions of the screen.
		public Rect rect = new Rect(0f, 0f, 1f, 1f);

		bool customProjection;
		Matrix4x4 projection;

		// The first enabled camera on an active object tagged "MainCamera".
		public static Camera main
		{
			get
			{
				foreach (GameObject go in Engine.SceneObjects())
				{
					if (!go.activeInHierarchy || go.tag != "MainCamera") continue;
					foreach (Camera c in go.GetComponents<Camera>())
						if (c.enabled) return c;
				}
				return null;
			}
		}

		// The viewport rectangle in pixels, clipped to the screen.
		public Rect pixelRect
		{
			get
			{
				float x0 = Mathf.Clamp01(rect.x), x1 = Mathf.Clamp01(rect.x + rect.width);
				float y0 = Mathf.Clamp01(rect.y), y1 = Mathf.Clamp01(rect.y + rect.height);
				return new Rect(x0 * Screen.width, y0 * Screen.height, (x1 - x0) * Screen.width, (y1 - y0) * Screen.height);
			}
		}

		public float aspect
		{
			get
			{
				Rect p = pixelRect;
				return p.height > 0f ? p.width / p.height : 1f;
			}
		}

		// An orthographic projection of the box orthographicSize high (each way), aspect times as wide,
		// between the clip planes, until one is set.
		public Matrix4x4 projectionMatrix
		{
			get
			{
				if (customProjection) return projection;
				Matrix4x4 m = Matrix4x4.identity;
				m.m00 = 1f / (orthographicSize * aspect);
				m.m11 = 1f / orthographicSize;
				m.m22 = -2f / (farClipPlane - nearClipPlane);
				m.m23 = -(farClipPlane + nearClipPlane) / (farClipPlane - nearClipPlane);
				return m;
			}
			set
			{
				projection = value;
				customProjection = true;
			}
		}

		// World to camera space (camera space looks down -z, as in Unity).
		public Matrix4x4 worldToCameraMatrix
		{
			get { return Matrix4x4.Scale(new Vector3(1f, 1f, -1f)) * Matrix4x4.TRS(transform.position, transform.rotation, Vector3.one).inverse; }
		}

		// x, y in 0..1 across the viewport; z is the distance in front of the camera.
		public Vector3 WorldToViewportPoint(Vector3 position)
		{
			Vector3 cam = worldToCameraMatrix.MultiplyPoint3x4(position);
			Vector4 clip = projectionMatrix * new Vector4(cam.x, cam.y, cam.z, 1f);
			float w = clip.w != 0f ? clip.w : 1f;
			return new Vector3((clip.x / w + 1f) * 0.5f, (clip.y / w + 1f) * 0.5f, -cam.z);
		}

		public Vector3 ViewportToWorldPoint(Vector3 position)
		{
			Matrix4x4 p = projectionMatrix;
			float zc = -position.z;
			float zw = p.m32 * zc + p.m33;
			float ndcZ = (p.m22 * zc + p.m23) / (zw != 0f ? zw : 1f);
			Vector3 cam = p.inverse.MultiplyPoint(new Vector3(position.x * 2f - 1f, position.y * 2f - 1f, ndcZ));
			return worldToCameraMatrix.inverse.MultiplyPoint3x4(cam);
		}

		public Vector3 ViewportToScreenPoint(Vector3 position)
		{
			Rect p = pixelRect;
			return new Vector3(p.x + position.x * p.width, p.y + position.y * p.height, position.z);
		}

		public Vector3 ScreenToViewportPoint(Vector3 position)
		{
			Rect p = pixelRect;
			return new Vector3(p.width != 0f ? (position.x - p.x) / p.width : 0f, p.height != 0f ? (position.y - p.y) / p.height : 0f, position.z);
		}

		public Vector3 WorldToScreenPoint(Vector3 position) { return ViewportToScreenPoint(WorldToViewportPoint(position)); }
		public Vector3 ScreenToWorldPoint(Vector3 position) { return ViewportToWorldPoint(ScreenToViewportPoint(position)); }
	}

	public static class GeometryUtility
	{
		// The camera's six clipping planes (left, right, bottom, top, near, far), normals pointing inwards.
		public static Plane[] CalculateFrustumPlanes(Camera camera)
		{
			Matrix4x4 m = camera.projectionMatrix * camera.worldToCameraMatrix;
			Vector4 r0 = m.GetRow(0), r1 = m.GetRow(1), r2 = m.GetRow(2), r3 = m.GetRow(3);
			Vector4[] rows = new Vector4[] { r3 + r0, r3 - r0, r3 + r1, r3 - r1, r3 + r2, r3 - r2 };
			Plane[] planes = new Plane[6];
			for (int i = 0; i < 6; i++)
			{
				Vector3 n = new Vector3(rows[i].x, rows[i].y, rows[i].z);
				float len = n.magnitude;
				planes[i] = new Plane(n / len, rows[i].w / len);
			}
			return planes;
		}

		// False once the box lies wholly behind any plane.
		public static bool TestPlanesAABB(Plane[] planes, Bounds bounds)
		{
			Vector3 c = bounds.center, e = bounds.extents;
			foreach (Plane p in planes)
			{
				Vector3 n = p.normal;
				Vector3 far = new Vector3(c.x + (n.x >= 0f ? e.x : -e.x), c.y + (n.y >= 0f ? e.y : -e.y), c.z + (n.z >= 0f ? e.z : -e.z));
				if (p.GetDistanceToPoint(far) < 0f) return false;
			}
			return true;
		}
	}

	[System.Serializable]
	public class GUIStyle { }

	public class GUISkin : Object { }

	// OnGUI is never called here: these draw nothing.
	public static class GUI
	{
		public static void Label(Rect position, string text) { }
	}

	public static class Gizmos
	{
		public static Color color = Color.white;

		public static void DrawSphere(Vector3 center, float radius) { }
		public static void DrawWireSphere(Vector3 center, float radius) { }
		public static void DrawWireCube(Vector3 center, Vector3 size) { }
	}
}
