/*
 * Acts as one floor stone of the sequence puzzle. Each trigger entry by a Player-tagged collider
 * is passed to the PuzzleManager found at Start, which decides whether the step was right. The
 * manager then calls SetCorrectVisual, SetIncorrectVisual or ResetStoneVisual back on the stone to
 * swap its material.
 */
using UnityEngine;

public class PuzzleStone : MonoBehaviour
{
    public int stoneID; // Un ID único para cada piedra en la inspección
    public Material defaultMaterial;
    public Material correctMaterial;
    public Material incorrectMaterial;

    private MeshRenderer meshRenderer;
    private PuzzleManager puzzleManager;

    void Start()
    {
        meshRenderer = GetComponent<MeshRenderer>();
        if (meshRenderer == null)
        {
            Debug.LogError($"PuzzleStone: No se encontró MeshRenderer en {gameObject.name}");
            // Returning here leaves puzzleManager null, so OnTriggerEnter ignores the player on
            // this stone.
            enabled = false;
            return;
        }

        if (defaultMaterial == null || correctMaterial == null || incorrectMaterial == null)
        {
            Debug.LogWarning($"PuzzleStone: ¡Asegúrate de asignar los materiales en el Inspector para {gameObject.name}!");
        }

        // Only the first PuzzleManager found is used, so with several in the scene every stone
        // reports to that one.
        puzzleManager = FindFirstObjectByType<PuzzleManager>();
        if (puzzleManager == null)
        {
            Debug.LogError("PuzzleStone: No se encontró un PuzzleManager en la escena. Asegúrate de tener uno.");
            // There is no return here, so the default material is still applied below.
            enabled = false;
        }

        // Asegurarse de que al inicio estén en su estado default
        ResetStoneVisual();
    }

    // --- Método para Reiniciar la Apariencia Visual ---
    public void ResetStoneVisual()
    {
        Debug.Log($"Reiniciando visual de piedra: {gameObject.name} (ID: {stoneID})");
        if (meshRenderer != null && defaultMaterial != null)
        {
            meshRenderer.material = defaultMaterial;
        }
        else
        {
            if (meshRenderer == null)
            {
                Debug.LogError($"{gameObject.name}: MeshRenderer es nulo en ResetStoneVisual.");
            }
            if (defaultMaterial == null)
            {
                Debug.LogError($"{gameObject.name}: DefaultMaterial es nulo en ResetStoneVisual.");
            }
        }
    }

    private void OnTriggerEnter(Collider other)
    {
        // The manager check drops steps on stones whose Start found no manager or stopped early.
        if (other.CompareTag("Player") && puzzleManager != null)
        {
            puzzleManager.StoneSteppedOn(this);
        }
    }

    public void SetCorrectVisual()
    {
        // An unassigned material silently keeps the current look, unlike ResetStoneVisual, which
        // logs an error.
        if (meshRenderer != null && correctMaterial != null)
        {
            meshRenderer.material = correctMaterial;
        }
    }

    public void SetIncorrectVisual()
    {
        if (meshRenderer != null && incorrectMaterial != null)
        {
            meshRenderer.material = incorrectMaterial;
        }
    }
}
