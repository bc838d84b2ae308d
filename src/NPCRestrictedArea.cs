using UnityEngine;

/// <summary>
/// Editor-only outline of a restricted zone; the NPC reacts to its collider's layer, not to this
/// script.
/// </summary>
public class NPCRestrictedArea : MonoBehaviour
{
    // Hanya untuk visualisasi di Editor, tidak memengaruhi game secara langsung
    private void OnDrawGizmos()
    {
        Gizmos.color = new Color(1, 0, 0, 0.3f); // Merah transparan
        
        // Mencoba mendeteksi collider yang sedang digunakan dengan struktur parent-child transform yang benar
        BoxCollider boxCol = GetComponent<BoxCollider>();
        if (boxCol != null)
        {
            // Drawing in local space makes the gizmo follow the object's rotation and scale, as
            // the collider does.
            Gizmos.matrix = transform.localToWorldMatrix;
            // Menggambar kotak sesuai posisi lokal collider
            Gizmos.DrawCube(boxCol.center, boxCol.size);
            Gizmos.DrawWireCube(boxCol.center, boxCol.size);
            return;
        }

        SphereCollider sphereCol = GetComponent<SphereCollider>();
        if (sphereCol != null)
        {
            Gizmos.matrix = transform.localToWorldMatrix;
            // Uses the unscaled radius in a scaled matrix, so with non-uniform scale the drawn
            // sphere can differ from the collider.
            Gizmos.DrawSphere(sphereCol.center, sphereCol.radius);
            Gizmos.DrawWireSphere(sphereCol.center, sphereCol.radius);
            return;
        }
    }
}
