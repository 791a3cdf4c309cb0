using UnityEngine;
using TMPro;
using UnityEngine.Playables;
using UnityEngine.SceneManagement;
using System.Collections;
using System.Collections.Generic;



/// <summary>
/// Counts stones placed on the altar and, once requiredStones are in, runs the boss wake-up
/// sequence: music switch, optional Timeline cutscene, then BossController.WakeUpBoss. Without both
/// cinematic references it wakes the boss after postCinematicDelay with no cutscene.
/// </summary>
public class AltarController : MonoBehaviour
{
    [Header("References")]
    public GameObject bossToActivate; 
    public Transform[] stonePlacementPoints; 
    public GameObject stoneVisualPrefab;

  
    [Header("Boss Activation Cinematic (Cinemachine)")]
    public Unity.Cinemachine.CinemachineCamera bossCinematicVCam; 
    public PlayableDirector cinematicTimeline; 

    [Header("HUD Messages")]
    public TextMeshProUGUI interactionMessageText; // El texto de la interfaz para mensajes al jugador

    [Header("Visual & Audio Effects")]
    public GameObject activationEffectPrefab; 
    public AudioClip activationSound; 
    public AudioSource backgroundMusicSource; // AudioSource para la música de fondo.
    public AudioClip bossFightMusic; // El AudioClip para la música de pelea del boss.

    [Header("Altar Settings")]
    public int requiredStones = 2; // El número de piedras que se necesitan para activar el jefe.
    public float postCinematicDelay = 1.0f; // Tiempo de espera después de que la cinemática termine, antes de activar al jefe.


    private int placedStones = 0; // Las piedras actualmente colocadas en el altar.
    private PlayerController player; // Referencia al script del jugador.
    private bool isActivated = false; // Previene múltiples activaciones del jefe.
    private bool isCinematicPlaying = false; // Controla si la cinemática de Cinemachine está en curso.
    private bool interactPending = false; // Tecla de interacción pulsada que aún no ha llegado a un paso de física.
    private bool interactPressed = false; // La pulsación que atiende el paso de física en curso.


    void Start()
    {
        Debug.Log("AltarController: Iniciando...");

        if (bossToActivate == null)
        {
            Debug.LogError("AltarController: 'Boss To Activate' no está asignado.");
        }
        // stonePlacementPoints must hold at least requiredStones entries, or later stones are
        // counted but get no visual. A null array throws here, before the later null checks.
        if (stonePlacementPoints.Length < requiredStones)
        {
            Debug.LogWarning($"AltarController: No hay suficientes puntos de colocación de piedras para las piedras requeridas ({requiredStones} requeridas, {stonePlacementPoints.Length} asignados). Ajusta el array 'Stone Placement Points'.");
        }
        if (stoneVisualPrefab == null)
        {
            Debug.LogWarning("AltarController: 'Stone Visual Prefab' no está asignado. Las piedras no se mostrarán en el altar.");
        }
        if (bossCinematicVCam == null || cinematicTimeline == null)
        {
            Debug.LogError("AltarController: Falta configurar las referencias de Cinemachine/Timeline (Boss Cinematic VCam, Cinematic Timeline). La cinemática no se reproducirá.");
        }
        else
        {
            // Asegúrate de que la VCam cinemática y el Timeline estén desactivados al inicio.
            bossCinematicVCam.gameObject.SetActive(false);
            cinematicTimeline.Stop(); // Asegura que el Timeline no se reproduzca al inicio

 
        }

        if (interactionMessageText != null)
        {
            interactionMessageText.text = ""; // Limpia cualquier mensaje inicial en la UI
        }


        // Iniciar la música de fondo si está asignada y no está sonando ya
        if (backgroundMusicSource != null && !backgroundMusicSource.isPlaying)
        {
            backgroundMusicSource.Play();
            Debug.Log("AltarController: Música de fondo iniciada.");
        }
        else if (backgroundMusicSource == null)
        {
            Debug.LogWarning("AltarController: El AudioSource de la música de fondo no está asignado. Asegúrate de arrastrarlo en el Inspector.");
        }
    }

    void Update()
    {
        // La tecla se lee una vez por frame; OnTriggerStay corre en cada paso de física
        if (Input.GetKeyDown(PlayerController.pushInteractKey)) interactPending = true;
    }

    void FixedUpdate()
    {
        // Cada pulsación llega a un solo paso de física, aunque el frame tenga varios o ninguno
        interactPressed = interactPending;
        interactPending = false;
    }

