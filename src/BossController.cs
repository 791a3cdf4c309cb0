/*
 * Other code drives the boss from outside: WakeUpBoss starts the fight, TakeDamage lowers health,
 * and ApplyPunchDamageEvent applies punch damage. Each frame, Update decides whether to punch,
 * walk toward the player, or start the beam coroutine. The flags isDormant, isAwakening, canMove,
 * isAttacking and canPunch are shared between Update and the coroutines, and each gates the
 * others. Punch and beam both set isAttacking, so neither can begin while the other runs. One
 * AudioSource carries both the looping footsteps and the one-shot effects.
 */
using System.Collections; // Añadido para usar Corrutinas
using TMPro;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

/// <summary>
/// Boss state runs dormant, then awakening (2 s), then chasing; it stops to punch when in range and
/// fires beams at half health or below. When health reaches 0 it plays its death for 5 s, then loads
/// the "Win" scene.
/// </summary>
public class BossController : MonoBehaviour
{
    [Header("Boss Stats")]
    public float maxHealth = 10f;
    /// <summary>
    /// Starts at maxHealth in Awake and is clamped at 0 in TakeDamage. Reaching 0 means defeated,
    /// and TakeDamage returns early after that.
    /// </summary>
    private float currentHealth;
    public float moveSpeed = 3f;

    [Header("Attack Settings")]
    public float rayAttackThreshold = 0.5f;
    public float rayAttackInterval = 5f;
    public GameObject rayPrefab;
    public Transform raySpawnPointTransform;
    public float raySpawnHeight = 1f;
    /// <summary>
    /// How long the boss stays stopped after spawning a beam. Nothing in this class destroys the
    /// spawned beam.
    /// </summary>
    public float rayDuration = 1.5f;

    [Header("Melee Attack Settings (Punch)")]
    public float punchAttackRange = 2f;
    public float punchAttackDamage = 1f;
    public float punchAttackCooldown = 2f;
    /// <summary>
    /// False from the moment a punch starts until PunchCooldown finishes.
    /// </summary>
    private bool canPunch = true;

    [Header("Boss States")]
    private bool isDormant = true;

    [Header("References")]
    public Slider healthBarSlider;
    public TextMeshProUGUI healthText;
    public Transform playerTransform;
    public Animator bossAnimator;
    public Renderer bossRenderer;
    /// <summary>
    /// Captured in Awake. Both the hit flash and the death coroutine restore it.
    /// </summary>
    private Color originalColor;

    [Header("Player Reference for Damage")]
    public PlayerController playerControllerReference;

    private bool isAwakening = false;
    private bool canMove = false;
    private bool isAttacking = false;
    /// <summary>
    /// Also serves as a running-cycle marker. Update starts a new beam only while this is null, and
    /// it is cleared only after the interval wait.
    /// </summary>
    private Coroutine rayAttackCoroutine;
    private Coroutine damageColorCoroutine;
    private Coroutine punchAttackCoroutine;

    // Variables de sonido del jefe
    [Header("Boss Sound Effects")]
    public AudioClip awakenSound;
    public AudioClip punchAttackSound;
    public AudioClip rayAttackSound;
    public AudioClip bossDamageSound;
    public AudioClip bossDieSound;
    public AudioClip bossMovementSound;
    private AudioSource bossAudioSource;

