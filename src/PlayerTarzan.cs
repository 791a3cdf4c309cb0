using UnityEngine;
using System.Collections;
using System.Collections.Generic; // Necesario para usar Dictionary
using TMPro; // Necesario para TextMeshPro

/// <summary>
/// Grapples toward whatever the camera looks at on grappleLayer: holding E pulls the player in, and
/// releasing E or arriving ends the grapple and puts the anchor object on cooldown.
/// </summary>
public class PlayerTarzan : MonoBehaviour
{
    [Header("General")]
    public Transform hookOrigin; // El punto desde donde se origina el gancho (ej. la mano del personaje)
    public LayerMask grappleLayer; // La capa de los objetos a los que puedes engancharte
    public float maxDistance = 20f; // Distancia máxima del gancho

    [Header("Grapple Settings")]
    public float grappleSpeed = 15f; // Velocidad de desplazamiento del gancho hacia el punto
    public float releaseTime = 0.2f; // Tiempo antes de poder volver a enganchar

    [Header("Grapple Point Cooldown")]
    public float pointCooldownDuration = 2f; // Duración del cooldown en segundos antes de poder usar el mismo punto
    /// <summary>
    /// Keys are anchor transforms and values are the Time.time when each becomes usable again.
    /// Entries are overwritten and never removed.
    /// </summary>
    private Dictionary<Transform, float> pointCooldowns = new Dictionary<Transform, float>();

    public LineRenderer lineRenderer; // La cuerda visual

    [Header("Visual Feedback")]
    public float indicatorRadius = 0.5f; // Radio de la esfera que indica el punto siendo mirado
    public Color indicatorColor = Color.blue; // Color del indicador de punto enfocado
    public Color cooldownIndicatorColor = Color.gray; // Color del indicador de un punto en cooldown

    
    public float ropeExtendSpeed = 30f; // Velocidad de extensión VISUAL de la cuerda

    [Header("Camera Aiming")]
    public Camera playerCamera; // La cámara desde la que "miramos" para enganchar
    public float raycastRadius = 0.1f;

    [Header("Grapple HUD Prompt")]
    public TextMeshProUGUI grapplePromptText; // Referencia al texto para "Enganchar"
    public float promptFadeTime = 1f; // Tiempo que tarda en desaparecer el texto
    private bool hasGrappledOnce = false; // Para saber si es la primera vez que engancha
    private Coroutine fadeRoutine; // Para controlar la corutina de fade out del texto

    [Header("Animation")]
    private Animator animator; // Referencia al componente Animator del personaje
    public string grappleAnimationBoolName = "IsGrappling"; // Nombre del parámetro Bool en el Animator

    private Vector3? highlightedGrapplePoint; // Almacena el punto que está siendo "mirado" por el jugador
    private Vector3 grapplePoint;
    private bool isGrappling;
    private float timeSinceRelease;

    private Rigidbody rb;
    private Coroutine grappleRoutine;
    private PlayerController playerController;

    private Transform currentGrappleTargetTransform; // El Transform del objeto al que el gancho está actualmente apuntando

    private void Start()
    {
        lineRenderer.positionCount = 0; // Asegurarse de que la línea está apagada al inicio

        rb = GetComponent<Rigidbody>();
        if (rb == null)
        {
            Debug.LogError("GrappleHook: Este script requiere un Rigidbody en el mismo GameObject.");
            enabled = false;
            return;
        }

        // Obtener referencia al Animator
        animator = GetComponent<Animator>();
        if (animator == null)
        {
            Debug.LogWarning("GrappleHook: No se encontró Animator en el mismo GameObject. Las animaciones de gancho no se reproducirán.");
        }

        playerController = GetComponent<PlayerController>();
        if (playerController == null)
        {
            Debug.LogWarning("GrappleHook: No se encontró PlayerController en el mismo GameObject. El movimiento del jugador no será deshabilitado durante el gancho.");
        }

        // Intentar usar la cámara principal si no se asigna una específica
        if (playerCamera == null)
        {
            playerCamera = Camera.main;
            if (playerCamera == null)
            {
                Debug.LogError("GrappleHook: No se encontró Player Camera. Asigna la cámara principal en el Inspector o asegúrate de que esté tageada como 'MainCamera'.");
                enabled = false;
            }
        }

        if (hookOrigin == null)
        {
            Debug.LogError("GrappleHook: hookOrigin no está asignado. ¡Asigna un Transform en el Inspector!");
            enabled = false;
        }

        // Asegurarse de que el prompt esté inicialmente oculto
        if (grapplePromptText != null)
        {
            grapplePromptText.gameObject.SetActive(false); // DESACTIVA el objeto del prompt
        }
        else
        {
            Debug.LogWarning("GrappleHook: No se asignó TextMeshProUGUI para el prompt de HUD. El mensaje no se mostrará.");
        }
    }

