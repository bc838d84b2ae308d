using UnityEngine;
using StarterAssets;

public class UICursorManager : MonoBehaviour
{
    public static UICursorManager Instance;

    private void Awake()
    {
        if (Instance == null)
        {
            Instance = this;
        }
        else
        {
            Destroy(gameObject);
        }
    }

    /// <summary>
    /// The cursor is unlocked and shown whatever enable is; the argument only switches look input.
    /// </summary>
    public void EnableCursor(bool enable)
    {
        Cursor.lockState = CursorLockMode.None; // Unlock cursor
        Cursor.visible = true; // Show visible cursor

        // The search runs on every call. Nothing else happens when no StarterAssetsInputs exists.
        StarterAssetsInputs inputs = FindObjectOfType<StarterAssetsInputs>();
        if (inputs != null)
        {
            inputs.cursorLocked = false; // Prevent visual state from locking it
            inputs.cursorInputForLook = !enable; // Stop player looking when UI is open
        }
    }
}
