/*
 * Shows an effect under the parent object while the world tree module reports a positive notify
 * count, and removes it when the count drops to zero or below. It follows the module's
 * count-changed event only while enabled.
 */
using UnityEngine;

public class FacilityWorldTree : MonoBehaviour
{
    private const string EFFECT_NAME = "U_MAIN_036_FX_09";

    private bool started = false;
    private GameObject effect;
    private GameObject container;

	private void Start ()
    {
        this.started = true;
        // The effect is parented to the object above this one, captured once here.
        this.container = this.transform.parent.gameObject;
        CheckWorldTree();
    }

    private void OnEnable()
    {
        // Start runs the first check itself, so OnEnable acts only on later re-enables, once the
        // container is known.
        if (this.started)
        {
            CheckWorldTree();
        }
    }

    private void OnDisable()
    {
        ModuleBase<WorldTreeModule>.Instance.NotifyCountChangedEvent -= WorldTreeCountHandler;
    }

    private void CheckWorldTree()
    {
        ModuleBase<WorldTreeModule>.Instance.NotifyCountChangedEvent += WorldTreeCountHandler;

        // Runs once at once so the effect matches the current count without waiting for an event.
        this.WorldTreeCountHandler();
    }

    private void WorldTreeCountHandler()
    {
        if (ModuleBase<WorldTreeModule>.Instance.NotifyCount > 0)
        {
            if (this.effect == null)
            {
                GameObject prefab = AssetManager.Instance.GetAssetFromLocal<GameObject>(AssetHelper.GetFX(EFFECT_NAME), true);
                if (prefab != null)
                {
                    this.effect = NGUITools.AddChild(this.container, prefab);
                }
            }
        }
        else
        {
            if (this.effect != null)
            {
                NGUITools.Destroy(this.effect);
            }
        }
    }
}
