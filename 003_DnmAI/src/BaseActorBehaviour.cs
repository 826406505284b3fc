/*
 * Moves an actor across the plane and keeps its sprite animation and facing in step with that
 * movement, as a base for concrete actors that supply ChangeAvatar. MoveToPosition turns a 2D
 * target into a TweenPosition on the cached game object, switches the sprite to its run state and
 * flips the facing. When the tween finishes, OnMoveFinish hands control back to the sprite, which
 * picks its idle state. StopMovement and EnableMovement pause and resume this, and both end in
 * that same return to idle.
 */
using UnityEngine;

public abstract class BaseActorBehaviour : MonoBehaviour
{
    public float moveSpeed = 5;

    /// <summary>
    /// Stays -1 until a caller assigns an ID.
    /// </summary>
    private long actorID = -1;
    public long ActorID
    {
        get { return actorID; }
        set { actorID = value; }
    }

    /// <summary>
    /// 角色動作速度 (目前用於攻防)
    /// </summary>
    [HideInInspector]
    public float m_ActSpeed = 1;
        
    protected bool shouldStopMove = false;

    public Vector3 TarPos { get { return currentTargetPosition; } }

    #region MONO

    protected Transform cachedTransform;
    public Transform CachedTransform
    {
        get 
        { 
            // Fetched from Unity on first read and reused on later reads.
            if (cachedTransform == null)
                cachedTransform = transform;
                return cachedTransform; 
        }
    }

    protected GameObject cachedGameObject;
    public GameObject CachedGameObject
    {
        get
        {
            if (cachedGameObject == null)
                cachedGameObject = gameObject;
            return cachedGameObject;
        }
    }

    #endregion

    #region Actor Properties

    protected Vector3 currentTargetPosition;

    public string ActorAvatar
    {
        get { return characterSpriteAnimation.AtlasName ; }
        // Setting the avatar defers to the subclass's ChangeAvatar, while reading it returns the
        // name of the atlas currently on the sprite.
        set { ChangeAvatar(value); }
    }

    #endregion

    protected TweenPosition tweenPosition;
    public CharacterSpriteAnimation characterSpriteAnimation;
    public Transform shadow;

    /// <summary>
    /// Starts at Right, so a first ChangeDirection(Right) returns without touching the scale.
    /// </summary>
    protected ActorDir faceDirection = ActorDir.Right;

    private void LateUpdate()
    {
    }

    public void MoveToPosition(Vector2 tarPos)
    {
        Vector3 targetPos = new Vector3(tarPos.x, 0, tarPos.y);

        // A target equal to the stored target position is ignored.
        if (targetPos == currentTargetPosition)
            return;

        Vector3 originalPosition = CachedTransform.localPosition;

        // The x component is the horizontal gap; the y component is the target's z minus the
        // current local y, so local y carries the second plane coordinate.
        Vector2 travelDistance = new Vector2(targetPos.x - originalPosition.x, targetPos.z - originalPosition.y);

        float xTime = Mathf.Abs(travelDistance.x / moveSpeed);
        float yTime = Mathf.Abs(travelDistance.y / moveSpeed);
        // Each axis is timed separately at moveSpeed and the longer one sets the tween length;
        // with moveSpeed 5 and a gap of (10, -5) that is max(2, 1) = 2 seconds.
        float longestTime = Mathf.Max(xTime, yTime);

        // Gaps that would take 0.0001 s or less get no tween at all.
        if (longestTime > 0.0001)
        {
            tweenPosition = UITweener.Begin<TweenPosition>(CachedGameObject, longestTime);
            tweenPosition.ignoreTimeScale = false;
            tweenPosition.from = tweenPosition.value;
            EventDelegate.Add(tweenPosition.onFinished, OnMoveFinish);


            float yLev = tweenPosition.value.y + travelDistance.y;
            // The z component is set to the same value as the new y, so depth follows the vertical
            // level.
            tweenPosition.to = new Vector3(tweenPosition.value.x + travelDistance.x, yLev, yLev); 
        }

        if (longestTime > 0.0001)
        {
            characterSpriteAnimation.CurrentAnimationState = CharacterSpriteAnimation.SpriteAnimationState.RUN01.ToString();
        }
        else 
        {
            // With no travel the sprite goes straight back to its idle state instead of running.
            characterSpriteAnimation.OnAnimationFinish(null);
        }

        // A zero horizontal gap keeps the current facing.
        if (travelDistance.x > 0)
        {
            ChangeDirection(ActorDir.Right);
        }
        else if (travelDistance.x < 0)
        {
            ChangeDirection(ActorDir.Left);
        }  
    }

    protected void StopMovement()
    {
        shouldStopMove = true;

        // Disabling the tween freezes the actor where it stands before the sprite is sent back to
        // idle.
        if (tweenPosition != null)
            tweenPosition.enabled = false;

        characterSpriteAnimation.OnAnimationFinish(null);
    }

    protected void EnableMovement() 
    {
        shouldStopMove = false;
        OnMoveFinish();
    }

    public abstract void ChangeAvatar(string avatarName);

    protected void ChangeDirection(ActorDir newDirection)
    {
        if (faceDirection == newDirection)
        {
            return;
        }

        Vector3 currentLocalScale = characterSpriteAnimation.CachedTransform.localScale;

        if (newDirection == ActorDir.Right)
        {
            // Only the sign of the x scale changes, so any scale magnitude set elsewhere is kept.
            currentLocalScale.x = Mathf.Abs(currentLocalScale.x);
        }
        else
        {
            currentLocalScale.x = -Mathf.Abs(currentLocalScale.x);
        }

        characterSpriteAnimation.CachedTransform.localScale = currentLocalScale;

        faceDirection = newDirection;
    }

    public virtual void OnMoveFinish()
    {
        characterSpriteAnimation.OnAnimationFinish(null);
    }

    public virtual void UpdateDrag()
    {
        
    }
}
