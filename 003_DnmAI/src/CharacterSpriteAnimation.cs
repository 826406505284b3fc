/*
 * Plays a character's sprite animations by named state and decides which state to fall back to
 * when one ends. Awake hooks the underlying animation's finish event to OnAnimationFinish and
 * picks a starting state. Setting AtlasName swaps in a freshly loaded atlas, rebuilds the cached
 * state list, and then replays or replaces the current state. Out of battle the idle state is
 * RDY01 when the atlas has it and STY01 otherwise; in battle it is STY01.
 */
using UnityEngine;

[ExecuteInEditMode]
public class CharacterSpriteAnimation : AdvancedSpriteAnimation
{
    public enum SpriteAnimationState
    {
        RDY01,
        RUN01,
        ATK01,
        SKL01,
        SKL02,
        STY01,
        WIN01,
		DZY01,
		CTL01,
        Count
    };

    public bool IsFighting
    {
        get;
        set;
    }

    private Transform cachedTransform;
    public Transform CachedTransform
    {
        get
        {
            if (cachedTransform == null)
                cachedTransform = transform;
                return cachedTransform;
        }
    }

    public string AtlasName
    {
        get
        {
            return Sprite.atlas.name;
        }
        set
        {
            // Reads as: no atlas yet, or a different non-empty name; with no atlas loaded, even an
            // empty name reaches ChangeAtlas.
            if (Sprite.atlas == null || Sprite.atlas.name != value && !string.IsNullOrEmpty(value))
            {
                ChangeAtlas(value);
            }
        }
    }

    private void Awake()
    {
        spriteAnimation.onFinished += OnAnimationFinish;

        RebuildSpriteAnimationInfoList();

        if (GetState(SpriteAnimationState.RDY01.ToString()) == null)
        {
            CurrentAnimationState = SpriteAnimationState.STY01.ToString();
        }
        else
        {
            CurrentAnimationState = SpriteAnimationState.RDY01.ToString();
        }
    }

    public override void OnAnimationFinish(GameObject animationObject)
    {

        if (IsFighting == true)
        {
            // When WIN01 ends during a fight it is held instead of returning to STY01.
            if (CurrentAnimationState == SpriteAnimationState.WIN01.ToString())
                return;

            CurrentAnimationState = SpriteAnimationState.STY01.ToString();
        }
        else
        {
            if (GetState(SpriteAnimationState.RDY01.ToString()) == null)
            {
                CurrentAnimationState = SpriteAnimationState.STY01.ToString();
            }
            else
            {
                CurrentAnimationState = SpriteAnimationState.RDY01.ToString();
            }
        }
        
    }

    private void ChangeAtlas(string atlasName)
    {
        

        // 載入新圖集
        UIAtlas newAtlas = ResourcesManager.LoadActorAtlas( atlasName  );

        if (newAtlas == null)
            return;

        mSprite.atlas = newAtlas;
        
        // 清除快取中的資訊
        animationStates = null;

        // 與目前貼圖快取
        RebuildSpriteAnimationInfoList();

        
        // The new atlas may lack the current state, in which case the normal end-of-animation
        // fallback picks one that it has.
        if (GetState(CurrentAnimationState) == null)
        {
            OnAnimationFinish(this.gameObject);
        }
        else
        {
            // 重播目前狀態(因為換了圖集,貼圖的資訊可能會變,所以必須重設)
            CurrentAnimationState = CurrentAnimationState;
        }
        
    }
}
