using UnityEngine;
using UnityEngine.SceneManagement;
using TMPro;

/// <summary>
/// The player's own script: moves on the Horizontal/Vertical axes while control is on, carries the
/// stones for the altar and takes damage; at 0 health the player dies and the "Game" scene reloads.
/// </summary>
public class PlayerController : MonoBehaviour
{
    public static KeyCode pushInteractKey = KeyCode.F; // Tecla para interactuar con el altar (E ya es la tecla del gancho)

    [Header("Movement")]
    public float moveSpeed = 5f; // Velocidad de movimiento del jugador

    [Header("Stones")]
    public int currentStones = 0; // Piedras que lleva el jugador
    public int maxStones = 2; // Piedras que caben en el inventario
    public TextMeshProUGUI stonesText; // Texto del HUD con las piedras

    [Header("Health")]
    public float maxHealth = 100f;
    public float currentHealth;

    private bool hasControl = true; // El altar lo desactiva durante la cinemática

    void Start()
    {
        currentHealth = maxHealth;
    }

    void Update()
    {
        if (!hasControl) return;

        // Mover al jugador en x y z según los ejes
        Vector3 move = new Vector3(Input.GetAxis("Horizontal"), 0f, Input.GetAxis("Vertical"));
        transform.position += move * moveSpeed * Time.deltaTime;
    }

    // Añade una piedra al inventario si hay espacio; si no, la piedra se queda donde está
    public bool CollectStone()
    {
        if (currentStones >= maxStones)
        {
            Debug.Log("Inventario lleno. No puedes llevar más piedras.");
            return false;
        }
        currentStones++;
        UpdateStonesText();
        return true;
    }

    public void RemoveStone()
    {
        if (currentStones > 0)
        {
            currentStones--;
            UpdateStonesText();
        }
    }

    public void TakeDamage(float damage)
    {
        currentHealth = Mathf.Max(currentHealth - damage, 0);
        Debug.Log($"Jugador recibió {damage} de daño. Vida restante: {currentHealth}");

        if (currentHealth <= 0)
        {
            Debug.Log("¡El jugador ha muerto! Reiniciando el juego...");
            SceneManager.LoadScene("Game");
        }
    }

    public void DisablePlayerControl()
    {
        hasControl = false;
        Debug.Log("PlayerController: Control del jugador desactivado.");
    }

    public void EnablePlayerControl()
    {
        hasControl = true;
        Debug.Log("PlayerController: Control del jugador activado.");
    }

    private void UpdateStonesText()
    {
        if (stonesText != null)
        {
            stonesText.text = $"Stones: {currentStones} / {maxStones}";
        }
    }
}
