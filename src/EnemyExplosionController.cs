using UnityEngine;

/// <summary>
/// Explosion enemy that the sword can hurt; it is destroyed when its health reaches 0.
/// </summary>
public class EnemyExplosionController : MonoBehaviour
{
    [Header("Health")]
    public float maxHealth = 3f; // Salud máxima del enemigo
    private float currentHealth;

    void Start()
    {
        currentHealth = maxHealth; // Inicializar salud
    }

    // Método público para que el SwordDamageDealer lo llame
    public void TakeDamage(float amount)
    {
        currentHealth -= amount;
        Debug.Log("Enemigo explosivo recibió " + amount + " de daño. Salud restante: " + currentHealth);

        if (currentHealth <= 0)
        {
            Debug.Log("¡Enemigo explosivo destruido!");
            Destroy(gameObject);
        }
    }
}
