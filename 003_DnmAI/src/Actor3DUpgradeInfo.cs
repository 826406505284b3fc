/*
 * Manages an actor model's grade-dependent look. Awake collects every part that any grade may
 * show, takes a material instance from one main skinned renderer and gives it to all renderers
 * that used the same original material, then applies grade 1. SetActorGrade hides all collected
 * parts, shows the ones listed for the requested grade, and sets that shared material's main
 * texture to the highest pooled texture found at or below that grade. Other methods switch light
 * probes or push a shader or color onto per-renderer material instances, and OnDestroy destroys
 * the shared instance.
 */
using System;
using System.Collections.Generic;
using UnityEngine;


/// <summary>
/// One entry per grade: the entry at index n lists the objects shown at grade n+1, and every object
/// in the other entries is hidden.
/// </summary>
[Serializable]
public class UpgradeInfo
{
    public List<GameObject> showParts;  //需要显示的会根据Grade
}

public class Actor3DUpgradeInfo : MonoBehaviour
{
    /// <summary>
    /// Static, so it is shared by every instance; Awake does its setup only while this is true.
    /// </summary>
    public static bool isLegacy = false;

    [Range(1,4)]
    public int actorGrade = 1;

    public List<UpgradeInfo> upgradeInfos;      //不可见的相关信息列表
    /// <summary>
    /// Union of all showParts lists without duplicates, so SetActorGrade can hide everything before
    /// showing one grade's list.
    /// </summary>
    protected List<GameObject> toggableParts;   //所有不可见的部分
    /// <summary>
    /// Instance copy taken from the main skinned renderer; texture changes go through it and
    /// OnDestroy destroys it.
    /// </summary>
    protected Material actorMaterial;      //actor的material

    protected Color m_NormalColor ;
    protected int currentGrade = 1;
    /// <summary>
    /// Base name for grade textures looked up as name_index; if it is still empty in Awake, the
    /// GameObject name without any '(' suffix is used.
    /// </summary>
    protected string actorModelName = string.Empty;

    /// <summary>
    /// 用于怪物属性变化时改变颜色，用
    /// </summary>
    public Material ActorMaterial
    {
        get
        {
            return actorMaterial;
        }

    }

    public Color NormalColor
    {
        get
        {
            return m_NormalColor;
        }
        set
        {
            m_NormalColor = value;
        }
    }

	void Awake()
	{
        if (!isLegacy)
        {
            return;
        }

        //Initialize the normal color of actor.
        m_NormalColor = new Color(0.5f, 0.5f, 0.5f, 1.0f);

        toggableParts = new List<GameObject>();
        // Each entry's showParts list is read without a null check; null parts in it are kept once
        // and skipped later by SetActorGrade.
        if (upgradeInfos != null)
        {
            for (int i=0; i<upgradeInfos.Count; i++)
            {
                for (int j=0; j<upgradeInfos[i].showParts.Count; j++)
                {
                    if (!toggableParts.Contains(upgradeInfos[i].showParts[j]))
                    {
                        toggableParts.Add(upgradeInfos[i].showParts[j]);
                    }
                }
            }
        }


        SkinnedMeshRenderer[] skinRenderers = GetComponentsInChildren<SkinnedMeshRenderer>();
        string objName = name;
        string tmpObjName = string.Empty;
        
        // Cutting at the first '(' turns a clone name such as "Knight(Clone)" into "Knight"; a
        // name that starts with '(' gives an empty result, and the full name is kept.
        string[] splitNames = name.Split('(');
        if (splitNames != null && splitNames.Length > 0)
        {
            tmpObjName = splitNames[0];
        }

        if (!string.IsNullOrEmpty(tmpObjName))
        {
            objName = tmpObjName;
        }

        if (string.IsNullOrEmpty(actorModelName))
        {
            actorModelName = objName;
        }

        // The main renderer is the one named like the object, ignoring case, otherwise the first
        // skinned renderer found.
        SkinnedMeshRenderer smr = Array.Find(skinRenderers, x => string.Equals(x.name, objName, StringComparison.InvariantCultureIgnoreCase));
        if (smr == null)
        {
            smr = skinRenderers[0];
        }
        Material originnalMaterial = smr.sharedMaterial;
        // Reading material creates a per-renderer copy; the loops below assign this same copy to
        // every renderer still using the original shared material, so one texture change reaches
        // all of them.
        actorMaterial = smr.material;
        smr.useLightProbes = true;

        for (int i=0; i<skinRenderers.Length; i++)
        {
            if (skinRenderers[i] == smr)
            {
                continue;
            }
            if (skinRenderers[i].sharedMaterial == originnalMaterial)
            {
                skinRenderers[i].material = actorMaterial;
            }
            skinRenderers[i].useLightProbes = true;
        }

        //Initialize grade
        MeshRenderer[] meshRenders = GetComponentsInChildren<MeshRenderer>();
        for (int i=0; i<meshRenders.Length; i++)
        {
            meshRenders[i].useLightProbes = true;
            if (meshRenders[i].sharedMaterial == originnalMaterial)
            {
                meshRenders[i].material = actorMaterial;
            }
        }

        // Starts at grade 1 whatever the inspector value was.
        actorGrade = 1;
        currentGrade = actorGrade;
        SetActorGrade(actorGrade);
	}

