// Stand-in for Unity: UnityEngine.Animator (parameters keep what is set; no state machine runs, so layers stay in
// their controller's default state with no transition and no clip).
using System.Collections.Generic;
using System.Text;

namespace UnityEngine
{
    public class Animator : Behaviour
    {
        List<AnimatorControllerParameter> _parameters = new List<AnimatorControllerParameter>();

        public RuntimeAnimatorController runtimeAnimatorController { get; set; }
        public float speed { get; set; } = 1f;
        public bool isInitialized => true;

        // The parameters set so far.
        public AnimatorControllerParameter[] parameters => _parameters.ToArray();

        // A copy made by Instantiate gets copies of the parameters.
        internal override void OnCloned()
        {
            base.OnCloned();
            _parameters = _parameters.ConvertAll(p => p.Copy());
        }

        AnimatorControllerParameter Find(int hash) => _parameters.Find(p => p.nameHash == hash);

        AnimatorControllerParameter Get(int hash, AnimatorControllerParameterType type)
        {
            AnimatorControllerParameter p = Find(hash);
            if (p == null)
            {
                p = new AnimatorControllerParameter { nameHash = hash, type = type };
                _parameters.Add(p);
            }
            return p;
        }

        public void SetBool(string name, bool value) => Get(StringToHash(name), AnimatorControllerParameterType.Bool).boolValue = value;
        public void SetBool(int id, bool value) => Get(id, AnimatorControllerParameterType.Bool).boolValue = value;
        public bool GetBool(string name) => GetBool(StringToHash(name));
        public bool GetBool(int id) => Find(id)?.boolValue ?? false;

        public void SetFloat(string name, float value) => Get(StringToHash(name), AnimatorControllerParameterType.Float).floatValue = value;

        // A trigger stays set until a transition consumes it; none runs here.
        public void SetTrigger(string name) => Get(StringToHash(name), AnimatorControllerParameterType.Trigger).boolValue = true;
        public void SetTrigger(int id) => Get(id, AnimatorControllerParameterType.Trigger).boolValue = true;

        public AnimatorStateInfo GetCurrentAnimatorStateInfo(int layerIndex) =>
            new AnimatorStateInfo { shortNameHash = runtimeAnimatorController?.defaultState == null ? 0 : StringToHash(runtimeAnimatorController.defaultState) };
        public AnimatorTransitionInfo GetAnimatorTransitionInfo(int layerIndex) => default(AnimatorTransitionInfo);
        public AnimatorClipInfo[] GetCurrentAnimatorClipInfo(int layerIndex) => new AnimatorClipInfo[0];

        // Back to the default values: bools and triggers off, floats zero.
        public void Rebind()
        {
            foreach (AnimatorControllerParameter p in _parameters)
            {
                p.boolValue = false;
                p.floatValue = 0f;
            }
        }

        // The CRC-32 of the name's UTF-8 bytes.
        public static int StringToHash(string name)
        {
            uint crc = 0xFFFFFFFFu;
            foreach (byte b in Encoding.UTF8.GetBytes(name ?? ""))
            {
                crc ^= b;
                for (int k = 0; k < 8; k++) crc = (crc & 1) != 0 ? (crc >> 1) ^ 0xEDB88320u : crc >> 1;
            }
            return unchecked((int)~crc);
        }
    }
}
