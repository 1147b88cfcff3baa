// Engine stand-in (plain): the Timeline asset's marker track, with markers the host adds.
using System.Collections.Generic;

namespace UnityEngine.Timeline
{
    public interface IMarker
    {
        double time { get; }
    }

    public class Marker : IMarker
    {
        public double time { get; set; }
    }

    public class TrackAsset : ScriptableObject
    {
        private readonly List<IMarker> _markers = new();
        public void AddMarker(IMarker marker) => _markers.Add(marker);
        public IEnumerable<IMarker> GetMarkers() => _markers;
    }

    public class TimelineAsset : ScriptableObject
    {
        private TrackAsset _markerTrack;
        /// <summary>
        /// Created on first read here. Unity returns null until CreateMarkerTrack is called.
        /// </summary>
        public TrackAsset markerTrack => _markerTrack ??= CreateInstance<TrackAsset>();
    }
}
