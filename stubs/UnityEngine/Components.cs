// Stand-in for Unity 4's built-in components and assets (UnityEngine.Camera, Material, Shader,
// Texture, Renderer, Rigidbody, Collider, WheelCollider, MeshCollider, Mesh, MeshFilter,
// Collision, AudioSource, ParticleSystem). No rendering, sound or physics solver: they hold the
// values the scripts write, and the host sets what the physics would (wheel rpm and ground).
using System.Collections.Generic;

namespace UnityEngine
{
	public sealed class Camera : Behaviour
	{
		public Rect rect = new Rect(0, 0, 1, 1);
		public Matrix4x4 projectionMatrix = Matrix4x4.identity;

		public void ResetProjectionMatrix()
		{
			projectionMatrix = Matrix4x4.identity;
		}

		public void ResetWorldToCameraMatrix()
		{
		}

		/// <summary>
		/// Enabled cameras on active scene objects only.
		/// </summary>
		public static Camera[] allCameras
		{
			get
			{
				List<Camera> found = new List<Camera>();
				foreach (Camera cam in Host.cameras)
				{
					if (cam.enabled && !cam.destroyed && cam.gameObject.activeInHierarchy)
					{
						found.Add(cam);
					}
				}
				return found.ToArray();
			}
		}

		/// <summary>
		/// The first enabled camera tagged MainCamera.
		/// </summary>
		public static Camera main
		{
			get
			{
				foreach (Camera cam in allCameras)
				{
					if (cam.gameObject.tag == "MainCamera")
					{
						return cam;
					}
				}
				return null;
			}
		}
	}

	public class Shader : Object
	{
		public static Shader Find(string name)
		{
			Shader s = new Shader();
			s.name = name;
			return s;
		}
	}

	public class Texture : Object
	{
	}

	public class Texture2D : Texture
	{
		internal readonly byte[] data;

		internal Texture2D(byte[] data)
		{
			this.data = data;
		}
	}

	public class Material : Object
	{
		readonly Dictionary<string, Color> colors = new Dictionary<string, Color>();

		public Material(Shader shader)
		{
			name = shader is null ? string.Empty : shader.name;
		}

		public Texture mainTexture;

		public void SetColor(string propertyName, Color color)
		{
			colors[propertyName] = color;
		}

		/// <summary>
		/// The "_Color" property; white until set.
		/// </summary>
		public Color color
		{
			get
			{
				Color c;
				return colors.TryGetValue("_Color", out c) ? c : new Color(1, 1, 1, 1);
			}
			set { colors["_Color"] = value; }
		}
	}

	public class Renderer : Component
	{
		public Material material;
	}

	public sealed class Rigidbody : Component
	{
		public Vector3 velocity;
		public Vector3 angularVelocity;
		public Vector3 centerOfMass;
		internal readonly List<Vector3[]> forces = new List<Vector3[]>();

		/// <summary>
		/// Kept for the host: there is no solver to apply it.
		/// </summary>
		public void AddForceAtPosition(Vector3 force, Vector3 position)
		{
			forces.Add(new Vector3[] { force, position });
		}
	}

	public class Collider : Component
	{
	}

	public struct JointSpring
	{
		public float spring;
	}

	public struct WheelHit
	{
		public Collider collider;
		public Vector3 point;
	}

	public sealed class WheelCollider : Collider
	{
		public float motorTorque;
		public float brakeTorque;
		public float radius = 0.5f;
		public float suspensionDistance = 0.3f;
		public JointSpring suspensionSpring;
		internal float rpmField;
		internal WheelHit ground;

		/// <summary>
		/// Set by the host.
		/// </summary>
		public float rpm { get { return rpmField; } }

		/// <summary>
		/// The ground the host put under the wheel; false in the air.
		/// </summary>
		public bool GetGroundHit(out WheelHit hit)
		{
			hit = ground;
			return ground.collider;
		}
	}

	public sealed class Mesh : Object
	{
		public Vector3[] vertices;
		public int[] triangles;
	}

	public sealed class MeshFilter : Component
	{
		public Mesh mesh;
	}

	public sealed class MeshCollider : Collider
	{
		public Mesh sharedMesh;
	}

	public sealed class Collision
	{
		readonly GameObject other;

		internal Collision(GameObject other)
		{
			this.other = other;
		}

		public GameObject gameObject { get { return other; } }
	}

	public sealed class AudioSource : Behaviour
	{
		public float volume = 1f;
		bool playing;

		public bool isPlaying { get { return playing; } }

		public void Play()
		{
			playing = true;
		}

		public void Stop()
		{
			playing = false;
		}
	}

	public sealed class ParticleSystem : Component
	{
		internal bool playing = true;

		public void Play()
		{
			playing = true;
		}

		public void Stop()
		{
			playing = false;
		}
	}
}
