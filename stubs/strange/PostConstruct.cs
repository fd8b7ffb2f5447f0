// Replaces StrangeIoC: [PostConstruct] marks a method run after the object's [Inject] members are filled.
using System;

[AttributeUsage(AttributeTargets.Method, AllowMultiple = false, Inherited = true)]
public class PostConstruct : Attribute
{
}
