// Stand-in for UnityEngine.Renderer: keeps its materials; bounds come from the mesh and transform.
namespace UnityEngine
{
	public class Renderer : Component
	{
		bool mEnabled = true;
		Material mSharedMaterial;
		Material mInstance;

		public bool enabled
		{
			get { return mEnabled; }
			set { mEnabled = value; }
		}

		public Material sharedMaterial
		{
			get { return mSharedMaterial; }
			set { mSharedMaterial = value; }
		}

		// As in Unity, the first read gives this renderer its own copy of the shared material.
		public Material material
		{
			get
			{
				if (mSharedMaterial != null && mInstance != mSharedMaterial)
				{
					mInstance = new Material(mSharedMaterial);
					mInstance.name = mSharedMaterial.name + " (Instance)";
					mSharedMaterial = mInstance;
				}
				return mSharedMaterial;
			}
			set { mSharedMaterial = value; }
		}

		// World box of the mesh on this object (a point at the object without one).
		public Bounds bounds
		{
			get
			{
				Bounds local = new Bounds(Vector3.zero, Vector3.zero);
				MeshFilter filter = GetComponent<MeshFilter>();
				if (filter != null && filter.mesh != null && filter.mesh.vertexCount > 0)
				{
					Vector3[] vertices = filter.mesh.vertices;
					local = new Bounds(vertices[0], Vector3.zero);
					for (int i = 1; i < vertices.Length; i++)
					{
						local.Encapsulate(vertices[i]);
					}
				}
				return Collider.WorldBounds(transform, local);
			}
		}

		// Seen by an enabled camera: the bounds lie in its frustum.
		public bool isVisible
		{
			get
			{
				if (!mEnabled || !gameObject.active)
				{
					return false;
				}
				Object[] cameras = FindObjectsOfType(typeof(Camera));
				for (int i = 0; i < cameras.Length; i++)
				{
					Camera camera = (Camera)cameras[i];
					if (camera.enabled && camera.gameObject.active && GeometryUtility.TestPlanesAABB(GeometryUtility.CalculateFrustumPlanes(camera), bounds))
					{
						return true;
					}
				}
				return false;
			}
		}
	}
}
