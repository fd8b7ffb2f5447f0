// Replaces StrangeIoC: names of the context's own bindings (CONTEXT_VIEW: the context view's GameObject).
namespace strange.extensions.context.api
{
    public enum ContextKeys
    {
        CONTEXT_VIEW
    }
}
