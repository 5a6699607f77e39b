// Stand-in for the Unity engine: Camera and Screen. The camera renders nothing; it only projects points between
// the world and the screen, as a perspective camera filling the whole screen.
namespace UnityEngine
{
	/// <summary>
	/// A perspective camera looking along its transform's forward (+z) direction, with a vertical field of view of
	/// 60 degrees over the full Screen. Screen and viewport points have their origin at the bottom left; their z is
	/// the distance along the view direction. WorldToScreenPoint and ScreenToWorldPoint are each other's inverse,
	/// and ScreenPointToRay starts at the camera and passes through the world point shown at that screen point.
	/// </summary>
	public class Camera : Behaviour
	{
		/// <summary>tan(60° / 2): the half-height of the view at distance 1.</summary>
		const float TanHalfFov = 0.57735027f;

		public int cullingMask = -1;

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
			return new Vector3(0.5f + p.x / (p.z * TanHalfFov * Aspect) * 0.5f, 0.5f + p.y / (p.z * TanHalfFov) * 0.5f, p.z);
		}

		public Vector3 WorldToScreenPoint(Vector3 position)
		{
			return ViewportToScreenPoint(WorldToViewportPoint(position));
		}

		/// <summary>The world point shown at the screen point, position.z units along the view.</summary>
		public Vector3 ScreenToWorldPoint(Vector3 position)
		{
			Vector3 v = ScreenToViewportPoint(position);
			return transform.TransformPoint(ViewDirection(v) * v.z);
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
			return new Ray(transform.position, transform.TransformDirection(ViewDirection(position)).normalized);
		}

		/// <summary>The local direction through a viewport point, scaled so that its z is 1.</summary>
		static Vector3 ViewDirection(Vector3 viewport)
		{
			return new Vector3((viewport.x - 0.5f) * 2 * TanHalfFov * Aspect, (viewport.y - 0.5f) * 2 * TanHalfFov, 1);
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
