/*
 * Marks an entity that carries its own TrackingState.
 */
namespace Torsalin.Common.Persistence
{
    public interface ITrackable
    {
        TrackingState TrackingState { get; set; }
    }
}
