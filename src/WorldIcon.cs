/*
 * Destroys its own GameObject when MovedOut is called or when it is disabled.
 */
using UnityEngine;

public class WorldIcon : MonoBehaviour
{
    public void MovedOut()
    {
        Destroy(gameObject);
    }

    private void OnDisable()
    {
        Destroy(gameObject);
    }
}
