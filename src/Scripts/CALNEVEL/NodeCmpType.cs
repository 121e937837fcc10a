/*
 * Node component kinds numbered from Breakable 0 to ClickWarp 20, followed by Future1 at 21 and
 * Future2 at 22. Every value depends on declaration order.
 */
namespace CALNEVEL
{
public enum NodeCmpType
{
	Breakable = 0,
	Spawner,
	SplitPath,
	Obstacle,
    Pickup,
    Switch,
    Merchant,
    Emberprint,
	Prop,
	Trunk,
	SplitArea,
	PlayerControl,
	WarpPortal,
    GameModeChoice,
    FishingSpot,
	Trigger,
	Event,
    CutScene,
    Clickable,
    TutorialAction,
    ClickWarp,
    Future1,
    Future2
}
}
