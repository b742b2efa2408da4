// Stand-in for UnityEngine.Camera: orthographic projection maths only (every camera that projects is
// orthographic), nothing is drawn.
namespace UnityEngine
{
	public class Camera : Behaviour
	{
		CameraClearFlags mClearFlags = CameraClearFlags.Skybox;
		Color mBackgroundColor = new Color(0.19f, 0.3f, 0.47f, 0f);
		bool mOrthographic;
		float mOrthographicSize = 5f;
		const float NearClipPlane = 0.3f;
		const float FarClipPlane = 1000f;

		// The first enabled camera tagged MainCamera.
		public static Camera main
		{
			get
			{
				GameObject[] tagged = GameObject.FindGameObjectsWithTag("MainCamera");
				for (int i = 0; i < tagged.Length; i++)
				{
					Camera c = tagged[i].GetComponent<Camera>();
					if (c != null && c.enabled)
					{
						return c;
					}
				}
				return null;
			}
		}

		public static Camera mainCamera
		{
			get { return main; }
		}

		public CameraClearFlags clearFlags
		{
			get { return mClearFlags; }
			set { mClearFlags = value; }
		}

		public Color backgroundColor
		{
			get { return mBackgroundColor; }
			set { mBackgroundColor = value; }
		}

		public bool orthographic
		{
			get { return mOrthographic; }
			set { mOrthographic = value; }
		}

		public float orthographicSize
		{
			get { return mOrthographicSize; }
			set { mOrthographicSize = value; }
		}

		public float pixelWidth
		{
			get { return Screen.width; }
		}

		public float pixelHeight
		{
			get { return Screen.height; }
		}

		public float aspect
		{
			get { return pixelWidth / pixelHeight; }
		}

		// Camera space looks down -z, as in Unity (and OpenGL).
		public Matrix4x4 worldToCameraMatrix
		{
			get
			{
				Matrix4x4 m = Matrix4x4.TRS(transform.position, transform.rotation, Vector3.one).inverse;
				return Matrix4x4.Scale(new Vector3(1f, 1f, -1f)) * m;
			}
		}

		public Matrix4x4 projectionMatrix
		{
			get
			{
				float w = mOrthographicSize * aspect;
				return Matrix4x4.Ortho(-w, w, -mOrthographicSize, mOrthographicSize, NearClipPlane, FarClipPlane);
			}
		}

		// Pixels from the bottom left; z is the distance in front of the camera.
		public Vector3 WorldToScreenPoint(Vector3 position)
		{
			Vector3 v = worldToCameraMatrix.MultiplyPoint3x4(position);
			Vector3 ndc = projectionMatrix.MultiplyPoint(v);
			return new Vector3((ndc.x + 1f) * 0.5f * pixelWidth, (ndc.y + 1f) * 0.5f * pixelHeight, -v.z);
		}

		public Vector3 ScreenToWorldPoint(Vector3 position)
		{
			float nx = position.x / pixelWidth * 2f - 1f;
			float ny = position.y / pixelHeight * 2f - 1f;
			float h = mOrthographicSize;
			Vector3 v = new Vector3(nx * h * aspect, ny * h, -position.z);
			return worldToCameraMatrix.inverse.MultiplyPoint3x4(v);
		}
	}
}
