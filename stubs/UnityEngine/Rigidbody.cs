// Stand-in for UnityEngine.Rigidbody: Physics.Step integrates gravity, the forces added and drag.
namespace UnityEngine
{
	/// <summary>
	/// Collects forces between steps, and on Step adds gravity, those forces and drag to the
	/// velocities, then moves and turns the transform directly. A kinematic body only drops its
	/// collected forces. Unlike Unity, bodies never collide or sleep, collisionDetectionMode has no
	/// effect, and AddExplosionForce pushes the body without adding spin.
	/// </summary>
	public class Rigidbody : Component
	{
		Vector3 mVelocity = Vector3.zero;
		Vector3 mAngularVelocity = Vector3.zero;
		bool mIsKinematic;
		float mDrag;
		float mAngularDrag = 0.05f;
		float mMass = 1f;
		CollisionDetectionMode mCollisionDetectionMode = CollisionDetectionMode.Discrete;
		// Forces gathered since the last step: accelerations (per second) and velocity changes.
		Vector3 mAcceleration = Vector3.zero;
		Vector3 mVelocityChange = Vector3.zero;
		Vector3 mAngularAcceleration = Vector3.zero;
		Vector3 mAngularVelocityChange = Vector3.zero;

		public Vector3 velocity
		{
			get { return mVelocity; }
			set { mVelocity = value; }
		}

		public Vector3 angularVelocity
		{
			get { return mAngularVelocity; }
			set { mAngularVelocity = value; }
		}

		public bool isKinematic
		{
			get { return mIsKinematic; }
			set { mIsKinematic = value; }
		}

		public float drag
		{
			get { return mDrag; }
			set { mDrag = value; }
		}

		public float mass
		{
			get { return mMass; }
			set { mMass = value; }
		}

		public CollisionDetectionMode collisionDetectionMode
		{
			get { return mCollisionDetectionMode; }
			set { mCollisionDetectionMode = value; }
		}

		public void AddForce(Vector3 force, ForceMode mode)
		{
			switch (mode)
			{
				case ForceMode.Force:
					mAcceleration += force / mMass;
					break;
				case ForceMode.Acceleration:
					mAcceleration += force;
					break;
				case ForceMode.Impulse:
					mVelocityChange += force / mMass;
					break;
			}
		}

		// The body is taken as a unit cube, so its inertia is mass / 6 about every axis.
		public void AddTorque(Vector3 torque, ForceMode mode)
		{
			float inertia = mMass / 6f;
			switch (mode)
			{
				case ForceMode.Force:
					mAngularAcceleration += torque / inertia;
					break;
				case ForceMode.Acceleration:
					mAngularAcceleration += torque;
					break;
				case ForceMode.Impulse:
					mAngularVelocityChange += torque / inertia;
					break;
			}
		}

		// Pushes away from the explosion (lowered by upwardsModifier), falling off linearly to the radius.
		public void AddExplosionForce(float explosionForce, Vector3 explosionPosition, float explosionRadius, float upwardsModifier, ForceMode mode)
		{
			Vector3 position = transform.position;
			Vector3 centre = explosionPosition - Vector3.up * upwardsModifier;
			Vector3 offset = position - centre;
			float distance = Vector3.Distance(position, explosionPosition);
			if (explosionRadius > 0f && distance > explosionRadius)
			{
				return;
			}
			float scale = (explosionRadius > 0f) ? (1f - distance / explosionRadius) : 1f;
			AddForce(offset.normalized * (explosionForce * scale), mode);
		}

		internal void Step(float deltaTime)
		{
			if (mIsKinematic)
			{
				ClearForces();
				return;
			}
			mVelocity += (Physics.gravity + mAcceleration) * deltaTime + mVelocityChange;
			mVelocity = mVelocity * System.Math.Max(0f, 1f - mDrag * deltaTime);
			mAngularVelocity += mAngularAcceleration * deltaTime + mAngularVelocityChange;
			mAngularVelocity = mAngularVelocity * System.Math.Max(0f, 1f - mAngularDrag * deltaTime);
			ClearForces();

			Transform t = transform;
			t.position = t.position + mVelocity * deltaTime;
			float angle = mAngularVelocity.magnitude * deltaTime * Mathf.Rad2Deg;
			if (angle > 0f)
			{
				t.rotation = Quaternion.AngleAxis(angle, mAngularVelocity) * t.rotation;
			}
		}

		void ClearForces()
		{
			mAcceleration = Vector3.zero;
			mVelocityChange = Vector3.zero;
			mAngularAcceleration = Vector3.zero;
			mAngularVelocityChange = Vector3.zero;
		}
	}
}
