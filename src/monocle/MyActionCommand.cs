/*
 * Defines a callback holder and two commands: MyActionCommand invokes the injected callback, which
 * must be non-null, and MyActionNoCallbackCommand does nothing when executed.
 */
using System;
using strange.extensions.command.impl;

namespace jalvabex.prirovex.monocle {

	public class MyActionParams {
		public Action callback;
	}

	public class MyActionCommand : Command {
		[Inject]
		public PlayerService playerService {get;set;}
		
		[Inject]
		public MyActionParams parameters {get;set;}
		
		public override void Execute() {
			parameters.callback();
		}
	}

    public class MyActionNoCallbackCommand : Command {
        [Inject]
        public PlayerService playerService { get; set; }
        public override void Execute() {
        }
    }
}
