/*
 * Destroys its GameObject as soon as the component is disabled.
 */
using UnityEngine;

public class OnDisableAutoDestroy : MonoBehaviour
{
    private void OnDisable()
    {
        Destroy(gameObject);
    }
}
