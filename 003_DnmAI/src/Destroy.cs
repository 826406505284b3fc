/*
 * Destroys its own GameObject lifetime seconds after Awake, two by default.
 */
using UnityEngine;

public class Destroy : MonoBehaviour
{
    public float lifetime = 2.0f;
    void Awake()
    {
        GameObject o = this.gameObject;

        Destroy(o, lifetime);

    }

}
