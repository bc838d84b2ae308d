using UnityEngine;
using UnityEngine.UI;

namespace Telrotor.MiniGames.DefinitionMatching
{
    /// <summary>
    /// Represents a reusable Canvas Image line connection fitting exactly between two points.
    /// Includes active color management.
    /// </summary>
    [RequireComponent(typeof(RectTransform), typeof(Image))]
    public class UILineConnection : MonoBehaviour
    {
        [Header("State Colors")]
        public Color defaultColor = Color.white;
        public Color successColor = Color.green;
        public Color errorColor = Color.red;

        private RectTransform rectTransform;
        private Image lineImage;

        private void Awake()
        {
            rectTransform = GetComponent<RectTransform>();
            lineImage = GetComponent<Image>();
            lineImage.raycastTarget = false; // Prevent the line itself from blocking raycasts
            // The left-middle pivot makes anchoredPosition the line's start, so DrawLine only has
            // to set width and rotation around that point.
            rectTransform.pivot = new Vector2(0f, 0.5f); // Pivot anchored at left starting point
            
            // Default to idle color
            lineImage.color = defaultColor;
        }

        /// <summary>
        /// Updates the line connecting starting point to end point in local space coordinates.
        /// </summary>
        public void DrawLine(Vector2 posA, Vector2 posB)
        {
            // Position it at starting point
            rectTransform.anchoredPosition = posA;

            // Calculate difference and orientation
            Vector2 diff = posB - posA;
            // When both points coincide the length is 0 and the line has no width, which hides it
            // without deactivating it.
            float length = diff.magnitude;

            // Apply width and rotation
            rectTransform.sizeDelta = new Vector2(length, rectTransform.sizeDelta.y);
            // Atan2 covers all four quadrants; for a diff of (0, -10) it gives -90 degrees, so the
            // line points straight down.
            float angle = Mathf.Atan2(diff.y, diff.x) * Mathf.Rad2Deg;
            rectTransform.localEulerAngles = new Vector3(0f, 0f, angle);
        }

        /// <summary>
        /// State 0 is idle, 1 is success and 2 is error; any other index leaves the current color
        /// unchanged.
        /// </summary>
        public void SetColorState(int stateIndex)
        {
            switch (stateIndex)
            {
                case 0: lineImage.color = defaultColor; break;
                case 1: lineImage.color = successColor; break;
                case 2: lineImage.color = errorColor; break;
            }
        }
    }
}
