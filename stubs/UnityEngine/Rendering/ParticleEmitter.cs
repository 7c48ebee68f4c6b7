// Stand-in for Unity: the legacy particle emitter. Its settings are kept; no particle is made or drawn.
namespace UnityEngine
{
    public class ParticleEmitter : Component
    {
        private bool m_emit = true;
        private float m_minEmission = 50f;
        private float m_maxEmission = 50f;
        private float m_minEnergy = 3f;
        private float m_maxEnergy = 3f;
        private Vector3 m_worldVelocity = Vector3.zero;

        public bool emit { get { return m_emit; } set { m_emit = value; } }
        public float minEmission { get { return m_minEmission; } set { m_minEmission = value; } }
        public float maxEmission { get { return m_maxEmission; } set { m_maxEmission = value; } }
        public float minEnergy { get { return m_minEnergy; } set { m_minEnergy = value; } }
        public float maxEnergy { get { return m_maxEnergy; } set { m_maxEnergy = value; } }
        public Vector3 worldVelocity { get { return m_worldVelocity; } set { m_worldVelocity = value; } }
        // Runs the emitter ahead by deltaTime: there are no particles to move.
        public void Simulate(float deltaTime)
        {
        }
    }
}
