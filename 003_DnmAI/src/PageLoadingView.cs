/*
 * Awake puts a loading mark under this object from the assigned prefab, or else from the
 * LoadingMark resource; with neither, nothing is created.
 */
using UnityEngine;

public class PageLoadingView : MonoBehaviour
{
    public GameObject m_LoadingPrefab;
    private GameObject m_LoadingObj;

    protected void Awake()
    {
        if (m_LoadingPrefab == null)
        {
            m_LoadingPrefab = Resources.Load<GameObject>("LoadingMark");
        }
        if (m_LoadingObj == null && m_LoadingPrefab != null)
        {
            m_LoadingObj = DNMTools.ClonePrefabToParent(m_LoadingPrefab, gameObject);
        }
    }
}