    private void Update()
    {
        // Si ya estamos engarzados, no buscar nuevos puntos
        if (!isGrappling)
        {
            FindGrapplePoints();
        }
        else { // Si estamos engarzados, asegurarse que highlightedGrapplePoint esté a null
            highlightedGrapplePoint = null;
        }


        // Actualizar tiempo desde la última liberación
        timeSinceRelease += Time.deltaTime;

        // Lógica para iniciar el gancho
        if (Input.GetKeyDown(KeyCode.E))
        {
            // The cooldown check only covers the same anchor object. The global releaseTime gap
            // counts from StopGrapple, because that resets timeSinceRelease to zero.
            if (highlightedGrapplePoint.HasValue && timeSinceRelease >= releaseTime)
            {
                // Verificar si el punto está en cooldown
                if (currentGrappleTargetTransform != null && IsPointOnCooldown(currentGrappleTargetTransform))
                {
                    Debug.Log("Punto de anclaje en cooldown. Espera un momento.");
                    // Returning here also skips the release handling, line update and prompt logic
                    // for this frame.
                    return; // No iniciar grapple si está en cooldown
                }

                // The grapple starts on key down, so a key-up in the same frame releases it
                // immediately.
                StartGrapple(highlightedGrapplePoint.Value);

                // Ocultar el prompt después del primer grapple
                if (!hasGrappledOnce && grapplePromptText != null)
                {
                    // Set before the fade starts so the prompt block below stops re-showing the
                    // text for the rest of the session.
                    hasGrappledOnce = true;
                    if (fadeRoutine != null)
                    {
                        StopCoroutine(fadeRoutine);
                    }
                    fadeRoutine = StartCoroutine(FadeOutPrompt());
                }
            }
        }

        // Lógica para liberar el gancho
        if (Input.GetKeyUp(KeyCode.E))
        {
            if (isGrappling)
            {
                StopGrapple();
            }
        }

        // Actualizar visualización del gancho si estamos engarzados
        if (isGrappling && lineRenderer.positionCount > 0)
        {
            lineRenderer.SetPosition(0, hookOrigin.position);
            lineRenderer.SetPosition(1, grapplePoint);
        }
        else if (lineRenderer.positionCount != 0)
        {
            lineRenderer.positionCount = 0; // Asegurarse de que la línea está apagada si no estamos engarzados
        }

        if (!hasGrappledOnce && grapplePromptText != null)
        {
            // A hit with no transform counts as available. In practice FindGrapplePoints always
            // sets both values together.
            bool shouldDisplayAndIsAvailable = highlightedGrapplePoint.HasValue && (currentGrappleTargetTransform == null || !IsPointOnCooldown(currentGrappleTargetTransform));

            if (shouldDisplayAndIsAvailable)
            {
                if (!grapplePromptText.gameObject.activeSelf) // Si estaba oculto, actívalo
                {
                    grapplePromptText.gameObject.SetActive(true);
                    // Por asegurarnos, si estaba en proceso de fade y se reactiva, lo dejamos visible
                    grapplePromptText.color = new Color(grapplePromptText.color.r, grapplePromptText.color.g, grapplePromptText.color.b, 1f);
                }
            }
            else
            {
                // Si no debe mostrarse y el fade no está en curso, ocúltalo
                if (grapplePromptText.gameObject.activeSelf && fadeRoutine == null) // Si está activo Y no estamos en proceso de fade-out
                {
                    grapplePromptText.gameObject.SetActive(false);
                }
            }
        }
    }