    private void Awake()
    {
        // Health is filled once here, so changing maxHealth later does not refill it.
        currentHealth = maxHealth;

        // Obtener o añadir el AudioSource del jefe
        bossAudioSource = GetComponent<AudioSource>();
        if (bossAudioSource == null)
        {
            bossAudioSource = gameObject.AddComponent<AudioSource>();
            Debug.LogWarning("BossController: AudioSource no encontrado, se ha añadido uno automáticamente. Asegúrate de configurar los clips de audio en el Inspector.");
        }
        // Asegurarse de que el AudioSource no se reproduzca al inicio y sea de 3D si es requerido (aunque el defecto es 2D, es mejor que el usuario lo configure en el inspector)
        bossAudioSource.loop = false;
        bossAudioSource.playOnAwake = false;


        if (healthBarSlider != null)
        {
            // The bar is hidden but its value is still set, so it is already correct when
            // WakeUpBoss shows it.
            healthBarSlider.gameObject.SetActive(false);
            UpdateHealthBarUI();
        }

        if (playerTransform == null)
        {
            // Fallback lookup by tag, used when no transform was assigned.
            GameObject playerObj = GameObject.FindGameObjectWithTag("Player");
            if (playerObj != null)
            {
                playerTransform = playerObj.transform;
            }
            else
            {
                Debug.LogError("BossController: No se encontró un GameObject con la etiqueta 'Player'. Asigna el Player Transform manualmente.");
            }
        }

        if (playerControllerReference == null && playerTransform != null)
        {
            playerControllerReference = playerTransform.GetComponent<PlayerController>();
            if (playerControllerReference == null)
            {
                Debug.LogWarning("BossController: PlayerController no encontrado en el Player Transform. Asigna playerControllerReference manualmente.");
            }
        }

        if (bossAnimator == null)
        {
            Debug.LogWarning("BossController: No se ha asignado el Animator del jefe. Algunas animaciones podrían no funcionar.");
        }

        if (bossRenderer != null)
        {
            // Reading .material gives this renderer its own material instance, so color changes
            // affect only this boss.
            originalColor = bossRenderer.material.color;
        }
        else
        {
            Debug.LogWarning("BossController: No se ha asignado el Renderer del jefe. El efecto de color al recibir daño no funcionará.");
        }

        isDormant = true;
        isAwakening = false;
        canMove = false;
        isAttacking = false;
        canPunch = true;
        Debug.Log("BossController: Jefe iniciado en estado DORMIDO.");
    }

    private void Update()
    {
        if (!isDormant && !isAwakening && canMove && !isAttacking && playerTransform != null)
        {
            float distanceToPlayer = Vector3.Distance(transform.position, playerTransform.position);

            // The punch needs both range and a finished cooldown. During cooldown the boss keeps
            // walking even when close; for example, at 1.5 units with canPunch false it keeps
            // stepping toward the player.
            if (distanceToPlayer <= punchAttackRange && canPunch)
            {
                StartPunchAttack();
            }
            else
            {
                // The vector is normalized before y is zeroed, so height difference reduces ground
                // speed. For example, (0.6, 0.8, 0) becomes (0.6, 0, 0), and at moveSpeed 3 the
                // boss covers 1.8 units/s.
                Vector3 directionToPlayer = (playerTransform.position - transform.position).normalized;
                directionToPlayer.y = 0;
                transform.position += directionToPlayer * moveSpeed * Time.deltaTime;
                // Aims at a point at the boss's own height, so it turns only around the vertical
                // axis.
                transform.LookAt(new Vector3(playerTransform.position.x, transform.position.y, playerTransform.position.z));

                // Lógica de animación de movimiento y sonido
                if (bossAnimator != null)
                {
                    // This falls near zero only when the player is almost straight above or below
                    // the boss.
                    if (directionToPlayer.magnitude > 0.01f)
                    {
                        bossAnimator.SetBool("IsMoving", true);
                        // Reproducir sonido de movimiento si aún no está sonando
                        if (bossMovementSound != null && bossAudioSource != null && !bossAudioSource.isPlaying)
                        {
                            bossAudioSource.clip = bossMovementSound;
                            bossAudioSource.loop = true; // Sonido de pasos en loop
                            bossAudioSource.Play();
                        }
                    }
                    else
                    {
                        bossAnimator.SetBool("IsMoving", false);
                        // Detener el sonido de movimiento si no se mueve
                        if (bossAudioSource != null && bossAudioSource.isPlaying && bossAudioSource.clip == bossMovementSound)
                        {
                            bossAudioSource.Stop();
                        }
                    }
                }
            }
        }
        else
        {
            // Si no puede moverse o está atacando/despertando, detener animación y sonido de movimiento
            if (bossAnimator != null)
            {
                // This branch also runs during punches and beams, so walking animation and
                // footsteps stop while attacking.
                bossAnimator.SetBool("IsMoving", false);
            }
            if (bossAudioSource != null && bossAudioSource.isPlaying && bossAudioSource.clip == bossMovementSound)
            {
                bossAudioSource.Stop();
            }
        }

        // Checked every frame, so at or below half health (5 of 10 by default) a new beam starts
        // rayAttackInterval after the last finishes: 1 s windup, rayDuration, then the interval.
        if (!isDormant && !isAwakening && !isAttacking && currentHealth <= maxHealth * rayAttackThreshold && rayAttackCoroutine == null)
        {
            rayAttackCoroutine = StartCoroutine(RayAttackSequence());
        }
    }

