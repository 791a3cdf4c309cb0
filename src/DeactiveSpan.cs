/*
 * Counts active time each frame and deactivates its GameObject once the absolute value of timeSpan
 * seconds has passed.
 */
using UnityEngine;


public class DeactiveSpan : MonoBehaviour
{
    public float timeSpan;
    float timer;

    private void Update()
    {
        if (timer < Mathf.Abs( timeSpan))
        {
            timer += Time.deltaTime;

            return;
        }

        gameObject.SetActive(false);
    }

    private void OnDisable()
    {
        // Reset so reactivating the object starts a fresh count.
        timer = 0;
    }
}