    /// <summary>
    /// Runs every physics step while something stays in the trigger. A key press is read in Update
    /// and seen by the next physics step alone.
    /// </summary>
    void OnTriggerStay(Collider other)
    {
        // Once activation has started the altar stays silent for good, because isActivated is
        // never cleared.
        if (isActivated || isCinematicPlaying) // Si el jefe ya está activado, o la cinemática ya se está reproduciendo
        {
            DisplayInteractionMessage(""); // No mostrar ningún mensaje
            return;
        }

        // Overwritten by every collider in the trigger, so a non-player collider sets player to
        // null until the player's collider is seen again.
        player = other.GetComponent<PlayerController>(); // Obtiene el script del jugador
        if (player != null) // Si el jugador está cerca
        {
            // Shows "need N" only while the player holds fewer than the remaining count, e.g.
            // required 2, placed 1, held 0 gives "You need 1 stones". With enough stones the next
            // branch lets them place one at a time.
            if (player.currentStones < requiredStones - placedStones && placedStones < requiredStones)
            {
                // Si jugador no tiene suficientes stones
                DisplayInteractionMessage($"You need {requiredStones - placedStones} stones to activate the altar");
            }
            else if (player.currentStones > 0 && placedStones < requiredStones)
            {
                // Si jugador tiene al menos una stone pedirá colocación
                DisplayInteractionMessage($"Press '{PlayerController.pushInteractKey}' to place a stone ({placedStones}/{requiredStones})");
                if (interactPressed) // Si el jugador presiona la tecla de interacción
                {
                    PlaceStone();
                }
            }
            else if (placedStones >= requiredStones)
            {
                // This condition ensures the message is shown if all stones are placed.
                DisplayInteractionMessage($"The altar is ready. Press'{PlayerController.pushInteractKey}' to summon the boss!");
                if (interactPressed)
                {
                    StartBossActivationSequence();
                }
            }
        }
    }

    
    void OnTriggerExit(Collider other)
    {
        if (other.GetComponent<PlayerController>() != null)
        {
            DisplayInteractionMessage(""); 
        }
    }

 
    /// <summary>
    /// Adds one stone and shows it at stonePlacementPoints[placedStones - 1], so the first stone
    /// uses index 0. Calls beyond requiredStones do nothing.
    /// </summary>
    private void PlaceStone()
    {
        if (placedStones < requiredStones) // Si el altar no está lleno de piedras
        {
            if (player != null)
            {
                // The stone is counted even when player is null, so the altar can fill without the
                // player losing a stone.
                player.RemoveStone(); // El jugador pierde una piedra
            }
            placedStones++; // Aumenta el contador de piedras en el altar
            Debug.Log($"Piedra colocada en el altar. Piedras en altar: {placedStones} / {requiredStones}");


            // Lógica para instanciar el modelo visual de la piedra en la plataforma correspondiente
            if (stoneVisualPrefab != null && stonePlacementPoints != null && stonePlacementPoints.Length > placedStones - 1)
            {
                if (stonePlacementPoints[placedStones - 1] != null)
                {
                    GameObject placedStoneVisual = Instantiate(stoneVisualPrefab, stonePlacementPoints[placedStones - 1].position, Quaternion.identity);
                    // Parenting keeps the stone visuals with the altar if it is moved or
                    // destroyed.
                    placedStoneVisual.transform.parent = this.transform; // Hace que la piedra sea hija del altar
                    Debug.Log($"Piedra visual instanciada en: {stonePlacementPoints[placedStones - 1].name}");
                }
                else
                {
                    Debug.LogWarning($"AltarController: El punto de colocación de la piedra {placedStones - 1} es nulo");
                }
            }
            else if (stoneVisualPrefab != null && stonePlacementPoints != null)
            {
                Debug.LogWarning($"AltarController: No hay suficientes puntos de colocación asignados para la piedra #{placedStones}.");
            }

            if (placedStones < requiredStones)
            {
                DisplayInteractionMessage($"Press '{PlayerController.pushInteractKey}' to place a stone ({placedStones}/{requiredStones})");
            }
            else
            {
                DisplayInteractionMessage($"All stones placed! Press '{PlayerController.pushInteractKey}");
            }

           
        }
    }

    
    /// <summary>
    /// Sets both flags before doing any work, so OnTriggerStay goes quiet and a second press in the
    /// same frame returns at the guard.
    /// </summary>
    private void StartBossActivationSequence()
    {
        if (isActivated || isCinematicPlaying) return; // Asegura que no se active o reproduzca múltiples veces

        isCinematicPlaying = true;
        isActivated = true; 
        DisplayInteractionMessage(""); // Limpia el mensaje final
        Debug.Log("Iniciando secuencia de activación del jefe con Cinemachine...");

        if (player != null)
        {
            // Control stays off until whichever coroutine runs re-enables it, even if the boss has
            // no BossController.
            player.DisablePlayerControl(); // Desactiva el control del jugador durante la cinemática.
        }

        // Detener la música de fondo actual
        if (backgroundMusicSource != null && backgroundMusicSource.isPlaying)
        {
            backgroundMusicSource.Stop();
            Debug.Log("AltarController: Música de fondo detenida.");
        }

        // Iniciar la música de pelea del boss
        if (bossFightMusic != null && backgroundMusicSource != null)
        {
            backgroundMusicSource.clip = bossFightMusic;
            backgroundMusicSource.loop = true; // La música de pelea debe ser en loop
            backgroundMusicSource.Play();
            Debug.Log("AltarController: Música de pelea del boss iniciada.");
        }
        else if (bossFightMusic == null)
        {
            Debug.LogWarning("AltarController: El AudioClip 'Boss Fight Music' no está asignado.");
        }

        // Reproducir la cinemática con Cinemachine
        if (bossCinematicVCam != null && cinematicTimeline != null)
        {
            bossCinematicVCam.gameObject.SetActive(true); // Activa la cámara cinemática
            cinematicTimeline.Play(); // Reproduce la cinemática
            StartCoroutine(WaitForCinematicEndAndActivateBoss());
        }
        else
        {
            // Fallback si faltan referencias de Cinemachine
            Debug.LogError("AltarController: Cinemachine VCam o Timeline no asignados. Activando jefe directamente.");
            StartCoroutine(ActivateBossWithDelay());
        }

        if (activationEffectPrefab != null)
        {
            Instantiate(activationEffectPrefab, transform.position, Quaternion.identity);
        }
        if (activationSound != null)
        {
            AudioSource.PlayClipAtPoint(activationSound, transform.position);
        }
    }

