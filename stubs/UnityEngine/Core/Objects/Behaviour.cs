// Stand-in for Unity: UnityEngine.Behaviour (enabled, isActiveAndEnabled).
namespace UnityEngine
{
    public class Behaviour : Component
    {
        bool _enabled = true;

        public bool enabled
        {
            get => _enabled;
            set
            {
                if (_enabled == value) return;
                _enabled = value;
                if (this is MonoBehaviour mb) Engine.EnabledChanged(mb);
            }
        }

        public bool isActiveAndEnabled => _enabled && go != null && go.activeInHierarchy;
    }
}
