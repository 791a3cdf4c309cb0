using UnityEngine;

/// <summary>
/// A trigger volume that teleports the player to destinoTeleport.
/// </summary>
public class Respawn : MonoBehaviour
{
    // Asignale a este campo la posición donde tiene que aparecer.
    public Transform destinoTeleport;

    // Este método se activa cuando algo entra en el collider.
    private void OnTriggerEnter(Collider other)
    {
        // Verificamos si el objeto que entró es el jugador (por seguridad y orden).
        if (other.CompareTag("Player") && destinoTeleport != null)
        {
            // Mueve al jugador a la posición del destino
            other.transform.position = destinoTeleport.position;
        }
    }
}
