/*
 * Declares the two StrangeIoC notification signals: one without a payload and one carrying a
 * string.
 */
using strange.extensions.signal.impl;

namespace jalvabex.prirovex.sharedcomponents.core
{
    public class NotificationReceivedSignal : Signal
    {
    }

    public class NotificationRegistrationCompletedSignal : Signal<string>
    {
    }
}
