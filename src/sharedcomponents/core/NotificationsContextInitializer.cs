/*
 * Adds notification wiring to a StrangeIoC context in two phases. addCoreComponents binds
 * NotificationsService as a cross-context singleton. mapBindings binds both notification signals
 * the same way and routes NotificationReceivedSignal to a command. Launch does nothing.
 */
using UnityEngine;
using strange.extensions.context.api;
using strange.extensions.command.api;
using strange.extensions.signal.impl;
using strange.extensions.mediation.api;
using strange.extensions.injector.api;
using jalvabex.prirovex.monocle;
using jalvabex.prirovex.monocle.notifications;

namespace jalvabex.prirovex.sharedcomponents.core
{
    public class NotificationsContextInitializer : IContextInitializer
    {
        public NotificationsContextInitializer (){}

        //IContextInitializer: method
        public void addCoreComponents(IInjectionBinder injectionBinder, IMediationBinder mediationBinder, ICommandBinder commandBinder)
        {
            injectionBinder.Bind<NotificationsService>().ToSingleton().CrossContext();
        }

        //IContextInitializer: method
        public void mapBindings(IInjectionBinder injectionBinder, IMediationBinder mediationBinder, ICommandBinder commandBinder)
        {
            // Both signals are cross-context singletons, so every context that injects them gets
            // the same instance, including NotificationsService.
            injectionBinder.Bind<NotificationRegistrationCompletedSignal>().ToSingleton().CrossContext();
            injectionBinder.Bind<NotificationReceivedSignal>().ToSingleton().CrossContext();
            // Binding the signal in the command binder makes each dispatch of
            // NotificationReceivedSignal run RecordPushNotificationCommand.
            commandBinder.Bind<NotificationReceivedSignal>().To<jalvabex.prirovex.monocle.RecordPushNotificationCommand>();
        }

        //IContextInitializer: method
        public void Launch(IInjectionBinder injectionBinder, IMediationBinder mediationBinder, ICommandBinder commandBinder)
        {
        }
    }
}
