/*
 * Rebuilds a beat memo's timing list from a timeline's marker track: markers are taken in time
 * order, five evenly spaced times are added inside each gap between neighbours, and the finished
 * list is handed to the memo when Export is run from the context menu.
 */
using System.Collections.Generic;
using System.Linq;
using MornBeat;
using UnityEngine;
using UnityEngine.Timeline;

namespace MomottoCrash
{
    public class GameTimelineBeatExporter : MonoBehaviour
    {
        [SerializeField] private MornBeatMemoSo _beatMemo;
        [SerializeField] private TimelineAsset _timelineAsset;

        [ContextMenu("Export")]
        public void Export()
        {
            Debug.Log("Export");
            var list = new List<float>();

            var markerTrack = _timelineAsset.markerTrack;
            // -1 means no marker has been seen yet, so the first marker adds only its own time and
            // no fill.
            var prevTime = -1f;
            foreach (var marker in markerTrack.GetMarkers().OrderBy(x=>x.time))
            {
                var time = (float)marker.time;
                Debug.Log(time);
                if (prevTime >= 0)
                {
                    var diffTime = time - prevTime;

                    // Splits each gap into sixths: markers at 1.0 and 1.6 add 1.1, 1.2, 1.3, 1.4
                    // and 1.5.
                    list.Add(prevTime + (diffTime / 6) * 1);
                    list.Add(prevTime + (diffTime / 6) * 2);
                    list.Add(prevTime + (diffTime / 6) * 3);
                    list.Add(prevTime + (diffTime / 6) * 4);
                    list.Add(prevTime + (diffTime / 6) * 5);
                }
                
                list.Add(time);
                
                prevTime = time;
            }

            // With no markers the list is empty, and with one marker it holds a single time;
            // either way it is still passed to the memo.
            _beatMemo.OverrideTimingList(list);
        }
    }
}
