using UnityEngine;

/// <summary>
/// Attach to the "Return" button (or any GameObject with a UI Button component).
/// In the Button's OnClick(), drag the GameObject that has this script,
/// then select: BookReturnButton → ReturnFromBook()
/// </summary>
public class BookReturnButton : MonoBehaviour
{
    /// <summary>
    /// Hook this up to Button.onClick in the Inspector.
    /// </summary>
    public void ReturnFromBook()
    {
        // From inside the book scene, the manager is reached only through the static Instance. It
        // is null if no manager was ever created.
        if (BookSceneManager.Instance != null)
        {
            BookSceneManager.Instance.ReturnFromBook();
        }
        else
        {
            Debug.LogError("[BookReturnButton] BookSceneManager.Instance not found! Make sure BookSceneManager is on a DontDestroyOnLoad GameObject in the originating scene.");
        }
    }
}
