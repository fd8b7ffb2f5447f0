// Replaces StrangeIoC: the [Inject] / [Inject(name)] attribute, in the global namespace as the code names it.
using System;

[AttributeUsage(AttributeTargets.Property | AttributeTargets.Field, AllowMultiple = false, Inherited = true)]
public class Inject : Attribute
{
    internal readonly object name;

    public Inject()
    {
    }

    public Inject(object name)
    {
        this.name = name;
    }
}
