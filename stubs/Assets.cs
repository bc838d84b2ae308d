// Replacements for the bought assets src/ calls, with only the members it uses:
// - Starter Assets: StarterAssetsInputs (the cursor and look flags) and UIVirtualJoystick (its output
//   event, raised by whatever moves the stick);
// - MegaBook: MegaBookBuilder, a page number kept between its first and last page, with next/prev; no mesh;
// - Compass Navigator Pro: CompassPro (the scene's instance and its OnPOIVisited event) and the
//   CompassProPOI marker component.
using UnityEngine;
using UnityEngine.Events;

namespace StarterAssets
{
    public class StarterAssetsInputs : MonoBehaviour
    {
        public bool cursorLocked = true;
        public bool cursorInputForLook = true;
    }
}

public class UIVirtualJoystick : MonoBehaviour
{
    public UnityEvent<Vector2> joystickOutputEvent;
}

public class MegaBookBuilder : MonoBehaviour
{
    public float page;
    public int pageCount = 10;

    public float MinPageVal() => 0f;
    public float MaxPageVal() => pageCount;
    public void NextPage() => page = Mathf.Clamp(page + 1f, MinPageVal(), MaxPageVal());
    public void PrevPage() => page = Mathf.Clamp(page - 1f, MinPageVal(), MaxPageVal());
}

namespace CompassNavigatorPro
{
    public class CompassPro : MonoBehaviour
    {
        private static CompassPro current;

        public UnityEvent<CompassProPOI> OnPOIVisited;

        /// <summary>
        /// The compass in the scene, looked up on first use.
        /// </summary>
        public static CompassPro instance
        {
            get
            {
                if (current == null) current = FindObjectOfType<CompassPro>();
                return current;
            }
        }
    }

    public class CompassProPOI : MonoBehaviour
    {
    }
}
