using UnityEngine;
using System.Collections;

/// <summary>
/// Grows a beam along local +Z over growDuration, keeps it hittable for activeDuration, then
/// destroys the whole object.
/// </summary>
public class BossRayLineRenderer : MonoBehaviour
{
    public float rayDamage = 2f;
    public float maxRayLength = 30f;
    public float growDuration = 0.2f; // Tiempo que tarda el rayo en alcanzar su longitud máxima
    public float activeDuration = 1f; // Tiempo que el rayo estará activo después de crecer
    public string playerTag = "Player";

    private LineRenderer lineRenderer;
    private BoxCollider rayCollider; // Este será el nuevo Collider a usar
    private bool hasDealtDamage;

    /// <summary>
    /// Either missing component disables the script, so OnEnable never starts the sequence.
    /// </summary>
    void Awake()
    {
        lineRenderer = GetComponent<LineRenderer>();
        rayCollider = GetComponent<BoxCollider>(); // Obtiene el BoxCollider

        if (lineRenderer == null)
        {
            Debug.LogError("BossRayLineRenderer: Line Renderer no encontrado en el GameObject.");
            enabled = false;
            return;
        }
        if (rayCollider == null)
        {
            Debug.LogError("BossRayLineRenderer: Collider (BoxCollider/CapsuleCollider) no encontrado en el GameObject.");
            enabled = false;
            return;
        }

        // The beam cannot be hit while growing; the collider turns on only at full length.
        rayCollider.enabled = false; // Desactivar al inicio
        lineRenderer.positionCount = 2;
        lineRenderer.SetPosition(0, Vector3.zero);
        lineRenderer.SetPosition(1, Vector3.zero);
    }

    void OnEnable()
    {
        // Cleared on every enable so a reused object can deal damage again.
        hasDealtDamage = false; // Resetear por si el objeto se reutiliza
        StartCoroutine(RaySequence());
    }

    IEnumerator RaySequence()
    {
        float timer = 0f;
        Vector3 startPointLocal = Vector3.zero; // Punto de inicio del rayo en coordenadas locales
        // Line positions are local, so the beam follows the object's rotation; with length 30 the
        // end is (0, 0, 30).
        Vector3 endPointLocal = Vector3.forward * maxRayLength; // Punto final del rayo en coordenadas locales

         while(timer < growDuration)
        {
            timer += Time.deltaTime;
            // t can pass 1 on the last frame; Lerp clamps it, so the end never overshoots.
            float t = timer / growDuration;
            
            Vector3 currentEndPointLocal = Vector3.Lerp(startPointLocal, endPointLocal, t);
            lineRenderer.SetPosition(0, startPointLocal);
            lineRenderer.SetPosition(1, currentEndPointLocal);

           // Ajustar el BoxCollider
            float currentLength = Vector3.Distance(startPointLocal, currentEndPointLocal);
            // The box starts at the origin and reaches forward: length 10 puts the center at z =
            // 5.
            if (rayCollider != null)
            {
                // Ajustar el tamaño del BoxCollider para que se alinee con el LineRenderer
                rayCollider.size = new Vector3(
                    rayCollider.size.x,
                    rayCollider.size.y,
                    currentLength // La longitud del collider sigue a la del rayo
                );
                // Centrar el collider
                rayCollider.center = new Vector3(
                    rayCollider.center.x,
                    rayCollider.center.y,
                    currentLength / 2f // El centro está a la mitad de la longitud actual
                );
            }

            yield return null;
        }

        // El rayo ha llegado a su longitud máxima
        lineRenderer.SetPosition(0, startPointLocal);
        // Sets the exact full length, since the loop can exit just short of it or skip entirely
        // when growDuration is 0.
        lineRenderer.SetPosition(1, endPointLocal);

       // Asegurar que el BoxCollider cubre la longitud completa
        if (rayCollider != null)
        {
            rayCollider.size = new Vector3(
                rayCollider.size.x,
                rayCollider.size.y,
                maxRayLength
            );
            rayCollider.center = new Vector3(
                rayCollider.center.x,
                rayCollider.center.y,
                maxRayLength / 2f
            );
            rayCollider.enabled = true; // Activar el collider
        }

        // Total lifetime is about growDuration + activeDuration, 1.2 s by default.
        yield return new WaitForSeconds(activeDuration);
        Destroy(gameObject);
    }

    void OnTriggerEnter(Collider other)
    {
        if (other.CompareTag(playerTag) && !hasDealtDamage)
        {
            other.GetComponent<PlayerController>().TakeDamage(rayDamage);
            hasDealtDamage = true;
        }
    }
}
