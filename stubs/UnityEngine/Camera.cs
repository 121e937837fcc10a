// Part of the stand-in for the Unity engine: Camera, whose settings are kept and whose screen/world mapping is computed.
using System;

namespace UnityEngine
{
	public class Camera : Behaviour
	{
		[SerializeField]
		internal bool m_Orthographic;
		[SerializeField]
		internal float m_OrthographicSize = 5f;
		[SerializeField]
		internal float m_FieldOfView = 60f;

		public bool orthographic
		{
			get { return m_Orthographic; }
			set { m_Orthographic = value; }
		}

		public float orthographicSize
		{
			get { return m_OrthographicSize; }
			set { m_OrthographicSize = value; }
		}

		public float fieldOfView
		{
			get { return m_FieldOfView; }
			set { m_FieldOfView = value; }
		}

		public CameraClearFlags clearFlags { get; set; } = CameraClearFlags.Skybox;
		public Color backgroundColor { get; set; } = new Color(0.19215687f, 0.3019608f, 0.4745098f, 0f);
		public float nearClipPlane { get; set; } = 0.3f;
		public float farClipPlane { get; set; } = 1000f;
		public int cullingMask { get; set; } = -1;
		public bool useOcclusionCulling { get; set; } = true;
		public float depth { get; set; }
		public RenderTexture targetTexture { get; set; }

		private float pixelWidth { get { return targetTexture != null ? targetTexture.width : Screen.width; } }
		private float pixelHeight { get { return targetTexture != null ? targetTexture.height : Screen.height; } }

		public float aspect
		{
			get { return pixelWidth / pixelHeight; }
		}

		// The engine draws the camera's view into targetTexture here; nothing is drawn in the stand-in.
		public void Render()
		{
		}

		public Vector3 ViewportToWorldPoint(Vector3 position)
		{
			float halfHeight = m_Orthographic ? m_OrthographicSize : position.z * (float)Math.Tan(m_FieldOfView * 0.5f * Mathf.Deg2Rad);
			float halfWidth = halfHeight * aspect;
			Vector3 local = new Vector3((position.x * 2f - 1f) * halfWidth, (position.y * 2f - 1f) * halfHeight, position.z);
			Transform t = transform;
			return t.position + t.rotation * local;
		}

		public Vector3 WorldToViewportPoint(Vector3 position)
		{
			Transform t = transform;
			Vector3 local = Quaternion.Inverse(t.rotation) * (position - t.position);
			float halfHeight = m_Orthographic ? m_OrthographicSize : local.z * (float)Math.Tan(m_FieldOfView * 0.5f * Mathf.Deg2Rad);
			float halfWidth = halfHeight * aspect;
			return new Vector3(local.x / halfWidth * 0.5f + 0.5f, local.y / halfHeight * 0.5f + 0.5f, local.z);
		}

		public Vector3 ScreenToWorldPoint(Vector3 position)
		{
			return ViewportToWorldPoint(new Vector3(position.x / pixelWidth, position.y / pixelHeight, position.z));
		}
	}
}
