// Stand-in for UnityEngine.ParticleEmitter (legacy particles): keeps its settings; no particles are simulated.
namespace UnityEngine
{
	/// <summary>
	/// Keeps settings only: Emit, Simulate and ClearParticles do nothing here, where Unity's
	/// emitter spawns, advances and clears particles.
	/// </summary>
	public class ParticleEmitter : Component
	{
		bool mEmit = true;
		float mMinEnergy = 3f;
		float mMaxEnergy = 3f;
		float mMinSize = 0.1f;
		float mMaxSize = 0.1f;
		Vector3 mLocalVelocity = Vector3.zero;

		public bool emit
		{
			get { return mEmit; }
			set { mEmit = value; }
		}

		public float minEnergy
		{
			get { return mMinEnergy; }
			set { mMinEnergy = value; }
		}

		public float maxEnergy
		{
			get { return mMaxEnergy; }
			set { mMaxEnergy = value; }
		}

		public float minSize
		{
			get { return mMinSize; }
			set { mMinSize = value; }
		}

		public float maxSize
		{
			get { return mMaxSize; }
			set { mMaxSize = value; }
		}

		public Vector3 localVelocity
		{
			get { return mLocalVelocity; }
			set { mLocalVelocity = value; }
		}

		public void Emit()
		{
		}

		public void Emit(Vector3 pos, Vector3 velocity, float size, float energy, Color color, float rotation, float angularVelocity)
		{
		}

		public void Simulate(float deltaTime)
		{
		}

		public void ClearParticles()
		{
		}
	}
}
