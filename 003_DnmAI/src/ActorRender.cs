/*
 * Wraps an Actor3DLoader so a slot can load a card's 3D model with its animations, extra voice
 * assets and a hidden run effect, and later unload it. Load reuses the current model when card,
 * grade and weapon all match; otherwise it starts a load whose end handler sets the ready
 * animation, disables the model's collider and fires the caller's one-shot callback. DefaultPos
 * keeps the position the slot had at Awake so callers can move it away and back.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

[RequireComponent(typeof(Actor3DLoader))]
public class ActorRender : MonoBehaviour {

    private const string RUN_EFFECT = "FX_SD01";
    private CardItem currentCardItem;
    private Actor3DLoader loader;
    private Action callback;
    //默认位置
    private Vector3 defaultPos;

    private GameObject runEffect;

    public CardItem CurrentCardItem {
        get {
            return currentCardItem;
        }
    }
    public Actor3DAvatar Content {
        get {
            return loader != null ? loader.Content : null;
        }
    }
    public bool IsDone {
        get {
            return Content != null;
        }
    }
    public Vector3 DefaultPos {
        get {
            return defaultPos;
        }
    }
    private void Awake() {
        loader = GetComponent<Actor3DLoader>();
        defaultPos = transform.localPosition;
    }

    public void Load(CardItem item, Action callback = null) {
        // Reuse needs a loaded model with the same card ID, a grade equal to the card's Rare and a
        // weapon ID equal to FullToHalf of the card's; the new callback then runs at once and any
        // stored one is left as is.
        if (loader.Content != null && currentCardItem.CardID == item.CardID && loader.Content.Grade == item.Rare && loader.Content.WeaponID == ConstDataUtil.FullToHalf(item.WeaponID)) {
            //复用之前添加的组件
            if (callback != null) {
                callback.Invoke();
            }
            return;
        }
        this.callback = callback;
        currentCardItem = item;
        if (runEffect != null) {
            NGUITools.Destroy(runEffect);
        }
        GameObject runEffectPrefab = Singleton<AssetManager>.Instance.GetAssetFromLocal<GameObject>(AssetHelper.GetEffect(RUN_EFFECT), true);
        if (runEffectPrefab != null) {
            runEffect = NGUITools.AddChild(gameObject, runEffectPrefab);
            NGUITools.SetLayer(runEffect, gameObject.layer);
            runEffect.SetActive(false);
        }
        // RDY and ATK are always requested; WIN is added only in the scene named 6Battle3DScene.
        List<ActorAnimation> anis = new List<ActorAnimation>();
        anis.Add(ActorAnimation.RDY);
        anis.Add(ActorAnimation.ATK);
        if (Application.loadedLevelName == "6Battle3DScene") {
            anis.Add(ActorAnimation.WIN);
        }

        // The scene name also decides which voice clips load with the model: both in 4Main, only
        // the first in 6Battle3DScene, none elsewhere.
        if (Application.loadedLevelName == "4Main") {
            loader.AddExtraAsset(AssetHelper.GetVoicePath(currentCardItem.Data.s_VOICE_1));
            loader.AddExtraAsset(AssetHelper.GetVoicePath(currentCardItem.Data.s_VOICE_2));
        } else if (Application.loadedLevelName == "6Battle3DScene") {
            // 布阵，加入声音资源
            loader.AddExtraAsset(AssetHelper.GetVoicePath(currentCardItem.Data.s_VOICE_1));
        }

        loader.Load(currentCardItem, false, LoadEndHandler, anis);
    }

    public void Unload() {
        if (runEffect != null) {
            NGUITools.Destroy(runEffect);
        }
        loader.Unload();
        // The callback is cleared before it is invoked, so it fires at most once even if it calls
        // Load or Unload again.
        if (callback != null) {
            Action temp = callback;
            callback = null;
            temp();
        }
    }

    public void PlayAnimation(ActorAnimation type) {
        if (loader != null) {
            loader.CurrentAnimate = type;
        }
        if (runEffect != null) {
            // The run effect is visible only during RUN and hidden for every other animation.
            runEffect.SetActive(type == ActorAnimation.RUN);
        }
    }

    private void LoadEndHandler(Actor3DLoader loader) {
        loader.CurrentAnimate = ActorAnimation.RDY;
        if (loader.Content != null) {
            Collider collider = loader.Content.GetComponent<Collider>();
            if (collider != null) {
                collider.enabled = false;
            }
        }
        if (callback != null) {
            Action temp = callback;
            callback = null;
            temp();
        }
    }
}
