// Stand-in for Unity: UnityEngine.UI.SpriteState (a Selectable's sprite per state).
namespace UnityEngine.UI
{
    public struct SpriteState
    {
        public Sprite pressedSprite { get; set; }
    }
}
