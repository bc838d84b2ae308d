/*
 * Button handlers that change DialogSystem's stored female-voice preference, then find a
 * DialogSystem in the scene, if there is one, and have it replay the current line with the new
 * voice.
 */
using UnityEngine;

public class VoiceToggleController : MonoBehaviour
{
    public void ToggleVoice()
    {
        // Flips the stored value, whereas the two set methods give the same result however often
        // they are pressed.
        DialogSystem.useFemaleVoice = !DialogSystem.useFemaleVoice;
        Debug.Log($"Voice preference changed. Use Female: {DialogSystem.useFemaleVoice}");

        // Try to find active DialogSystem and refresh current voice
        DialogSystem ds = Object.FindFirstObjectByType<DialogSystem>();
        // When several DialogSystem objects exist, only the first one found is refreshed.
        if (ds != null)
        {
            ds.RefreshVoice();
        }
    }

    public void SetMaleVoice()
    {
        DialogSystem.useFemaleVoice = false;
        Debug.Log("Voice set to Male.");
        
        // Refresh logic
        DialogSystem ds = Object.FindFirstObjectByType<DialogSystem>();
        if (ds != null) ds.RefreshVoice();
    }

    public void SetFemaleVoice()
    {
        DialogSystem.useFemaleVoice = true;
        Debug.Log("Voice set to Female.");

        // Refresh logic
        DialogSystem ds = Object.FindFirstObjectByType<DialogSystem>();
        if (ds != null) ds.RefreshVoice();
    }
}
