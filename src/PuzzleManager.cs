using UnityEngine;
using System.Collections; // Para usar Coroutines
using System.Collections.Generic; // Para usar List

/// <summary>
/// Tracks progress through correctSequence. One wrong stone resets progress to zero after
/// resetDelay; steps within that delay are ignored.
/// </summary>
public class PuzzleManager : MonoBehaviour
{
    [Header("Puzzle Setup")]
    public List<int> correctSequence = new List<int>(); // La secuencia de IDs de piedras que el jugador debe pisar
    public float resetDelay = 1.5f; // Tiempo antes de reiniciar si el jugador falla

    [Header("References")]
    public GameObject doorToActivate; // La puerta que se desbloqueará
    /// <summary>
    /// Must not be null. Start reads Length without a null check.
    /// </summary>
    public PuzzleStone[] allPuzzleStones; // Todas las piedras del puzzle
    public AudioSource puzzleAudioSource; // Opcional: para los sonidos del puzzle
    public AudioClip correctStepSound;
    public AudioClip incorrectStepSound;
    public AudioClip puzzleSolvedSound;

    private int currentSequenceIndex = 0; // Cuántos pasos correctos se han dado hasta el momento
    private bool puzzleSolved = false;
    private bool isResetting = false; // Evita pasos y reinicios mientras hay un reinicio pendiente

    void Start()
    {
        if (correctSequence.Count == 0)
        {
            Debug.LogError("PuzzleManager: La secuencia correcta está vacía. ¡Asigna IDs en el Inspector!");
            enabled = false;
            return;
        }

        if (doorToActivate == null)
        {
            Debug.LogWarning("PuzzleManager: No se asignó la puerta a activar.");
        }
        if (allPuzzleStones.Length == 0)
        {
            Debug.LogWarning("PuzzleManager: No se asignaron las piedras del puzzle.");
        }

        if (doorToActivate != null)
        {
            Debug.Log("Puerta del puzzle lista (inicialmente cerrada/inactiva).");
        }
    }

    // Método llamado por una PuzzleStone cuando el jugador la pisa
    public void StoneSteppedOn(PuzzleStone steppedStone)
    {
        // Stepping on a stone again after the solve does nothing, and neither does anything else
        // later. Steps before a pending reset has run do nothing either.
        if (puzzleSolved || isResetting) return;

        // This relies on the index staying below Count. It does, because reaching Count sets
        // puzzleSolved, which the early return catches.
        Debug.Log($"Piedra pisada: ID {steppedStone.stoneID}. Esperado: ID {correctSequence[currentSequenceIndex]}");

        if (steppedStone.stoneID == correctSequence[currentSequenceIndex])
        {
            // PASO CORRECTO
            steppedStone.SetCorrectVisual();
            PlaySound(correctStepSound);

            // The same stone may count twice if its ID appears twice in the sequence and the
            // player re-enters its trigger.
            currentSequenceIndex++;

            if (currentSequenceIndex >= correctSequence.Count)
            {
                // ¡Puzzle resuelto!
                puzzleSolved = true;
                Debug.Log("¡Puzzle Resuelto! Abriendo la puerta...");
                PlaySound(puzzleSolvedSound);
                ActivateDoor(); // Esto hundirá la puerta

                // Desactiva los colliders de todas las piedras
                foreach (PuzzleStone stone in allPuzzleStones)
                {
                    if (stone == null) continue; // Referencia de piedra vacía o destruida
                    Collider stoneCollider = stone.GetComponent<Collider>();
                    if (stoneCollider != null) stoneCollider.enabled = false;
                }
            }
        }
        else
        {
            // PASO INCORRECTO
            Debug.Log("¡Paso Incorrecto! Reiniciando el puzzle.");
            steppedStone.SetIncorrectVisual();
            PlaySound(incorrectStepSound);
            // currentSequenceIndex stays unchanged until the delay ends; steps in that window are
            // ignored.
            isResetting = true;
            StartCoroutine(ResetPuzzleAfterDelay());
        }
    }

    IEnumerator ResetPuzzleAfterDelay()
    {
        yield return new WaitForSeconds(resetDelay);
        currentSequenceIndex = 0;

        Debug.Log("PuzzleManager: Iniciando reinicio visual de todas las piedras.");
        // Resetear la apariencia de todas las piedras a su estado inicial
        foreach (PuzzleStone stone in allPuzzleStones)
        {
            if (stone != null)
            {
                Debug.Log("PuzzleManager: Intentando reiniciar piedra: " + stone.gameObject.name);
                stone.ResetStoneVisual(); // Asegurarnos de que cada piedra se reinicia visualmente
            }
            else
            {
                Debug.LogWarning("PuzzleManager: Una de las referencias de piedra en allPuzzleStones es nula.");
            }
        }
        isResetting = false;
        Debug.Log("Puzzle Reiniciado. Intenta de nuevo.");
    }

    void ActivateDoor()
    {
        if (doorToActivate != null)
        {
            // Moves the door 20 units down, once, since puzzleSolved blocks any repeat.
            doorToActivate.transform.position += Vector3.down * 20;
        }
    }

    void PlaySound(AudioClip clip)
    {
        if (puzzleAudioSource != null && clip != null)
        {
            puzzleAudioSource.PlayOneShot(clip);
        }
    }
}