    public void WakeUpBoss()
    {
        // Only the first call has effect; later calls return here.
        if (!isDormant) return;

        isDormant = false;
        isAwakening = true;
        canMove = false;
        isAttacking = false;

        Debug.Log("BossController: Jefe ha recibido la señal de DESPERTAR.");

        if (healthBarSlider != null)
        {
            healthBarSlider.gameObject.SetActive(true);
            UpdateHealthBarUI();
        }

        if (bossAnimator != null)
        {
            // "Awaken" and the other trigger names must match parameters in the boss's Animator.
            bossAnimator.SetTrigger("Awaken");
            Debug.Log("BossController: Reproduciendo animación de despertar del jefe.");
        }

        // Reproducir sonido de despertar (one-shot)
        if (awakenSound != null && bossAudioSource != null)
        {
            bossAudioSource.PlayOneShot(awakenSound);
        }

        // A fixed 2 s wait, independent of the animation's real length.
        StartCoroutine(SimulateAwakeningDelay(2f));
    }

    private IEnumerator SimulateAwakeningDelay(float duration)
    {
        yield return new WaitForSeconds(duration);
        EndAwakening();
    }

    public void EndAwakening()
    {
        // Calling this before WakeUpBoss does not make the boss move, because Update still checks
        // isDormant.
        isAwakening = false;
        canMove = true;
        Debug.Log("BossController: Jefe ha terminado de despertar. Puede moverse y atacar.");
    }

    public void TakeDamage(float damage)
    {
        // Ya derrotado: los golpes siguientes no vuelven a llamar a Die
        if (currentHealth <= 0) return;

        if (!isDormant)
        {
            // For example, health 1 and damage 3 gives -2, which the next line clamps to 0.
            currentHealth -= damage;
            // Clamped so the bar and text never show negative values.
            currentHealth = Mathf.Max(currentHealth, 0);
            UpdateHealthBarUI();
            Debug.Log($"BossController: Jefe recibió {damage} de daño. Vida restante: {currentHealth}");

            // The killing blow skips "Hit", so Die's "Die" trigger is the one that plays.
            if (bossAnimator != null && currentHealth > 0)
            {
                bossAnimator.SetTrigger("Hit");
                Debug.Log("BossController: Activando animación de recibir daño.");
            }

            if (bossRenderer != null)
            {
                // Stopping the previous flash drops its restore step. The new flash then restores
                // the color 0.15 s after the latest hit.
                if (damageColorCoroutine != null) StopCoroutine(damageColorCoroutine);
                damageColorCoroutine = StartCoroutine(FlashColor(Color.red, 0.15f));
            }

            // Reproducir sonido de daño (one-shot)
            if (bossDamageSound != null && bossAudioSource != null)
            {
                bossAudioSource.PlayOneShot(bossDamageSound);
            }

            if (currentHealth <= 0)
            {
                Die();
            }
        }
        else
        {
            Debug.Log("BossController: Jefe recibió daño pero está dormido. Ignorando.");
        }
    }

