using UnityEngine;

/// <summary>
/// Frees the cursor when the victory scene loads.
/// </summary>
public class VictoryScreenManager : MonoBehaviour
{
void Start()
{
    // Forzar el desbloqueo del cursor y hacerlo visible
    // Esto asegura que el jugador pueda interactuar con posibles futuros botones o elementos,
    // aunque la pantalla de victoria actual sea solo informativa.
    Cursor.lockState = CursorLockMode.None;
    Cursor.visible = true;
    Debug.Log("VictoryScreenManager: Cursor desbloqueado y visible.");
}

void Update()
{
    // No hay lógica de actualización de UI necesaria para este script básico.
}
}
