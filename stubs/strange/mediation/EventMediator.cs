// Replaces StrangeIoC: the mediator base most of the game's mediators extend; here it is a plain Mediator.
namespace strange.extensions.mediation.impl
{
    public class EventMediator : Mediator
    {
    }
}
