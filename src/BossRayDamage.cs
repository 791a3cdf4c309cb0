using UnityEngine;

public class BossRayDamage : MonoBehaviour
{
   
    public float damageAmount = 1f; // Cantidad de daño que hace el rayo al jugador.
    public LayerMask playerLayer; // El layer donde se encuentra el jugador para detectar la colisión.

 
    /// <summary>
    /// Damages once per entry into the trigger; staying inside the beam does no further damage.
    /// Both the layer mask and a PlayerController on the same collider object are needed.
    /// </summary>
    private void OnTriggerEnter(Collider other)
    {
        // Verifica si el objeto con el que colisiona está en el playerLayer.
        if (((1 << other.gameObject.layer) & playerLayer) != 0)
        {
            // Si el objeto colisionado es el jugador, intenta obtener el PlayerController.
            PlayerController player = other.GetComponent<PlayerController>();
            if (player != null)
            {
                player.TakeDamage(damageAmount); // Aplica el daño al jugador.
                Debug.Log($"Boss Ray: El jugador recibió {damageAmount} de daño!");
             
            }
        }

   
    }

    private void OnTriggerStay(Collider other)
    {
    }
}
