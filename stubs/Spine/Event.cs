// Stand-in for the Spine runtime's Event: an event key fired by an animation timeline.
namespace Spine
{
    public class Event
    {
    }
}
