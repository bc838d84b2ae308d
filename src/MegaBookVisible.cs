/*
 * Runs in edit mode as well as play mode; BookVisibility has an empty body.
 */
using UnityEngine;

[ExecuteInEditMode()]
public class MegaBookVisible : MonoBehaviour
{
    public void BookVisibility(float visi)
    {
    }
}
