// Replaces StrangeIoC: a mediator, the component the framework adds beside a view and injects;
// OnRegister runs once it is injected, OnRemove when its view is destroyed.
using UnityEngine;

namespace strange.extensions.mediation.impl
{
    public class Mediator : MonoBehaviour
    {
        public virtual void OnRegister()
        {
        }

        public virtual void OnRemove()
        {
        }
    }
}
