// Replaces StrangeIoC: the MonoBehaviour that holds a context; views below it register with that context.
using UnityEngine;

namespace strange.extensions.context.impl
{
    public class ContextView : MonoBehaviour
    {
        public Context context { get; set; }
    }
}