    /// <summary>
    /// Takes a 1-based grade. Example: grade 3 becomes index 2, the parts of upgradeInfos[2] are
    /// shown if that entry exists, and the textures "&lt;model&gt;_2", "_1" and "_0" are tried in
    /// that order; if only "_1" exists, it becomes the main texture and actorGrade becomes 2.
    /// </summary>
    public void SetActorGrade(int grade)
    {
        grade --;
        for (int i=0; i<toggableParts.Count; i++)
        {
            if (toggableParts[i] != null)
                toggableParts[i].SetActive(false);
        }

        if (upgradeInfos != null && upgradeInfos.Count > grade)
        {
            for (int j = 0; j < upgradeInfos[grade].showParts.Count; j++)
            {
                if (upgradeInfos[grade].showParts[j] != null)
                    upgradeInfos[grade].showParts[j].SetActive(true);
            }
        }

        //Init actor's texture here.
        bool isTexLodEmpty = string.IsNullOrEmpty(actorModelName);
        for (int i = grade; i >= 0; i--)
        {
			//use ObjectPool to manager actor's model assets.
			Texture2D tex = null;
			if (!isTexLodEmpty)
			{
				string resName = string.Format("{0}_{1}", actorModelName, i);
				tex = Singleton<ObjectPoolManager>.Instance.GetPrefab<Texture2D>(resName);

			}
            if (tex != null)
            {
                // actorGrade is rewritten only when the texture actually changes; a matching
                // texture ends the search and leaves it as it is.
                if (actorMaterial.mainTexture != tex)
                {
                    actorMaterial.mainTexture = tex;
                    actorGrade = i + 1;//更新到正确的等级
                }
                break;
            }
        }
    }

    /// <summary>
    /// 设置模型的名称
    /// </summary>
    /// <param name="modelName"></param>
    public void SetModelName(string modelName)
    {
        actorModelName = modelName;
    }

    /// <summary>
    /// 设置是否使用LightProbe
    /// </summary>
    /// <param name="bUse"></param>
    public void UseLightProbes(bool bUse)
    {
        // Only skinned renderers are changed; mesh renderers keep their current light probe
        // setting.
        SkinnedMeshRenderer[] skinRenderers = GetComponentsInChildren<SkinnedMeshRenderer>();

        if (skinRenderers == null)
        {
            return;
        }

        for (int i = 0; i < skinRenderers.Length; i++)
        {
            skinRenderers[i].useLightProbes = bUse;
        }
    }

    /// <summary>
    /// Skinned renderers are collected only from active objects, while mesh renderers include
    /// inactive ones; each material read returns that renderer's own instance, so the shader and
    /// color changes below act on instances.
    /// </summary>
    public List<Material> GetRenderMaterials()
    {
        SkinnedMeshRenderer[] skinRenderers = GetComponentsInChildren<SkinnedMeshRenderer>();

        if (skinRenderers == null)
        {
            return null;
        }

        List<Material> result = new List<Material>();
        for (int i = 0; i < skinRenderers.Length; i++)
        {
			if (skinRenderers[i] == null)
			{
				continue;
			}

            if (skinRenderers[i].material == null)
            {
                continue;
            }

            result.Add(skinRenderers[i].material);
        }

        MeshRenderer[] meshRenderers = GetComponentsInChildren<MeshRenderer>(true);
        for (int i = 0; i < meshRenderers.Length; i++)
        {
			if (meshRenderers[i] == null)
			{
				continue;
			}
            if (meshRenderers[i].material == null)
            {
                continue;
            }

            result.Add(meshRenderers[i].material);
        }

        return result;
    }

    public void ReplaceShader(Shader shader)
    {
        List<Material> mat = GetRenderMaterials();
        if (mat == null)
        {
            return;
        }

        for (int i = 0; i < mat.Count; i++)
        {
            if (mat[i] == null)
            {
                continue;
            }

            mat[i].shader = shader;
        }
    }


    /// <summary>
    /// 替换Shader的颜色
    /// </summary>
    /// <param name="color"></param>
    public void ReplaceColor(Color color)
    {
        List<Material> mat = GetRenderMaterials();
        if (mat == null)
        {
            return;
        }

        for (int i = 0; i < mat.Count; i++)
        {
            if (mat[i] == null)
            {
                continue;
            }

            mat[i].color = color;
        }
    }

    //Destroy actor's material when the actor is destroyed.
    void OnDestroy()
    {
        // Unity does not destroy material instances together with their GameObject, so the texture
        // reference is cleared and the instance made in Awake is destroyed here.
        if (actorMaterial != null)
        {
            actorMaterial.mainTexture = null;
            Destroy(actorMaterial);
            actorMaterial = null;
        }
    }
}