    /// <summary>
    /// Clears both the point and the transform every frame, so a stale target never survives losing
    /// sight of it. The cast starts at the hand but aims along the camera's forward, not from the
    /// camera.
    /// </summary>
    void FindGrapplePoints()
    {
        highlightedGrapplePoint = null; // Reseteamos el punto
        currentGrappleTargetTransform = null; // Reseteamos el objetivo

        if (hookOrigin != null && playerCamera != null)
        {
            // SphereCast desde hookOrigin en la dirección hacia la que mira la cámara
            if (Physics.SphereCast(hookOrigin.position, raycastRadius, playerCamera.transform.forward, out RaycastHit hit, maxDistance, grappleLayer))
            {
                if (hit.transform != null)
                {
                    highlightedGrapplePoint = hit.point;
                    currentGrappleTargetTransform = hit.transform;
                }
            }
        }
    }

    bool IsPointOnCooldown(Transform pointTransform)
    {
        if (pointTransform == null) return false;
        // A point whose stored time has passed counts as free again without being removed.
        return pointCooldowns.ContainsKey(pointTransform) && Time.time < pointCooldowns[pointTransform];
    }

    void ApplyCooldownToPoint(Transform pointTransform)
    {
        if (pointTransform == null) return;
        pointCooldowns[pointTransform] = Time.time + pointCooldownDuration;
        Debug.Log($"Aplicado cooldown a {pointTransform.name}. Disponible en {pointCooldowns[pointTransform] - Time.time:F2} segundos.");
    }

    /// <summary>
    /// Restarting the coroutine without StopGrapple keeps isGrappling and the disabled controller
    /// from the previous grapple.
    /// </summary>
    void StartGrapple(Vector3 targetPoint)
    {
        if (grappleRoutine != null)
        {
            StopCoroutine(grappleRoutine);
        }
        grappleRoutine = StartCoroutine(GrappleSequence(targetPoint));
        Debug.Log("Grapple started to point: " + targetPoint);

        // Activar la animación de gancho
        if (animator != null && !string.IsNullOrEmpty(grappleAnimationBoolName))
        {
            animator.SetBool(grappleAnimationBoolName, true);
            Debug.Log("Activando animación de gancho: " + grappleAnimationBoolName + " = true");
        }

        if (playerController != null)
        {
            // Movement is disabled so PlayerController cannot fight the direct transform moves in
            // GrappleSequence. StopGrapple re-enables it.
            playerController.enabled = false; // Deshabilita el script de movimiento del jugador
        }
    }

    // Coroutine para manejar la secuencia de engarzado
    IEnumerator GrappleSequence(Vector3 targetPoint)
    {
        isGrappling = true;
        grapplePoint = targetPoint;

        // Desactivar gravedad y velocidad del Rigidbody
        rb.useGravity = false;
        // Zeroes momentum so the pull starts from rest. Gravity stays off until StopGrapple.
        rb.linearVelocity = Vector3.zero;

        lineRenderer.positionCount = 2; // Asegurarse de que la línea puede renderizar 2 puntos

        // FASE 1: Extender la cuerda visualmente
        float currentRopeLength = 0f;
        float targetRopeLength = Vector3.Distance(hookOrigin.position, grapplePoint);

        // With ropeExtendSpeed 30 and a 15 m target, this takes about 0.5 s. If ropeExtendSpeed is
        // 0 or less, the loop never ends.
        while (currentRopeLength < targetRopeLength)
        {
            currentRopeLength += Time.deltaTime * ropeExtendSpeed;
            if (currentRopeLength > targetRopeLength) { currentRopeLength = targetRopeLength; }

            // The direction is recomputed each frame because hookOrigin moves with the animated
            // character.
            Vector3 currentRopeEnd = hookOrigin.position + (grapplePoint - hookOrigin.position).normalized * currentRopeLength;
            lineRenderer.SetPosition(0, hookOrigin.position);
            lineRenderer.SetPosition(1, currentRopeEnd);
            yield return null;
        }

        lineRenderer.SetPosition(0, hookOrigin.position);
        lineRenderer.SetPosition(1, grapplePoint);

        // FASE 2: Desplazar el personaje hacia el punto de anclaje
        while (Vector3.Distance(transform.position, grapplePoint) > 0.1f)
        {
            transform.position = Vector3.MoveTowards(transform.position, grapplePoint, grappleSpeed * Time.deltaTime);
            yield return null;
        }

        // The player is placed at the hit point on the anchor's surface.
        transform.position = grapplePoint;
        // StopGrapple stops grappleRoutine, which is this coroutine. That is safe because the last
        // statement has already run.
        StopGrapple();
    }