    private IEnumerator FlashColor(Color color, float duration)
    {
        bossRenderer.material.color = color;
        yield return new WaitForSeconds(duration);
        bossRenderer.material.color = originalColor;
        // Cleared so the next hit does not stop a finished coroutine.
        damageColorCoroutine = null;
    }

    private void UpdateHealthBarUI()
    {
        if (healthBarSlider != null)
        {
            // The value is a 0–1 ratio, so the slider's range must be 0–1. For example, 7 of 10
            // gives 0.7.
            healthBarSlider.value = currentHealth / maxHealth;
        }
        if (healthText != null)
        {
            // Rounding up keeps partial health visible. For example, 4.2 shows as 5, and 0.3 shows
            // as 1 rather than 0.
            healthText.text = $"Ancient Guardian {Mathf.Ceil(currentHealth)} / {maxHealth}";
        }
    }

    private IEnumerator RayAttackSequence()
    {
        isAttacking = true;
        // Setting isAttacking makes Update skip the chase branch and also blocks punches for the
        // whole beam.
        canMove = false;
        Debug.Log("BossController: Jefe iniciando ataque de rayo. Se detiene.");

        if (bossAnimator != null)
        {
            bossAnimator.SetTrigger("RayAttack");
            bossAnimator.SetBool("IsMoving", false);
            Debug.Log("BossController: Reproduciendo animación de ataque de rayo.");
        }

        // Reproducir sonido de ataque de rayo (one-shot)
        if (rayAttackSound != null && bossAudioSource != null)
        {
            bossAudioSource.PlayOneShot(rayAttackSound);
        }

        // This is the windup between the animation and the beam appearing.
        yield return new WaitForSeconds(1f);

        if (rayPrefab != null && playerTransform != null && raySpawnPointTransform != null)
        {
            // The aim is taken after the windup, from the spawn point toward where the player is
            // at that moment.
            Vector3 directionToPlayer = (playerTransform.position - raySpawnPointTransform.position);
            Quaternion rotationTowardsPlayer = Quaternion.LookRotation(directionToPlayer.normalized);

            Instantiate(rayPrefab, raySpawnPointTransform.position, rotationTowardsPlayer);
            Debug.Log($"BossController: Rayo instanciado en: {raySpawnPointTransform.position}");
        }
        else
        {
            Debug.LogWarning("BossController: No se puede lanzar rayo, rayPrefab, playerTransform o raySpawnPointTransform es nulo.");
        }

        yield return new WaitForSeconds(rayDuration);

        Debug.Log("BossController: Ataque de rayo finalizado. Jefe puede volver a moverse.");
        isAttacking = false;
        // Movement and punches resume here, while rayAttackCoroutine stays set through the
        // following interval.
        canMove = true;
        // Espera el intervalo entre rayos; mientras tanto el jefe se mueve y golpea
        yield return new WaitForSeconds(rayAttackInterval);
        // Nulling this lets Update start the next cycle, if health is still at or below the
        // threshold.
        rayAttackCoroutine = null;
    }

    private void StartPunchAttack()
    {
        // Guards direct calls, since Update already checks canPunch and isAttacking.
        if (!canPunch || isAttacking) return;

        isAttacking = true;
        canMove = false;
        canPunch = false;

        Debug.Log("BossController: Jefe iniciando ataque de puño. Se detiene.");

        if (bossAnimator != null)
        {
            bossAnimator.SetTrigger("Punch");
            bossAnimator.SetBool("IsMoving", false);
            Debug.Log("BossController: Reproduciendo animación de ataque de puño.");
        }

        // Reproducir sonido de ataque de puño (one-shot)
        if (punchAttackSound != null && bossAudioSource != null)
        {
            bossAudioSource.PlayOneShot(punchAttackSound);
        }

        punchAttackCoroutine = StartCoroutine(PunchAttackSequence());
    }

