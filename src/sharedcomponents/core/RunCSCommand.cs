/*
 * Runs when RunCSSignal fires, with the dispatched CSInstructionsInfo injected as request. The
 * request's command chooses between ShowConversation and ShowFAQ on the customer-service service
 * for the request's player. Any other command does nothing.
 */
using strange.extensions.command.impl;


namespace jalvabex.prirovex.sharedcomponents.core {
	public class RunCSCommand : Command {
        [Inject]
        public ICSService service { get; set; }

        [Inject]
        public CSInstructionsInfo request { get; set; }

    	public override void Execute () {
            switch (request.command) {
                case HelpShiftService.COMMANDS.SHOW_CONVERSATION:
                    service.ShowConversation(request.player);
                    break;
                case HelpShiftService.COMMANDS.SHOW_FAQ:
                    service.ShowFAQ(request.player);
                    break;
            }
        }
	}
}
