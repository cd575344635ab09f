// Stand-in for Unity's rendering components (Unity engine): Camera, Renderer, MeshRenderer,
// MeshFilter, Mesh and Screen. Nothing is drawn; cameras convert points with a simple projection.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	public enum CameraClearFlags { Skybox = 1, Color = 2, SolidColor = 2, Depth = 3, Nothing = 4 }

	public static class Screen
	{
		public static int width { get { int w; return int.TryParse(EngineLoop.Setting("screenWidth", "1280"), out w) ? w : 1280; } }
		public static int height { get { int h; return int.TryParse(EngineLoop.Setting("screenHeight", "720"), out h) ? h : 720; } }
	}

	public class Renderer : Component
	{
		Material[] m_materials = new Material[0];
		bool m_enabled = true;

		public bool enabled { get { return m_enabled; } set { m_enabled = value; } }
		/// <summary>
		/// This only checks enabled and active, whereas Unity's isVisible means some camera
		/// currently sees the renderer.
		/// </summary>
		public bool isVisible { get { return m_enabled && gameObject.activeInHierarchy; } }
		public int sortingOrder { get; set; }

		/// <summary>
		/// This is a box of the transform's lossy scale at its position, whereas Unity uses the
		/// world bounds of the drawn mesh.
		/// </summary>
		public Bounds bounds { get { return new Bounds(transform.position, transform.lossyScale); } }

		public Material sharedMaterial
		{
			get { return m_materials.Length > 0 ? m_materials[0] : null; }
			set { if (m_materials.Length == 0) m_materials = new Material[1]; m_materials[0] = value; }
		}

		public Material[] sharedMaterials
		{
			get { return (Material[])m_materials.Clone(); }
			set { m_materials = value == null ? new Material[0] : (Material[])value.Clone(); }
		}

		// like Unity, reading material makes the renderer's own copy
		public Material material
		{
			get
			{
				Material m = sharedMaterial;
				if ((object)m == null) return null;
				if (!m_instanced[0]) { m = new Material(m); m.name = m.name + " (Instance)"; sharedMaterial = m; m_instanced[0] = true; }
				return m;
			}
			set { sharedMaterial = value; m_instanced[0] = true; }
		}

		public Material[] materials
		{
			get
			{
				for (int i = 0; i < m_materials.Length; i++)
					if ((object)m_materials[i] != null && !(i < m_instanced.Length && m_instanced[i] || i == 0 && m_instanced[0]))
					{
						Material m = new Material(m_materials[i]);
						m.name = m_materials[i].name + " (Instance)";
						m_materials[i] = m;
					}
				if (m_materials.Length > 0) m_instanced[0] = true;
				return (Material[])m_materials.Clone();
			}
			set { sharedMaterials = value; }
		}

		readonly bool[] m_instanced = new bool[1];
	}

	public class MeshRenderer : Renderer { }

	public class Mesh : Object
	{
		public Vector3[] vertices { get; set; } = new Vector3[0];
		public Vector2[] uv { get; set; } = new Vector2[0];
		public Color[] colors { get; set; } = new Color[0];
		public int[] triangles { get; set; } = new int[0];
		public Bounds bounds { get; set; }

		public void Clear() { vertices = new Vector3[0]; uv = new Vector2[0]; colors = new Color[0]; triangles = new int[0]; }

		public void Clear(bool keepVertexLayout) { Clear(); }

		public void RecalculateBounds()
		{
			if (vertices.Length == 0) { bounds = new Bounds(); return; }
			Bounds b = new Bounds(vertices[0], Vector3.zero);
			foreach (Vector3 v in vertices) b.Encapsulate(v);
			bounds = b;
		}

		public void MarkDynamic() { }
	}

	public class MeshFilter : Component
	{
		Mesh m_mesh;
		public Mesh mesh
		{
			get { if ((object)m_mesh == null) m_mesh = new Mesh(); return m_mesh; }
			set { m_mesh = value; }
		}
	}

	public class Camera : Behaviour
	{
		public float fieldOfView { get; set; } = 60f;
		internal bool orthographic = false;
		internal float orthographicSize = 5f;
		internal float nearClipPlane = 0.3f;
		public float farClipPlane { get; set; } = 1000f;
		public float depth { get; set; }
		public int cullingMask { get; set; } = -1;
		public CameraClearFlags clearFlags { get; set; } = CameraClearFlags.Skybox;
		public Color backgroundColor { get; set; } = new Color(0.19f, 0.3f, 0.47f, 0f);
		public Rect rect { get; set; } = new Rect(0f, 0f, 1f, 1f);

		/// <summary>
		/// This returns main, whereas Unity gives the camera now rendering and null outside
		/// rendering.
		/// </summary>
		public static Camera current { get { return main; } }

		/// <summary>The first enabled camera tagged "MainCamera" or named "Main Camera".</summary>
		public static Camera main
		{
			get
			{
				// This falls back to the name "Main Camera", whereas Unity finds the main camera
				// by the tag alone.
				Camera byName = null;
				foreach (Object o in EngineLoop.SceneObjectsOfType(typeof(Camera), false))
				{
					Camera c = (Camera)o;
					if (!c.enabled) continue;
					if (c.gameObject.CompareTag("MainCamera")) return c;
					if ((object)byName == null && c.name == "Main Camera") byName = c;
				}
				return byName;
			}
		}

		internal Rect pixelRect
		{
			get { Rect r = rect; return new Rect(r.x * Screen.width, r.y * Screen.height, r.width * Screen.width, r.height * Screen.height); }
		}

		/// <summary>
		/// The setter ignores its value, whereas setting aspect in Unity overrides the ratio
		/// computed from the pixel rect.
		/// </summary>
		public float aspect { get { Rect r = pixelRect; return r.height == 0f ? 1f : r.width / r.height; } set { } }

		internal Matrix4x4 worldToCameraMatrix
		{
			get { return Matrix4x4.Scale(new Vector3(1f, 1f, -1f)) * transform.worldToLocalMatrix; }
		}

		internal Matrix4x4 cameraToWorldMatrix { get { return worldToCameraMatrix.inverse; } }

		internal Matrix4x4 projectionMatrix
		{
			get
			{
				if (orthographic)
				{
					float h = orthographicSize, w = h * aspect;
					return Matrix4x4.Ortho(-w, w, -h, h, nearClipPlane, farClipPlane);
				}
				return Matrix4x4.Perspective(fieldOfView, aspect, nearClipPlane, farClipPlane);
			}
		}

		public void CopyFrom(Camera other)
		{
			if ((object)other == null) return;
			fieldOfView = other.fieldOfView; orthographic = other.orthographic; orthographicSize = other.orthographicSize;
			nearClipPlane = other.nearClipPlane; farClipPlane = other.farClipPlane; depth = other.depth;
			cullingMask = other.cullingMask; clearFlags = other.clearFlags;
			backgroundColor = other.backgroundColor; rect = other.rect;
			transform.position = other.transform.position;
			transform.rotation = other.transform.rotation;
		}

		public void Render() { }

		public Vector3 WorldToViewportPoint(Vector3 position)
		{
			Vector3 cam = worldToCameraMatrix.MultiplyPoint3x4(position);
			Vector4 clip = projectionMatrix * new Vector4(cam.x, cam.y, cam.z, 1f);
			float w = clip.w == 0f ? 1f : clip.w;
			return new Vector3((clip.x / w + 1f) * 0.5f, (clip.y / w + 1f) * 0.5f, -cam.z);
		}

		public Vector3 ViewportToWorldPoint(Vector3 position)
		{
			// position.z is the distance from the camera
			float x = position.x * 2f - 1f, y = position.y * 2f - 1f, d = position.z;
			Vector3 cam;
			if (orthographic)
				cam = new Vector3(x * orthographicSize * aspect, y * orthographicSize, -d);
			else
			{
				float t = (float)Math.Tan(fieldOfView * Mathf.Deg2Rad * 0.5f);
				cam = new Vector3(x * t * aspect * d, y * t * d, -d);
			}
			return cameraToWorldMatrix.MultiplyPoint3x4(cam);
		}

		public Vector3 ViewportToScreenPoint(Vector3 position)
		{
			Rect r = pixelRect;
			return new Vector3(r.x + position.x * r.width, r.y + position.y * r.height, position.z);
		}

		internal Vector3 ScreenToViewportPoint(Vector3 position)
		{
			Rect r = pixelRect;
			return new Vector3(r.width == 0f ? 0f : (position.x - r.x) / r.width, r.height == 0f ? 0f : (position.y - r.y) / r.height, position.z);
		}

		public Vector3 WorldToScreenPoint(Vector3 position) { return ViewportToScreenPoint(WorldToViewportPoint(position)); }
		public Vector3 ScreenToWorldPoint(Vector3 position) { return ViewportToWorldPoint(ScreenToViewportPoint(position)); }

		internal Ray ViewportPointToRay(Vector3 position)
		{
			Vector3 near = ViewportToWorldPoint(new Vector3(position.x, position.y, nearClipPlane));
			Vector3 far = ViewportToWorldPoint(new Vector3(position.x, position.y, nearClipPlane + 1f));
			return new Ray(near, far - near);
		}

		public Ray ScreenPointToRay(Vector3 position) { return ViewportPointToRay(ScreenToViewportPoint(position)); }
	}

}
