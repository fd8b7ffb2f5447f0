/*
 * State contract: entered with a view and state data, updated, hidden, exited; reports input
 * permission.
 */
namespace jalvabex.prirovex.monocle
{
    public interface IBattleStageState
    {
        bool OnEnterState(BattleStageView view, BattleStageViewStateData battleStateData);
        bool OnExitState();
        void OnUpdateState();
        void OnHide();
        bool AllowUserInput();
    }
}
