/*
 * Open destroys the door's GameObject outright and logs a message; Start and Update do nothing.
 */
using UnityEngine;

public class DoorController : MonoBehaviour
{

    void Start()
    {
        
    }


    void Update()
    {
        
    }

    public void Open()
    {
        Destroy(gameObject);

        Debug.Log("PuertaAbierta");
    }
}