    private IEnumerator PunchAttackSequence()
    {
        // The two waits hold the boss still for 1.1 s in total. Damage is not applied here but in
        // ApplyPunchDamageEvent.
        yield return new WaitForSeconds(0.1f);

        yield return new WaitForSeconds(1f);

        Debug.Log("BossController: Ataque de puño finalizado. Jefe puede volver a moverse.");
        isAttacking = false;
        canMove = true;
        punchAttackCoroutine = null;

        // The cooldown starts only after the punch ends, so with the defaults punches come at most
        // every 1.1 + 2 = 3.1 s.
        StartCoroutine(PunchCooldown());
    }

    /// <summary>
    /// Damage uses the distance at impact time, with a 0.5 margin. With range 2, a player up to 2.5
    /// units away is hit.
    /// </summary>
    public void ApplyPunchDamageEvent()
    {
        Debug.Log("BossController: Animation Event - ApplyPunchDamageEvent llamado.");
        if (playerTransform != null)
        {
            float distanceToPlayer = Vector3.Distance(transform.position, playerTransform.position);
            if (distanceToPlayer <= punchAttackRange + 0.5f)
            {
                if (playerControllerReference != null)
                {
                    playerControllerReference.TakeDamage(punchAttackDamage);
                    Debug.Log($"BossController: Jugador recibió {punchAttackDamage} de daño por ataque de puño (vía Animation Event).");
                }
                else
                {
                    Debug.LogWarning("BossController: playerControllerReference es nulo. No se pudo aplicar daño de puño. Asegúrate de asignarlo en el Inspector.");
                }
            }
            else
            {
                Debug.Log("BossController: Jugador fuera de rango para el ataque de puño en el momento del impacto.");
            }
        }
        else
        {
            Debug.LogWarning("BossController: playerTransform es nulo. No se puede aplicar daño de puño.");
        }
    }

    private IEnumerator PunchCooldown()
    {
        yield return new WaitForSeconds(punchAttackCooldown);
        // Clearing this lets Update punch again on the next frame the player is in range.
        canPunch = true;
        Debug.Log("BossController: Cooldown de ataque de puño terminado. Jefe puede volver a usar el puño.");
    }

    private void Die()
    {
        Debug.Log("BossController: Jefe ha sido derrotado.");

        if (bossAnimator != null)
        {
            bossAnimator.SetTrigger("Die");
            bossAnimator.SetBool("IsMoving", false);
        }

        if (healthBarSlider != null)
        {
            healthBarSlider.gameObject.SetActive(false);
        }

        // Reproducir sonido de muerte (one-shot)
        if (bossDieSound != null && bossAudioSource != null)
        {
            bossAudioSource.PlayOneShot(bossDieSound);
        }

        // Disabling stops Update but not this component's running coroutines, so the death
        // coroutine below still runs. Later hits return early because health is 0.
        this.enabled = false;
        // PunchCooldown and the awakening delay are not stopped, but they only change flags that
        // Update no longer reads.
        if (rayAttackCoroutine != null) StopCoroutine(rayAttackCoroutine);
        if (damageColorCoroutine != null) StopCoroutine(damageColorCoroutine);
        if (punchAttackCoroutine != null) StopCoroutine(punchAttackCoroutine);

        // The "Win" scene loads once the death animation has played, when the boss is destroyed.
        StartCoroutine(DestroyAfterDeathAnimation(5f));
    }

    private IEnumerator DestroyAfterDeathAnimation(float delay)
    {
        if (bossRenderer != null)
        {
            // Needed because stopping the flash coroutine may leave the boss red.
            bossRenderer.material.color = originalColor;
        }

        yield return new WaitForSeconds(delay);
        // Destroy takes effect at the end of the frame, so the scene load on the next line still
        // runs.
        Destroy(gameObject);
        SceneManager.LoadScene("Win");
    }
}
