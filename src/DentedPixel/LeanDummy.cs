using UnityEngine;
using UnityEngine.Events;
using UnityEngine.Serialization;
#if UNITY_EDITOR
using UnityEditor;
#endif

namespace DentedPixel {
    /// <summary>
    ///     A dummy class used to allow a place where the LeanTween.cs script can run repeatable events in animations using LTRect such as the repeating GUI animations
    /// </summary>
    public class LeanDummy {
        //INTENTIONALLY EMPTY
    }

}
