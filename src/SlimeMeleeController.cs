using UnityEngine;
using UnityEngine.AI; // ¡Asegúrate de que este espacio de nombres esté incluido para la navegación!

/// <summary>
/// Enemy state machine: patrols between points, chases the player inside detectionRange,
/// jump-attacks within attackRange, and dies when health reaches zero. Needs a NavMeshAgent and an
/// Animator; the Rigidbody is optional.
/// </summary>
public class SlimeMeleeController : MonoBehaviour
{
[Header("Referencias")]
public Transform playerTransform; // Asigna el Transform de tu jugador aquí en el Inspector

private NavMeshAgent navMeshAgent;
private Animator animator;
private Rigidbody rb; // Para aplicar fuerzas si es necesario, o para control manual de salto

[Header("Slime Damage Flash Settings")]
public Renderer slimeRenderer; // ** ASIGNA AQUÍ EL RENDERER DEL SLIME (o de su hijo) **
public Color slimeDamageFlashColor = Color.red; // Color del parpadeo
public float slimeFlashDuration = 0.1f; // Duración de cada parpadeo
public int slimeNumberOfFlashes = 3; // Cuántas veces parpadear
private Color originalSlimeColor; // Para guardar su color original
private bool isSlimeFlashingDamage = false; // Para evitar parpadeos superpuestos

[Header("Configuración de Patrullaje")]
public Transform[] patrolPoints; // Puntos para que el Slime patrulle
private int currentPatrolIndex = 0;

[Header("Configuración de Detección y Seguimiento")]
public float detectionRange = 10f; // Rango en el que el Slime detecta al jugador
/// <summary>
/// Keep this larger than detectionRange. The gap stops the slime flipping between Patrol and
/// Chasing each frame at the boundary, e.g. 10 to detect and 15 to lose.
/// </summary>
public float losePlayerRange = 15f; // Rango en el que el Slime pierde de vista al jugador (más grande que detectionRange)
public float attackRange = 1.5f; // Rango para iniciar el ataque de salto
public float minDistanceToPlayerBeforeAttack = 1f; // Distancia mínima para no acercarse demasiado
public float patrolPointTolerance = 0.5f; // Tolerancia para considerar que se han alcanzado los puntos de patrullaje

[Header("Configuración de Ataque de Salto")]
public float jumpForce = 5f; // Fuerza del salto
public float attackCooldown = 2f; // Tiempo entre ataques
public float attackDamage = 10f; // Daño que inflige el ataque
public float jumpDuration = 1f; // Duración de la animación de salto/ataque

[Header("Configuración de Salud")]
public float maxHealth = 30f; // Salud máxima del Slime
private float currentHealth;
public float deathDelay = 2f; // Tiempo antes de desaparecer después de morir

[Header("Animación")]
[Tooltip("Velocidad de la animación de caminar cuando el slime está en estado Idle (no persiguiendo ni patrullando). Ajusta para que parezca un 'idle' sutil (ej. 0.01) o 0 para que se congele en su pose inicial.")]
public float idleWalkAnimationSpeed = 0.01f;

public LayerMask playerLayer; // Capa del jugador para saber a qué golpea

// Estados del Slime
private enum SlimeState
{
    Patrol,
    Chasing,
    Attacking,
    Dead
}
/// <summary>
/// Starts as Patrol, the enum's default, so the UpdateSlimeState(Patrol) call in Start returns
/// early and GoToNextPatrolPoint is not run until a later transition.
/// </summary>
private SlimeState currentState;
private float lastAttackTime;
private bool isJumping; // Bandera para saber si el slime está ejecutando un salto

void Start()
{
    // Obtener componentes
    navMeshAgent = GetComponent<NavMeshAgent>();
    animator = GetComponent<Animator>();
    rb = GetComponent<Rigidbody>();
    
    currentHealth = maxHealth; // Inicializar salud

    if (rb != null)
    {
        // While kinematic, the NavMeshAgent drives the position. Physics only takes over during
        // the jump and after death.
        rb.isKinematic = true; // El Rigidbody es kinemático por defecto; se desactiva al saltar
    }

    // Encontrar al jugador si no se ha asignado
    if (playerTransform == null)
    {
        GameObject playerObj = GameObject.FindGameObjectWithTag("Player");
        if (playerObj != null)
        {
            playerTransform = playerObj.transform;
        }
        else
        {
            Debug.LogError("SlimeAI: No se encontró el jugador con el tag 'Player'. ¡Asigna el Transform del jugador en el Inspector o asegúrate de que tenga el Tag 'Player'!");
            // Disabling the component stops Update, which would otherwise throw on a missing
            // player or agent.
            enabled = false;
            return;
        }
    }

    if (navMeshAgent == null)
    {
        Debug.LogError("SlimeAI: ¡NavMeshAgent no encontrado! Asegúrate de que el Slime tiene un componente NavMeshAgent.");
        enabled = false;
        return;
    }
    
    // Asegurarse de que slimeRenderer esté asignado y guardar su color original
    if (slimeRenderer != null)
    {
        // Reading .material creates a per-renderer instance, so flashing this slime leaves other
        // slimes that share the material unchanged.
        originalSlimeColor = slimeRenderer.material.color;
    }
    else
    {
        Debug.LogError("SlimeAI: ¡El Renderer del slime no está asignado! No se podrá hacer flash de daño.");
    }

    navMeshAgent.updateRotation = true; // EL SLIME ROTA SOLO AL CAMINAR
    
    // Inicializar estado y velocidad de animación
    UpdateSlimeState(SlimeState.Patrol);
}

void Update()
{
    // Stops movement once dead or with no target. The Animator is used without a null check here
    // and elsewhere, so one must be present.
    if (playerTransform == null || currentState == SlimeState.Dead)
    {
        if (navMeshAgent != null && navMeshAgent.enabled)
        {
            navMeshAgent.isStopped = true;
        }
        animator.SetFloat("Speed", 0f); // En estado muerto o sin jugador, velocidad 0
        return;
    }

    float distanceToPlayer = Vector3.Distance(transform.position, playerTransform.position);

    switch (currentState)
    {
        case SlimeState.Patrol:
            if (distanceToPlayer <= detectionRange)
            {
                UpdateSlimeState(SlimeState.Chasing);
            }
            else
            {
                // Lógica de patrullaje
                if (patrolPoints.Length == 0)
                {
                    if (navMeshAgent != null && navMeshAgent.enabled)
                    {
                        navMeshAgent.isStopped = true;
                    }
                    // Controlar la animación de caminar para el "idle"
                    animator.SetFloat("Speed", idleWalkAnimationSpeed); // Velocidad controlada para idle
                }
                else
                {
                    // Si ha llegado al punto de patrullaje actual, ir al siguiente
                    if (navMeshAgent != null && navMeshAgent.enabled && !navMeshAgent.pathPending && navMeshAgent.remainingDistance < patrolPointTolerance)
                    {
                        GoToNextPatrolPoint();
                    }
                    
                    // La animación de caminar de patrullaje también usará la velocidad del agente
                    if (navMeshAgent != null && navMeshAgent.enabled) 
                    {
                        // Solo actualizar si está realmente moviéndose
                        if (navMeshAgent.velocity.magnitude > 0.1f) // Pequeña tolerancia
                        {
                            animator.SetFloat("Speed", navMeshAgent.velocity.magnitude);
                        }
                        else
                        {
                            animator.SetFloat("Speed", idleWalkAnimationSpeed); // Si está quieto, que use la velocidad idle
                        }
                    }
                    else
                    {
                        animator.SetFloat("Speed", idleWalkAnimationSpeed); // Si quieto, usar la velocidad idle
                    }
                }
            }
            break;

        case SlimeState.Chasing:
            if (distanceToPlayer > losePlayerRange)
            {
                UpdateSlimeState(SlimeState.Patrol);
            }
            else if (distanceToPlayer <= attackRange && Time.time >= lastAttackTime + attackCooldown)
            {
                // Solo atacar si estamos lo suficientemente cerca, no muy cerca, y el agente no está calculando una ruta que lo aleje
                if (distanceToPlayer > minDistanceToPlayerBeforeAttack && (navMeshAgent != null && !navMeshAgent.pathPending)) 
                {
                    UpdateSlimeState(SlimeState.Attacking);
                }
            }
            else if (!isJumping) // Si no está saltando, seguir persiguiendo
            {
                if (navMeshAgent != null && navMeshAgent.enabled)
                {
                    navMeshAgent.isStopped = false;
                    navMeshAgent.SetDestination(playerTransform.position);

                    animator.SetFloat("Speed", navMeshAgent.velocity.magnitude); 
                }
            }
            break;

        case SlimeState.Attacking:
            // La lógica del ataque se maneja en su corrutina
            break;

        case SlimeState.Dead:
            break;
    }
}

void UpdateSlimeState(SlimeState newState)
{
    // Entering the same state twice does nothing, so the attack and death coroutines cannot be
    // started twice.
    if (currentState == newState) return;

    currentState = newState;
    
    // Resetear NavMeshAgent al cambiar de estado para evitar movimientos no deseados durante ataques/habilidades
    if (navMeshAgent != null && navMeshAgent.enabled)
    {
        navMeshAgent.isStopped = true;
        navMeshAgent.ResetPath(); 
    }
    // Asegurarse de que la animación de caminar se resetee al cambiar de estado (se actualizará por el estado)
    animator.SetFloat("Speed", 0f); 

    // Desactivar la bandera de saltando
    isJumping = false;

    switch (currentState)
    {
        case SlimeState.Patrol:
            if (patrolPoints.Length > 0)
            {
                if (navMeshAgent != null && navMeshAgent.enabled)
                {
                    navMeshAgent.isStopped = false;
                }
                GoToNextPatrolPoint();
            }
            else 
            {
                if (navMeshAgent != null && navMeshAgent.enabled)
                {
                    navMeshAgent.isStopped = true;
                }
                animator.SetFloat("Speed", idleWalkAnimationSpeed); // Iniciar en idle controlado si no hay patrullaje
            }
            break;
        case SlimeState.Chasing:
            if (navMeshAgent != null && navMeshAgent.enabled)
            {
                navMeshAgent.isStopped = false;
            }
            animator.SetFloat("Speed", navMeshAgent.speed); // Al iniciar persecución, usar la velocidad máxima
            break;
        case SlimeState.Attacking:
            StartCoroutine(AttackJump()); // Iniciar la corrutina de ataque de salto
            break;
        case SlimeState.Dead:
            StartCoroutine(DieSequence()); // Iniciar la corrutina de muerte
            break;
    }
}

void GoToNextPatrolPoint()
{
    if (patrolPoints.Length == 0) return;

    if (navMeshAgent != null && navMeshAgent.enabled)
    {
        navMeshAgent.destination = patrolPoints[currentPatrolIndex].position;
        // The index wraps, e.g. with 3 points it goes 0,1,2,0. It advances only when the agent is
        // enabled.
        currentPatrolIndex = (currentPatrolIndex + 1) % patrolPoints.Length;
        animator.SetFloat("Speed", navMeshAgent.speed); // Al moverse a un punto de patrullaje, usar la velocidad máxima
    }
}

/// <summary>
/// Jump attack: the damage check runs a third of the way through jumpDuration, and the slime leaves
/// the state when the jump ends. With jumpDuration 1 that is a hit check at about 0.33 s and the
/// end at 1 s.
/// </summary>
System.Collections.IEnumerator AttackJump()
{
    if (navMeshAgent != null && navMeshAgent.enabled)
    {
        navMeshAgent.isStopped = true;
        navMeshAgent.ResetPath();
    }
    // Asegurarse de que la animación de caminar sea 0 al iniciar el ataque
    animator.SetFloat("Speed", 0f); 

    isJumping = true;
    lastAttackTime = Time.time;

    if (rb != null)
    {
        rb.isKinematic = false; 
    }

    animator.SetTrigger("Attack"); 

    if (rb != null)
    {
        Vector3 directionToPlayer = (playerTransform.position - transform.position).normalized;
        directionToPlayer.y = 0f;
        // The horizontal push is half the upward impulse. Y is zeroed after normalizing, so the
        // horizontal part is shorter when the player is above or below.
        rb.AddForce(directionToPlayer * jumpForce / 2 + Vector3.up * jumpForce, ForceMode.Impulse);
    }

    yield return new WaitForSeconds(jumpDuration / 3f); 

    // Death may happen during the wait. Exiting here leaves the physics set up by DieSequence
    // untouched.
    if (currentState == SlimeState.Dead) yield break;

    // The hit radius is half of attackRange. Only the first PlayerController found takes damage.
    Collider[] hitPlayers = Physics.OverlapSphere(transform.position, attackRange / 2f, playerLayer);
    foreach (var hit in hitPlayers)
    {
        PlayerController player = hit.GetComponent<PlayerController>();
        if (player != null)
        {
            player.TakeDamage(attackDamage); 
            Debug.Log("Slime golpeó al jugador. Daño: " + attackDamage);
            break;
        }
    }

    yield return new WaitForSeconds(jumpDuration * 2f / 3f);

    if (currentState == SlimeState.Dead) yield break;

    if (rb != null)
    {
        rb.isKinematic = true;
        rb.linearVelocity = Vector3.zero;
    }

    if (Vector3.Distance(transform.position, playerTransform.position) <= detectionRange) 
    {
        UpdateSlimeState(SlimeState.Chasing);
    }
    else
    {
        UpdateSlimeState(SlimeState.Patrol);
    }
    
    // The state change above already clears isJumping.
    isJumping = false;
}

// Método público para que el Player-Torch-Hitbox o el SwordDamageDealer lo llamen
public void TakeDamage(float amount)
{
    // Once dead, further hits are ignored, so DieSequence is not started again.
    if (currentState == SlimeState.Dead) return;

    currentHealth -= amount;
    Debug.Log("Slime recibió " + amount + " de daño. Salud restante: " + currentHealth);

    // Iniciar el parpadeo del slime si no está ya parpadeando y hay un renderer
    if (!isSlimeFlashingDamage && slimeRenderer != null)
    {
        StartCoroutine(SlimeDamageFlash());
    }

    if (currentHealth <= 0)
    {
        UpdateSlimeState(SlimeState.Dead); 
    }
}

/// <summary>
/// Turns off navigation and the collider and hands the body to gravity. The object is destroyed
/// after deathDelay.
/// </summary>
System.Collections.IEnumerator DieSequence()
{
    if (navMeshAgent != null && navMeshAgent.enabled)
    {
        navMeshAgent.isStopped = true;
        navMeshAgent.enabled = false;
    }
    
    if (rb != null)
    {
        rb.isKinematic = false;
        rb.useGravity = true;
    }

    animator.SetTrigger("Die"); 
    
    Collider col = GetComponent<Collider>();
    if (col != null)
    {
        col.enabled = false;
    }

    Debug.Log("Slime ha muerto!");

    yield return new WaitForSeconds(deathDelay);

    Destroy(gameObject); 
}

// Corrutina para el parpadeo de daño del Slime
System.Collections.IEnumerator SlimeDamageFlash()
{
    isSlimeFlashingDamage = true; // Activar bandera para evitar parpadeos superpuestos
    Material slimeMaterial = slimeRenderer.material; // Obtener la instancia del material para modificarlo

    // One cycle lasts 2 × slimeFlashDuration, e.g. 3 flashes at 0.1 s take 0.6 s. A value of 0
    // skips the flashing.
    for (int i = 0; i < slimeNumberOfFlashes; i++)
    {
        // Cambiar el color del material a rojo
        slimeMaterial.color = slimeDamageFlashColor;
        yield return new WaitForSeconds(slimeFlashDuration);

        // Cambiar el color del material de vuelta a su color original
        slimeMaterial.color = originalSlimeColor;
        yield return new WaitForSeconds(slimeFlashDuration);
    }
    
    // Asegurarse de que el color original se restaure al final
    slimeMaterial.color = originalSlimeColor; 
    isSlimeFlashingDamage = false; // Desactivar bandera
}

void OnDrawGizmosSelected()
{
    Gizmos.color = Color.yellow;
    Gizmos.DrawWireSphere(transform.position, detectionRange);
    Gizmos.color = Color.red;
    Gizmos.DrawWireSphere(transform.position, attackRange);
    Gizmos.color = Color.blue;
    Gizmos.DrawWireSphere(transform.position, losePlayerRange);

    if (patrolPoints != null && patrolPoints.Length > 0)
    {
        Gizmos.color = Color.green;
        for (int i = 0; i < patrolPoints.Length; i++)
        {
            if (patrolPoints[i] != null)
            {
                Gizmos.DrawSphere(patrolPoints[i].position, 0.3f);
                if (i < patrolPoints.Length - 1 && patrolPoints[i+1] != null)
                    Gizmos.DrawLine(patrolPoints[i].position, patrolPoints[i+1].position);
                else if (patrolPoints.Length > 1 && patrolPoints[0] != null)
                    Gizmos.DrawLine(patrolPoints[i].position, patrolPoints[0].position);
            }
        }
    }
}
}
