/*
 * A pooled shade sprite. Each time it is enabled it sends Reset and then Play(true) to its own
 * components so attached tweens restart, and Recycle returns the tweener's object to the pool.
 */
using UnityEngine;

public class ActorShade : MonoBehaviour
{
    public UISprite sprite;

    Transform cachedTransform;

    public Transform CachedTransform
    {
        get
        {
            if (cachedTransform == null)
                cachedTransform = this.transform;
            return cachedTransform;
        }
    }

    void OnEnable()
    {
        SendMessage("Reset", SendMessageOptions.DontRequireReceiver);
        SendMessage("Play", true, SendMessageOptions.DontRequireReceiver);
    }

    void Recycle(UITweener tweener)
    {
        Singleton<ObjectPoolManager>.Instance.RetrieveObject(tweener.gameObject);
    }
}