    void StopGrapple()
    {
        // Guards against calling this twice, for example on key-up after arrival.
        if (!isGrappling) return;

        isGrappling = false;
        rb.useGravity = true;
        rb.linearVelocity = Vector3.zero;
        lineRenderer.positionCount = 0;

        if (playerController != null)
        {
            playerController.enabled = true;
        }

        if (grappleRoutine != null)
        {
            StopCoroutine(grappleRoutine);
        }
        grappleRoutine = null;
        // Starts the releaseTime window that blocks an immediate re-grapple.
        timeSinceRelease = 0f;

        // Desactivar la animación de gancho
        if (animator != null && !string.IsNullOrEmpty(grappleAnimationBoolName))
        {
            animator.SetBool(grappleAnimationBoolName, false);
            Debug.Log("Desactivando animación de gancho: " + grappleAnimationBoolName + " = false");
        }

        // Aplicar el cooldown al punto del cual se liberó el gancho
        if (currentGrappleTargetTransform != null)
        {
            ApplyCooldownToPoint(currentGrappleTargetTransform);
        }

        Debug.Log("Grapple stopped.");
    }

    IEnumerator FadeOutPrompt()
    {
        float timer = 0f;
        Color startColor = grapplePromptText.color;
        Color endColor = new Color(startColor.r, startColor.g, startColor.b, 0f);

        while (timer < promptFadeTime)
        {
            // This divides by promptFadeTime, but the loop is skipped when the value is 0 or less,
            // so the division never happens then.
            grapplePromptText.color = Color.Lerp(startColor, endColor, timer / promptFadeTime);
            timer += Time.deltaTime;
            yield return null;
        }

        grapplePromptText.color = endColor;
        grapplePromptText.gameObject.SetActive(false);
        // Cleared so Update knows the fade is over and may hide or show the prompt normally.
        fadeRoutine = null;
    }

    void OnDrawGizmosSelected()
    {
        Gizmos.color = Color.green;
        // This sphere is centred on the player, while the actual cast starts at hookOrigin.
        Gizmos.DrawWireSphere(transform.position, maxDistance);
        if (hookOrigin != null && playerCamera != null)
        {
            Gizmos.color = Color.yellow;
            Gizmos.DrawLine(hookOrigin.position, hookOrigin.position + playerCamera.transform.forward * maxDistance);
            Gizmos.DrawWireSphere(hookOrigin.position + playerCamera.transform.forward * maxDistance, raycastRadius);
        }

        if (highlightedGrapplePoint.HasValue)
        {
            // Si el punto está en cooldown, cambia el color del gizmo
            if (currentGrappleTargetTransform != null && IsPointOnCooldown(currentGrappleTargetTransform))
            {
                Gizmos.color = cooldownIndicatorColor;
            }
            else
            {
                Gizmos.color = indicatorColor;
            }
            Gizmos.DrawSphere(highlightedGrapplePoint.Value, indicatorRadius);
        }

        if (isGrappling && rb != null && hookOrigin != null)
        {
            Gizmos.color = Color.red;
            Gizmos.DrawLine(hookOrigin.position, grapplePoint);
            Gizmos.DrawSphere(grapplePoint, 0.2f);
        }
    }
}
