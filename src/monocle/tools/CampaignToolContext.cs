/*
 * StrangeIoC MVCS context for the campaign tool that hands its setup to a fixed queue of context
 * initializers. Each overridden phase first calls the base phase and then calls the same phase on
 * every initializer in enqueue order. Core components are bound in all initializers before any
 * mappings, and mappings come before any launch. The queue is filled lazily on the first
 * addCoreComponents call.
 */
using UnityEngine;
using strange.extensions.context.impl;
using strange.extensions.injector;
using strange.extensions.command.api;
using jalvabex.prirovex.sharedcomponents;
using jalvabex.prirovex.sharedcomponents.core;
using System.Collections.Generic;
using System.Collections;
using System.Security.Cryptography;
using jalvabex.prirovex.sharedcomponents.popupmanager;

namespace jalvabex.prirovex.monocle.tools
{
	public class CampaignToolContext : MVCSContext
	{
        
		/// <summary>
		/// Field initializers run before the base constructor, so these objects and the queue exist
		/// when the base context starts binding from inside its constructor.
		/// </summary>
		protected CoreGameContextInitializer coreInitializer = new CoreGameContextInitializer();
		protected CampaignToolContextInitializer campaignEditorInitializer = new CampaignToolContextInitializer();
		protected CampaignViewContextInitializer MissionsViewInitializer = new CampaignViewContextInitializer();
		protected LogMessageViewContextInitializer LogMessageViewInitializer = new LogMessageViewContextInitializer();
		protected PopupManagerViewContextInitializer popupManagerViewInitializer = new PopupManagerViewContextInitializer();
		protected ConnectionErrorViewContextInitializer ConnectionErrorViewInitializer = new ConnectionErrorViewContextInitializer();
		protected StubServersContextInitializer serversContextInitializer = new StubServersContextInitializer();
		protected NativePlatformAuthContextInitializer nativePlatformAuthContextInitializer = new NativePlatformAuthContextInitializer();
		protected NotificationsContextInitializer notificationsContextInitializer = new NotificationsContextInitializer();
		protected LocalConfigContextInitializer localConfigContextInitializer = new LocalConfigContextInitializer();
		protected FtuePopupViewContextInitializer FtuePopupViewInitializer = new FtuePopupViewContextInitializer();
		protected GuildViewContextInitializer guildViewContextInitializer = new GuildViewContextInitializer();
		protected ChatViewContextInitializer chatViewContextInitializer = new ChatViewContextInitializer();

		/// <summary>
		/// The queue is walked with foreach and never dequeued, so the same initializers serve all
		/// three phases.
		/// </summary>
		protected Queue<IContextInitializer> initializers = new Queue<IContextInitializer>();

		public CampaignToolContext(MonoBehaviour contextView) : base(contextView)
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
			initializers.Enqueue(FtuePopupViewInitializer);
			initializers.Enqueue(guildViewContextInitializer);
			initializers.Enqueue(chatViewContextInitializer);
		}

		/// Override to bind CORE COMPONENTS -- this is where we
		/// bind Model, Services, etc.
		protected override void addCoreComponents()
		{
			base.addCoreComponents();
			// Init runs here rather than in the constructor because the constructor body runs only
			// after the base constructor. The empty check keeps a repeated call from enqueuing
			// every initializer twice.
			if(initializers.Count == 0)
			{
				Init();
			}
			foreach(IContextInitializer initializer in initializers)
			{
				// Core game bindings come first, so the later campaign, view and server
				// initializers bind on top of them.
				initializer.addCoreComponents(injectionBinder, mediationBinder, commandBinder);
			}
		}
		/// Override to set up BINDINGS within the Command system.
		/// This is also where you should override to bind any
		/// Extensions you may be using.
		protected override void mapBindings()
		{
			// The base mappings are set up before any initializer adds its own.
			base.mapBindings();
			foreach(IContextInitializer initializer in initializers)
			{
				initializer.mapBindings(injectionBinder, mediationBinder, commandBinder);
			}
		}
		/// Override to start the application. MVCSContext begins
		/// by launching any ICommand that is bound to a
		/// ContextEvent.STARTUP event.
		public override void Launch()
		{
			// The base launch runs first, and then each initializer gets its Launch call in queue
			// order.
			base.Launch();
			foreach(IContextInitializer initializer in initializers)
			{
				initializer.Launch(injectionBinder, mediationBinder, commandBinder);
			}
		}
	}
}
