/*
 * Restarts the client by destroying the injected context view object and then loading the scene
 * named RestartScene.
 */
using strange.extensions.command.impl;
using strange.extensions.context.api;
using UnityEngine;
using UnityEngine.SceneManagement;

namespace jalvabex.prirovex.monocle
{

	public class RestartClientCommand : Command
	{

		[Inject(ContextKeys.CONTEXT_VIEW)]
		public GameObject contextView { get; set; }

		public override void Execute ()
		{
			Debug.Log ("RestartClientCommand");
			Object.Destroy (contextView);
			SceneManager.LoadScene ("RestartScene");
		}
	}

}
