/*
 * Asset holding an ordered array of dialog lines that DialogSystem steps through by index.
 */
using UnityEngine;

[CreateAssetMenu(fileName = "NewDialog", menuName = "Dialog/DialogData")]
public class DialogData : ScriptableObject
{
    public DialogLine[] dialogLines;
}
