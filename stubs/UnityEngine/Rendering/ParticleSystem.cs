// Stand-in for Unity: UnityEngine.ParticleSystem (play state and module settings kept; no particles are made).
namespace UnityEngine
{
    public class ParticleSystem : Component
    {
        bool _paused;
        bool _emissionEnabled = true;
        float _rateOverTime = 10f;
        float _duration = 5f;
        Color _startColor = Color.white;
        ParticleSystemShapeType _shapeType = ParticleSystemShapeType.Cone;
        SkinnedMeshRenderer _skinnedMeshRenderer;

        // The modules are views on the system: what is set through a copy is set on the system.
        public struct EmissionModule
        {
            internal ParticleSystem ps;
            public bool enabled { get => ps._emissionEnabled; set => ps._emissionEnabled = value; }
            /// <summary>
            /// A float in this stub, where Unity's rateOverTime is a MinMaxCurve.
            /// </summary>
            public float rateOverTime { get => ps._rateOverTime; set => ps._rateOverTime = value; }
        }

        public struct MainModule
        {
            internal ParticleSystem ps;
            public float duration { get => ps._duration; set => ps._duration = value; }
            public Color startColor { get => ps._startColor; set => ps._startColor = value; }
        }

        public struct ShapeModule
        {
            internal ParticleSystem ps;
            public ParticleSystemShapeType shapeType { get => ps._shapeType; set => ps._shapeType = value; }
            public SkinnedMeshRenderer skinnedMeshRenderer { get => ps._skinnedMeshRenderer; set => ps._skinnedMeshRenderer = value; }
        }

        public EmissionModule emission => new EmissionModule { ps = this };
        public MainModule main => new MainModule { ps = this };
        public ShapeModule shape => new ShapeModule { ps = this };

        public bool isPaused => _paused;

        public void Play(bool withChildren = true)
        {
            foreach (ParticleSystem ps in Systems(withChildren)) ps._paused = false;
        }

        public void Pause(bool withChildren = true)
        {
            foreach (ParticleSystem ps in Systems(withChildren)) ps._paused = true;
        }

        public void Stop(bool withChildren = true)
        {
            // Stop only clears the paused flag in this stub. Unity also stops emission and reports
            // the system as stopped, which this stub cannot tell apart from playing.
            foreach (ParticleSystem ps in Systems(withChildren)) ps._paused = false;
        }

        // Removes the live particles; there are none.
        public void Clear(bool withChildren = true)
        {
        }

        ParticleSystem[] Systems(bool withChildren) => withChildren ? GetComponentsInChildren<ParticleSystem>(true) : new[] { this };
    }
}
