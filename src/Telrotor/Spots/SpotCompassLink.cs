using UnityEngine;
using CompassNavigatorPro;

namespace Telrotor.Spots
{
    /// <summary>
    /// Bridges Compass Navigator Pro's POI-visited event to this object's SpotTrigger.
    /// </summary>
    [RequireComponent(typeof(SpotTrigger))]
    [RequireComponent(typeof(CompassProPOI))]
    public class SpotCompassLink : MonoBehaviour
    {
        private SpotTrigger spotTrigger;

        void Start()
        {
            spotTrigger = GetComponent<SpotTrigger>();

            // Listen to the Unity event 'OnPOIVisited' from the Compass Navigator Pro asset
            if (CompassPro.instance != null)
            {
                // The event is global, so every link receives every visit and filters on its own
                // GameObject below.
                CompassPro.instance.OnPOIVisited.AddListener(OnPOIVisitedLocally);
            }
            else
            {
                Debug.LogWarning("[SpotCompassLink] Sistem utama Compass Navigator (CompassPro) tidak ditemukan di scene!");
            }
        }

        void OnDestroy()
        {
            // Very important to remove the listener when this GameObject is destroyed to prevent memory leaks and errors
            if (CompassPro.instance != null)
            {
                // Without removing the listener, the singleton would keep calling into this
                // component after it has been destroyed.
                CompassPro.instance.OnPOIVisited.RemoveListener(OnPOIVisitedLocally);
            }
        }

        /// <summary>
        /// Triggered by Compass Navigator's built-in Unity Event when player approaches a waypoint.
        /// </summary>
        private void OnPOIVisitedLocally(CompassProPOI visitedPOI)
        {
            Debug.Log($"[SpotCompassLink] Compass mendeteksi kunjungan ke POI: {(visitedPOI != null ? visitedPOI.name : "NULL")}");
            
            // This only fires when the visited POI sits on this same GameObject, which
            // RequireComponent makes sure has a CompassProPOI.
            if (visitedPOI != null && visitedPOI.gameObject == this.gameObject)
            {
                Debug.Log($"[SpotCompassLink] Cocok dengan GameObject ini ({this.gameObject.name})! Memicu SpotTrigger...");
                if (spotTrigger != null)
                {
                    spotTrigger.TriggerSpotManually();
                }
            }
        }
    }
}
