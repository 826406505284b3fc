/*
 * Shapes a mesh into a skill's area preview, tints it whenever a TweenColorValue reports a new
 * color, and removes its own GameObject after a set time. Initial picks a public EffetType_N
 * method by reflection from the skill's area type, and each of these rewrites the MeshFilter's
 * vertices through ReShapeQuad. StartColorTween then caches the renderer's materials and
 * subscribes to color changes. A named Invoke schedules DestroySelf, and ResetTime and
 * ForceDestroy cancel and replace that schedule.
 */
using System;
using System.Reflection;
using UnityEngine;

public class SkillPreviewRenderer : MonoBehaviour
{
    /// <summary>
    /// 重塑面片的方法命名格式string
    /// </summary>
    const string EffectMethodName = "EffetType_";

    public class InitialInput
    {
        public bool IsPlay { get; set; }
        public SKILL_DATA SkillData { get; set; }
        public Vector3[] Vertices { get; set; }
        public Vector3 Center { get; set; }
        public float Radius { get; set; }
    }

    //現在的這個Mesh用了幾個材質球  咱就把它join到陣列當中去
    Material[] CurrentMeshMaterials { get; set; }

    //可能會有不指定目標 直接把材質球的Shader shared material寫死的情況 一般會是"_TintColor" 或者是 "_Color"
    static string[] ShaderMainColorNames = new string[]{ "_TintColor", "_Color" };


    public void Initial(InitialInput input)
    {
        // The name is built from the area type: for example, type 3 gives "EffetType_3", which
        // forwards to the circle layout of type 1. If no matching public method exists, nothing
        // happens: there is no tint and no timed destroy is scheduled.
        var effectMethod = this.GetType().GetMethod(EffectMethodName + input.SkillData.n_EFFECT_AREA_TYPE);
        if (effectMethod == null) return;
        effectMethod.Invoke(this, new object[] { input });
        StartColorTween();

        //不管怎樣 這個效果一定會在指定時間拿掉...
        Invoke("DestroySelf", input.SkillData.f_TIME_CASTING);
    }

    /// <summary>
    /// 只是先拿來test 實際上的角色技能點播放不會這樣弄
    /// </summary>
    public void Initial(Vector3 center, float radius, float time)
    {
        ReShapeQuad(CreateCircleVertex(center, radius));
        StartColorTween();
        Invoke("DestroySelf", time);
    }

    public void ResetTime(float time)
    {
        // CancelInvoke with no arguments drops every pending Invoke on this behaviour, so the
        // earlier destroy is replaced rather than doubled.
        CancelInvoke();
        Invoke("DestroySelf", time);
    }

    void DestroySelf()
    {
        UnityEngine.Object.Destroy(gameObject);
    }

    public void ForceDestroy()
    {
        CancelInvoke();
        DestroySelf();
    }

    /// <summary>
    /// repaint with tween color value
    /// </summary>
    void StartColorTween()
    {
        var mesh = GetComponent<MeshRenderer>();
        if (mesh == null) return;
        var tweenColorValue = GetComponent<TweenColorValue>();
        if (tweenColorValue == null) return;
        // Renderer.materials returns this renderer's own material instances, so tinting them
        // leaves the shared materials untouched.
        CurrentMeshMaterials = mesh.materials;
        tweenColorValue.OnValueChanged += OnColorValueChanged;
    }

    void OnColorValueChanged(Color color)
    {
        if (CurrentMeshMaterials == null) return;
        foreach (var material in CurrentMeshMaterials)
            foreach (var name in ShaderMainColorNames)
                material.SetColor(name, color);
    }

    /// <summary>
    /// EFFECT_AREA_TYPE:1  circle center by character
    /// </summary>
    public void EffetType_1(InitialInput input)
    {
        Vector3[] vertices = CreateCircleVertex(input.Center, input.Radius);
        ReShapeQuad(vertices);
    }

    /// <summary>
    /// EFFECT_AREA_TYPE:2  rectangle center by character
    /// </summary>
    public void EffetType_2(InitialInput input)
    {
        ReShapeQuad(input.Vertices);
    }

    /// <summary>
    /// EFFECT_AREA_TYPE:3  circle
    /// </summary>
    public void EffetType_3(InitialInput input)
    {
        EffetType_1(input);
    }

    /// <summary>
    /// EFFECT_AREA_TYPE:4  rectangle
    /// </summary>
    public void EffetType_4(InitialInput input)
    {
        EffetType_2(input);
    }

    /// <summary>
    /// Builds the four corners of a square of side 2*radius, lying flat at center.y. For example,
    /// center (0,0,0) with radius 2 gives (-2,0,2), (2,0,-2), (2,0,2) and (-2,0,-2).
    /// </summary>
    Vector3[] CreateCircleVertex(Vector3 center, float radius)
    {
        return new Vector3[]
        {
            new Vector3(center.x - radius, center.y, center.z + radius), 
            new Vector3(center.x + radius, center.y, center.z - radius), 
            new Vector3(center.x + radius, center.y, center.z + radius), 
            new Vector3(center.x - radius, center.y, center.z - radius),
        };
    }

    void ReShapeQuad(Vector3[] vertices)
    {
        var meshFilter = GetComponent<MeshFilter>();
        if (meshFilter == null) return;
        // Only the vertices are replaced, so the array must match the mesh's vertex count and the
        // order in which its existing triangles index them.
        meshFilter.mesh.vertices = vertices;
    }
}
