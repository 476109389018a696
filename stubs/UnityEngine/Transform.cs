// Stand-in for Unity 4's UnityEngine.Transform: a parent and children, with local and world
// position, rotation and scale kept consistent through the hierarchy.
using System.Collections.Generic;

namespace UnityEngine
{
	public class Transform : Component
	{
		internal Transform parentField;
		internal readonly List<Transform> children = new List<Transform>();
		internal Vector3 localPositionField;
		internal Quaternion localRotationField = Quaternion.identity;
		internal Vector3 localScaleField = Vector3.one;

		internal Transform()
		{
		}

		public Vector3 localPosition
		{
			get { return localPositionField; }
			set { localPositionField = value; }
		}

		public Vector3 localScale
		{
			get { return localScaleField; }
			set { localScaleField = value; }
		}

		public Vector3 localEulerAngles
		{
			get { return localRotationField.eulerAngles; }
			set { localRotationField = Quaternion.Euler(value); }
		}

		public Vector3 position
		{
			get { return parentField is null ? localPositionField : parentField.TransformPoint(localPositionField); }
			set { localPositionField = parentField is null ? value : parentField.InverseTransformPoint(value); }
		}

		public Quaternion rotation
		{
			get { return parentField is null ? localRotationField : parentField.rotation * localRotationField; }
			set { localRotationField = parentField is null ? value : Quaternion.Inverse(parentField.rotation) * value; }
		}

		public Vector3 eulerAngles
		{
			get { return rotation.eulerAngles; }
			set { rotation = Quaternion.Euler(value); }
		}

		public Vector3 forward { get { return rotation * Vector3.forward; } }
		public Vector3 up { get { return rotation * Vector3.up; } }

		internal Vector3 lossyScale
		{
			// Multiplies the scales axis by axis and ignores rotation. Under a rotated parent with
			// uneven scale, this differs from Unity, whose lossyScale takes rotation into account.
			get { return parentField is null ? localScaleField : Vector3.Scale(parentField.lossyScale, localScaleField); }
		}

		/// <summary>
		/// Setting it keeps the world pose.
		/// </summary>
		public Transform parent
		{
			get { return parentField; }
			set
			{
				Vector3 pos = position;
				Quaternion rot = rotation;
				Vector3 scale = lossyScale;
				if (!(parentField is null))
				{
					parentField.children.Remove(this);
				}
				parentField = value;
				if (!(value is null))
				{
					value.children.Add(this);
					Vector3 p = value.lossyScale;
					scale = new Vector3(scale.x / p.x, scale.y / p.y, scale.z / p.z);
				}
				localScaleField = scale;
				position = pos;
				rotation = rot;
			}
		}

		public bool IsChildOf(Transform parent)
		{
			return this == parent || (!(parentField is null) && parentField.IsChildOf(parent));
		}

		internal Vector3 TransformPoint(Vector3 point)
		{
			Vector3 p = localPositionField + localRotationField * Vector3.Scale(localScaleField, point);
			return parentField is null ? p : parentField.TransformPoint(p);
		}

		public Vector3 InverseTransformPoint(Vector3 point)
		{
			Vector3 p = parentField is null ? point : parentField.InverseTransformPoint(point);
			p = Quaternion.Inverse(localRotationField) * (p - localPositionField);
			return new Vector3(p.x / localScaleField.x, p.y / localScaleField.y, p.z / localScaleField.z);
		}

		/// <summary>
		/// A path of direct children by exact name, such as "Wheel/Wheel_FL/Wheel_FL_Collider".
		/// </summary>
		public Transform Find(string name)
		{
			Transform t = this;
			foreach (string part in name.Split('/'))
			{
				Transform next = null;
				foreach (Transform child in t.children)
				{
					if (child.gameObject.name == part && !child.destroyed)
					{
						next = child;
						break;
					}
				}
				if (next is null)
				{
					return null;
				}
				t = next;
			}
			return t;
		}

		public Transform FindChild(string name)
		{
			return Find(name);
		}

		public void LookAt(Transform target)
		{
			rotation = Quaternion.LookRotation(target.position - position, Vector3.up);
		}

		/// <summary>
		/// Turns about the object's own axes.
		/// </summary>
		public void Rotate(float xAngle, float yAngle, float zAngle)
		{
			localRotationField = localRotationField * Quaternion.Euler(xAngle, yAngle, zAngle);
		}

		/// <summary>
		/// Moves along the object's own axes.
		/// </summary>
		public void Translate(Vector3 translation)
		{
			position = position + rotation * translation;
		}
	}
}
