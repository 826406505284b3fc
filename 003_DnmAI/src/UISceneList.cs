/*
 * Slides the active item renderers of a simple list along x using staggered parallel tweens. Open
 * moves each active renderer to x 0, starting after its index times Delay, or snaps every renderer
 * there at once. Close and UpdateSceneList show only the renderer whose data index matches
 * selectedIndex and hide the rest. Open and Close stop any running animation first, and IsPlaying
 * reports whether the last one is still running.
 */
using System;
using UnityEngine;

/// <summary>
/// 关卡列表显示
/// </summary>
public class UISceneList : UISimpleList {
    // 隐藏坐标
    private const Single HIDE_POSX = -128;
    // 显示坐标
    private const Single SHOW_POSX = 0;

    // 动画
    private IOperation effect;

    /// <summary>
    /// 动画时间
    /// </summary>
    public float Duration = 0.2f;

    /// <summary>
    /// 动画延时
    /// </summary>
    public float Delay = 0.075f;

    /// <summary>
    /// 动画播放中
    /// </summary>
    public Boolean IsPlaying {
        get {
            // Reports false before any animation has been started and after StopEffect clears it.
            return effect != null ? effect.IsRunning : false;
        }
    }

    private Boolean isOpened;
    /// <summary>
    /// 已打开
    /// </summary>
    public Boolean IsOpened {
        get { return isOpened; }
    }

    protected override void Awake() {
        base.Awake();
        this.IsAutoHide = true;
    }

    /// <summary>
    /// 打开
    /// </summary>
    /// <param name="isImmediately">立即完成</param>
    public void Open(Boolean isImmediately = false) {

        if (this.IsPlaying) {
            this.StopEffect();
        }

        isOpened = true;

        // Each renderer is shown before its tween is queued; the tweens all start together when
        // the parallel operation executes.
        if (!isImmediately) {
            ParallelOperation operation = new ParallelOperation();
            Int32 count = this.itemRendererList.Count;
            for (int i = 0; i < count; i++) {
                AreaSceneItemRenderer renderer = this.itemRendererList[i] as AreaSceneItemRenderer;
                // Inactive renderers are skipped, but the index still counts toward the delay. For
                // example, with Delay 0.075, item 3 starts at 0.225 s even if items 0 to 2 are
                // hidden.
                if (!renderer.gameObject.activeSelf)
                    continue;
                PosXOperation show = new PosXOperation(renderer.gameObject, this.Duration);
                show.IsFromTarget = true;
                show.ToValue = SHOW_POSX;
                show.Delay = i * this.Delay;
                    renderer.Show();
                operation.Add(show);
            }
            this.effect = operation;
            this.effect.Execute();

        } else {
            // 一下子设置完
            foreach (AbstractItemRenderer renderer in this.itemRendererList) {
                Vector3 localPosition = renderer.CachedTransform.localPosition;
                localPosition.x = SHOW_POSX;
                renderer.CachedTransform.localPosition = localPosition;
            }
        }
    }

    /// <summary>
    /// 关闭
    /// </summary>
    public void Close() {
        if (this.IsPlaying) {
            this.StopEffect();
        }
        ParallelOperation operation = new ParallelOperation();
        Int32 count = this.itemRendererList.Count;
        for (int i = 0; i < count; i++) {
            AreaSceneItemRenderer renderer = this.itemRendererList[i] as AreaSceneItemRenderer;
            if (!renderer.gameObject.activeSelf)
            {
                continue;
            }
            PosXOperation hide = new PosXOperation(renderer.gameObject, this.Duration);
            hide.IsFromTarget = true;
            hide.Delay = i * this.Delay;
            // Only the renderer holding the selected data index stays shown; the others are
            // hidden.
            if (renderer.DataIndex == selectedIndex) {
					renderer.Show();
                hide.ToValue = SHOW_POSX;
            } else {
                    renderer.Hide();
                hide.ToValue = SHOW_POSX;
            }
            operation.Add(hide);
        }
        // The list counts as closed as soon as the close animation starts, not when it ends.
        this.isOpened = false;
        this.effect = operation;
        this.effect.Execute();
    }

    /// <summary>
    /// 动画播放停止
    /// </summary>
    private void StopEffect() {
        if (this.effect == null)
            return;
        this.effect.Stop();
        this.effect = null;
    }

    /// <summary>
    /// 更新加号列表
    /// </summary>
    public void UpdateSceneList() {
        // Unlike Open and Close, this does not stop a running effect; it replaces the stored
        // reference with the new operation.
        ParallelOperation operation = new ParallelOperation();
        Int32 count = this.itemRendererList.Count;

        for (int i = 0; i < count; i++) {
            AreaSceneItemRenderer renderer = this.itemRendererList[i] as AreaSceneItemRenderer;
            if (!renderer.gameObject.activeSelf)
                continue;

            PosXOperation hide = new PosXOperation(renderer.gameObject, this.Duration);
            if (renderer.DataIndex == selectedIndex) {
                renderer.Show();
            } else {
                renderer.Hide();
            }
            operation.Add(hide);
        }
        this.effect = operation;
        this.effect.Execute();
    }
}
