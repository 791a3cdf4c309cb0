using UnityEngine;

/// <summary>
/// Pickup that the player collects on contact. It needs a trigger collider on one of the two
/// objects.
/// </summary>
public class StoneCollectable : MonoBehaviour
{
[Header("Visuals & Audio")]
public GameObject collectEffectPrefab; // Efecto de partículas al recolectar
public AudioClip collectSound;         // Sonido de recolección

// Este método se llama cuando otro Collider (marcado como Trigger) entra en el Collider de este objeto (isTrigger = true).
private void OnTriggerEnter(Collider other)
{
    // Verificar si el objeto que colisionó tiene el script PlayerController
    PlayerController player = other.GetComponent<PlayerController>();
    if (player != null)
    {
        // Intentar recolectar la piedra. CollectStone() en PlayerController
        // se encargará de añadir la piedra al inventario y actualizar la UI.
        if (player.CollectStone())
        {
            // Reproducir efecto de partículas si se ha asignado uno
            if (collectEffectPrefab != null)
            {
                Instantiate(collectEffectPrefab, transform.position, Quaternion.identity);
            }

            // Reproducir sonido de recolección si se ha asignado uno
            if (collectSound != null)
            {
                // PlayClipAtPoint spawns its own temporary source, so the sound keeps playing
                // after this object is deactivated.
                AudioSource.PlayClipAtPoint(collectSound, transform.position);
            }

            // Desactivar el GameObject de la piedra en lugar de destruirlo.
            // El GameObject quedará inactivo y será visible en la jerarquía del editor.
            gameObject.SetActive(false);
            Debug.Log("Piedra '" + gameObject.name + "' recogida por el jugador.");
        }
    }
}
}