    /// <summary>
    /// Waits the Timeline's full duration in scaled time rather than listening for it to stop. A
    /// paused or slowed director, or a changed timeScale, moves the boss wake-up out of step with
    /// the cutscene.
    /// </summary>
    private IEnumerator WaitForCinematicEndAndActivateBoss()
    {
        // Esperar el tiempo total de reproducción del Timeline
        Debug.Log($"AltarController: WaitForCinematicEndAndActivateBoss - Esperando duración de Timeline: {cinematicTimeline.duration} segundos.");
        yield return new WaitForSeconds((float)cinematicTimeline.duration); // Wait for the entire timeline to play


        // Luego, esperar el delay post-cinemática
        Debug.Log($"AltarController: Cinematic Timeline finalizada. Esperando postCinematicDelay: {postCinematicDelay} segundos.");
        // Example: a 6 s timeline with postCinematicDelay 1 wakes the boss about 7 s after the
        // summon.
        yield return new WaitForSeconds(postCinematicDelay);

        // Activar la lógica del jefe.
        if (bossToActivate != null)
        {
            BossController boss = bossToActivate.GetComponent<BossController>();
            if (boss != null)
            {
                boss.WakeUpBoss(); 
            }
            else
            {
                Debug.LogError("AltarController: El GameObject 'Boss To Activate' no tiene un componente BossController. El jefe no se despertará.");
            }
        }

        // Devolver el control al jugador y desactivar la VCam cinemática.
        Debug.Log("AltarController: Devolviendo control al jugador y desactivando VCam cinemática.");

        if (bossCinematicVCam != null)
        {
            // With the cinematic camera off, Cinemachine goes back to whichever camera has the
            // highest priority among the rest.
            bossCinematicVCam.gameObject.SetActive(false); // Desactiva la cámara cinemática, VCam principal del jugador se activará
        }


        if (player != null)
        {
            player.EnablePlayerControl(); // Devuelve el control al jugador
        }

        isCinematicPlaying = false; // La cinemática ya NO se está reproduciendo
        DisplayInteractionMessage(""); // Limpiar mensaje de interacción
    }

    
    /// <summary>
    /// Fallback when there is no cutscene: effects right away, boss woken after postCinematicDelay,
    /// then control returned.
    /// </summary>
    private IEnumerator ActivateBossWithDelay()
    {
        isActivated = true;

        Debug.Log($"¡Todas las piedras colocadas! Activando jefe directamente en {postCinematicDelay} segundos...");


        // Cambiar a la música de pelea del boss
        if (backgroundMusicSource != null && backgroundMusicSource.isPlaying)
        {
            backgroundMusicSource.Stop();
            Debug.Log("AltarController: Música de fondo detenida (fallback).");
        }
        if (bossFightMusic != null && backgroundMusicSource != null)
        {
            backgroundMusicSource.clip = bossFightMusic;
            backgroundMusicSource.loop = true;
            backgroundMusicSource.Play();
            Debug.Log("AltarController: Música de pelea del boss iniciada (fallback).");
        }

        yield return new WaitForSeconds(postCinematicDelay); // Continúa el tiempo de espera después de el delay post-cinemática

        if (bossToActivate != null)
        {
            BossController boss = bossToActivate.GetComponent<BossController>(); 
            if (boss != null)
            {
                boss.WakeUpBoss(); 
            }
            else
            {
                Debug.LogError("AltarController: El GameObject 'Boss To Activate' no tiene un componente BossController en el fallback.");
            }
            Debug.Log("¡Jefe activado por fallback!");
            // Replaced on the next line before any frame is drawn, so this message is never seen.
            DisplayInteractionMessage("¡The Boss is Ready!");
        }

        if (player != null)
        {
            player.EnablePlayerControl(); // Devuelve el control al jugador
        }

        isCinematicPlaying = false; // Finaliza la bandera de la cinemática aunque no se haya reproducido
        DisplayInteractionMessage(""); // Limpiar mensaje de interacción
    }

   
    private void DisplayInteractionMessage(string message)
    {
        if (interactionMessageText != null)
        {
            interactionMessageText.text = message;
        }
    }
}
