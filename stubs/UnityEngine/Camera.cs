// Stand-in for the Unity engine: Camera and Screen. The camera renders nothing; it only projects points between
// the world and the screen, as a perspective or orthographic camera filling the whole screen.
namespace UnityEngine
{
	/// <summary>
	/// A camera looking along its transform's forward (+z) direction over the full Screen: perspective with a
	/// vertical field of view of 60 degrees, or orthographic with a view orthographicSize world units half-high.
	/// Screen and viewport points have their origin at the bottom left; their z is the distance along the view
	/// direction. WorldToScreenPoint and ScreenToWorldPoint are each other's inverse, and ScreenPointToRay starts
	/// at the camera's plane and passes through the world point shown at that screen point.
	/// </summary>
	public class Camera : Behaviour
	{
		/// <summary>tan(60° / 2): the half-height of the perspective view at distance 1.</summary>
		const float TanHalfFov = 0.57735027f;

		public int cullingMask = -1;
		public bool orthographic;
		public float orthographicSize = 5f;

		internal override void OnAddedInternal()
		{
			base.OnAddedInternal();
			Physics.Parts.Add(this);
		}

		/// <summary>The first enabled camera on a live object tagged "MainCamera", or null.</summary>
		public static Camera main
		{
			get
			{
				foreach (Component c in Physics.Parts)
				{
					Camera camera = c as Camera;
					if (camera && camera.enabled && camera.gameObject.IsLive && camera.CompareTag("MainCamera"))
					{
						return camera;
					}
				}
				return null;
			}
		}

		static float Aspect
		{
			get { return (float)Screen.width / Screen.height; }
		}

		public Vector3 WorldToViewportPoint(Vector3 position)
		{
			Vector3 p = transform.InverseTransformPoint(position);
			float h = HalfHeight(p.z);
			return new Vector3(0.5f + p.x / (h * Aspect) * 0.5f, 0.5f + p.y / h * 0.5f, p.z);
		}

		public Vector3 WorldToScreenPoint(Vector3 position)
		{
			return ViewportToScreenPoint(WorldToViewportPoint(position));
		}

		/// <summary>The world point shown at the screen point, position.z units along the view.</summary>
		public Vector3 ScreenToWorldPoint(Vector3 position)
		{
			Vector3 v = ScreenToViewportPoint(position);
			return transform.TransformPoint(ViewPoint(v, v.z));
		}

		public Vector3 ScreenToViewportPoint(Vector3 position)
		{
			return new Vector3(position.x / Screen.width, position.y / Screen.height, position.z);
		}

		public Vector3 ViewportToScreenPoint(Vector3 position)
		{
			return new Vector3(position.x * Screen.width, position.y * Screen.height, position.z);
		}

		public Ray ScreenPointToRay(Vector3 position)
		{
			return ViewportPointToRay(ScreenToViewportPoint(position));
		}

		public Ray ViewportPointToRay(Vector3 position)
		{
			Vector3 near = ViewPoint(position, 0f);
			return new Ray(transform.TransformPoint(near), transform.TransformDirection(ViewPoint(position, 1f) - near).normalized);
		}

		/// <summary>Half the height of the view, in world units, at distance z along it.</summary>
		float HalfHeight(float z)
		{
			return orthographic ? orthographicSize : z * TanHalfFov;
		}

		/// <summary>The local point shown at a viewport point, at distance z along the view.</summary>
		Vector3 ViewPoint(Vector3 viewport, float z)
		{
			float h = HalfHeight(z);
			return new Vector3((viewport.x - 0.5f) * 2 * h * Aspect, (viewport.y - 0.5f) * 2 * h, z);
		}
	}

	/// <summary>The screen's size in pixels (480 x 320 unless the host sets it) and the cursor flag.</summary>
	public static class Screen
	{
		public static int width = 480;
		public static int height = 320;
		public static bool showCursor = true;
	}
}
