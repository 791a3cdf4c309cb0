using UnityEngine;

/// <summary>
/// Sword hitbox that damages at most one enemy per activation, until ResetDamageDealer is called.
/// </summary>
public class SwordDamageDealer : MonoBehaviour
{
public int damageAmount = 1; // El daño que inflige cada golpe de espada
public LayerMask enemyLayer; // Capa que contiene los enemigos (ej: "EnemyExplosionLayer", "SlimeLayer", "EnemyLayer")

private bool hasDealtDamage = false; // Flag para asegurar que el daño se inflige UNA SOLA VEZ por activación de la hitbox

private void OnTriggerEnter(Collider other)
{
    // 1. Verificar si el objeto tocado está en la capa correcta (Enemies)
    if (((1 << other.gameObject.layer) & enemyLayer) != 0)
    {
        // 2. Si ya se infligió daño en este activamiento de la espada, salir.
        if (hasDealtDamage)
        {
            return;
        }

        // 3. Intentar obtener el componente BossController del objeto tocado
        BossController boss = other.GetComponent<BossController>();
        if (boss != null)
        {
            boss.TakeDamage(damageAmount);
            hasDealtDamage = true; // Marcar que el daño ya fue infligido en este activamiento
            Debug.Log(other.name + " (Boss) recibió " + damageAmount + " de daño de la espada!");
        }
        else
        {
            // 4. Intentar obtener el componente SlimeMeleeController (para el Slime)
            SlimeMeleeController slime = other.GetComponent<SlimeMeleeController>();
            if (slime != null)
            {
                // The int damage is passed to the slime's float TakeDamage. With the default of 1,
                // a 30-health slime takes 30 swings.
                slime.TakeDamage(damageAmount);
                hasDealtDamage = true; // Marcar que el daño ya fue infligido en este activamiento
                Debug.Log(other.name + " recibió " + damageAmount + " de daño de la espada!");
            }
            else
            {
                // 5. Intentar obtener el componente EnemyExplosionController (para el Enemy Explosion)
                EnemyExplosionController explosionEnemy = other.GetComponent<EnemyExplosionController>();
                if (explosionEnemy != null)
                {
                    explosionEnemy.TakeDamage(damageAmount);
                    hasDealtDamage = true; // Marcar que el daño ya fue infligido en este activamiento
                    Debug.Log(other.name + " (Explosion Enemy) recibió " + damageAmount + " de daño de la espada!");
                }
            }
        }
    }
}

// Este método se llama desde el Animator para resetear el flag de daño
// al final de la animación de ataque.
public void ResetDamageDealer()
{
  hasDealtDamage = false;
    Debug.Log("Hitbox de espada reseteado.");
}
}
