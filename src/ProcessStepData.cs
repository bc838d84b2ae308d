/*
 * Asset describing one ordering step, with a name, multi-line description and icon, created from
 * the editor's Create menu.
 */
using UnityEngine;

[CreateAssetMenu(fileName = "NewProcessStep", menuName = "Telrotor/MiniGames/ProcessStepData")]
public class ProcessStepData : ScriptableObject
{
    public string stepName;
    [TextArea(3, 10)]
    public string description;
    public Sprite stepIcon;
    public int correctOrderIndex; 
}
