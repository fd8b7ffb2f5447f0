/*
 * Builds the tool's dependency context from a fixed queue of ten initializers. Each lifecycle
 * override of MVCSContext runs the base step first, then passes the same injection, mediation and
 * command binders to every queued initializer, in the order they were enqueued. The queue is
 * filled lazily in addCoreComponents. If mapBindings or Launch ran on an empty queue, their loops
 * would do nothing.
 */
using System.Collections.Generic;
using jalvabex.prirovex.sharedcomponents.popupmanager;
using jalvabex.prirovex.sharedcomponents.core;
using strange.extensions.command.api;
using strange.extensions.context.impl;
using strange.extensions.injector.api;
using strange.extensions.mediation.api;
using UnityEngine;

namespace jalvabex.prirovex.monocle.tools
{
	public class ST_Context : MVCSContext
	{
		protected CoreGameContextInitializer coreInitializer = new CoreGameContextInitializer();

		protected ST_ContextInitializer campaignEditorInitializer = new ST_ContextInitializer();

		protected CampaignViewContextInitializer MissionsViewInitializer = new CampaignViewContextInitializer();

		protected LogMessageViewContextInitializer LogMessageViewInitializer = new LogMessageViewContextInitializer();

		protected PopupManagerViewContextInitializer popupManagerViewInitializer = new PopupManagerViewContextInitializer();

		protected ConnectionErrorViewContextInitializer ConnectionErrorViewInitializer = new ConnectionErrorViewContextInitializer();

		protected StubServersContextInitializer serversContextInitializer = new StubServersContextInitializer();

		protected NativePlatformAuthContextInitializer nativePlatformAuthContextInitializer = new NativePlatformAuthContextInitializer();

		protected NotificationsContextInitializer notificationsContextInitializer = new NotificationsContextInitializer();

		protected LocalConfigContextInitializer localConfigContextInitializer = new LocalConfigContextInitializer();

		/// <summary>
		/// The queue order is the order every stage runs in, so one initializer's bindings are
		/// applied after those of the initializers ahead of it.
		/// </summary>
		protected Queue<IContextInitializer> initializers = new Queue<IContextInitializer>();

		public ST_Context(MonoBehaviour contextView)
			: base(contextView)
		{
		}

		protected void Init()
		{
			initializers.Enqueue(coreInitializer);
			initializers.Enqueue(campaignEditorInitializer);
			initializers.Enqueue(MissionsViewInitializer);
			initializers.Enqueue(LogMessageViewInitializer);
			initializers.Enqueue(popupManagerViewInitializer);
			initializers.Enqueue(ConnectionErrorViewInitializer);
			initializers.Enqueue(serversContextInitializer);
			initializers.Enqueue(nativePlatformAuthContextInitializer);
			initializers.Enqueue(notificationsContextInitializer);
			initializers.Enqueue(localConfigContextInitializer);
		}

		protected override void addCoreComponents()
		{
			base.addCoreComponents();
			// The Count check keeps a repeated addCoreComponents call from filling the queue a
			// second time, which would run each initializer twice.
			if (initializers.Count == 0)
			{
				Init();
			}
			// Enumerating a Queue does not dequeue anything, so the same initializers stay queued
			// for mapBindings and Launch.
			foreach (IContextInitializer initializer in initializers)
			{
				initializer.addCoreComponents(injectionBinder, mediationBinder, commandBinder);
			}
		}

		protected override void mapBindings()
		{
			// Base bindings are mapped first, then each initializer maps its own.
			base.mapBindings();
			foreach (IContextInitializer initializer in initializers)
			{
				initializer.mapBindings(injectionBinder, mediationBinder, commandBinder);
			}
		}

		public override void Launch()
		{
			// The base launch runs before any initializer's Launch.
			base.Launch();
			foreach (IContextInitializer initializer in initializers)
			{
				initializer.Launch(injectionBinder, mediationBinder, commandBinder);
			}
		}
	}
}
