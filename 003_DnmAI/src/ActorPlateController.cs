///<summary>
/// 轉盤
///</summary>

using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Unity also calls Awake and Update on this component in edit mode, so the layout code runs
/// outside play mode.
/// </summary>
[ExecuteInEditMode]
public class ActorPlateController : UIView
{	
	/// <summary>
	/// Actor slots. Awake hooks each slot's click, drag and press, and CreateMembers loads member i
	/// into slot i.
	/// </summary>
	public ActorRender[] ActorLoaders;

	/// <summary>
	/// Height is the radius along local z and Width the radius along local x, so the slots trace an
	/// ellipse; equal values give a circle.
	/// </summary>
	public int Height;

	public int Width;

	public GameObject Plate;

	/// <summary>
	/// Degrees added to every slot, so at angle 0 slot i sits at StartAngle + i * perAngle.
	/// </summary>
	public float StartAngle = 0;

	public bool IsRotateContent = false;

	/// <summary>
	/// Once the remaining difference in degrees is this small, Update ends the tween through
	/// StopTween.
	/// </summary>
	public float TweenThreshold = 0.001f;

	/// <summary>
	/// Slot transforms sorted by GameObject name, so the layout order comes from the names and not
	/// from the ActorLoaders order.
	/// </summary>
	List<Transform> contents;

	List<CardItem> memberList;

	/// <summary>
	/// Target of the running tween, set by TweenToAngle.
	/// </summary>
	float toAngle;
	/// <summary>
	/// Spacing between slots: with 5 slots it is 360 / 5 = 72.
	/// </summary>
	float perAngle;

	/// <summary>
	/// The setter lays the slots out again only when the value changes, so a forced layout must
	/// write the field and call UpdateAngle, as OnShow does.
	/// </summary>
	public float Angle
	{
		get{ return angle; }
		set{
			if(angle == value)
				return;
			angle = value;
			UpdateAngle();
		}
	}

	float angle;

	private ActorRender firstActor;
	private bool isCreated;
	private int loadedNum;
	private int totalNum;

	/// <summary>
	/// Stays false from Show until member loading completes.
	/// </summary>
	public override bool CheckCreated()
	{
		return base.CheckCreated() && isCreated;
	}

	public event Action DragEndEvent;
	public event Action StartDragEvent;

	protected override void Awake ()
	{
		base.Awake();
		foreach(ActorRender actor in ActorLoaders){
			UIEventListener listener = UIEventListener.Get(actor.gameObject);
			listener.onClick += ActorClickHandler;
			listener.onDrag += ActorDragHandler;
			listener.onPress += ActorPressHandler;
		}

		UpdateContents();
	}

	public ActorRender FirstActor
	{
		get{ return firstActor; }
	}

	private void UpdateContents()
	{
		contents = new List<Transform>();
		foreach(ActorRender actor in ActorLoaders){
			contents.Add(actor.transform);
		}
		
		contents.Sort((x,y)=>{
			return x.name.CompareTo(y.name);
		});
		
		perAngle = 360f / contents.Count;
	}

	/// <summary>
	/// Clearing isCreated first keeps CheckCreated false while actors load. A PartyItem supplies
	/// its card list; other data is read as a List&lt;CardItem&gt;. Any other type becomes null,
	/// which unloads every slot.
	/// </summary>
	public override void Show(object data = null, Action<UIView> callback = null, bool useTransition = true)
	{
		isCreated = false;
		if(data is PartyItem){
			PartyItem item = (PartyItem)data;
			memberList = item.ListCardItem(true);
		}else{
			memberList = data as List<CardItem>;
		}

		StartCoroutine(CreateMembers());
		base.Show(data, callback, useTransition);
	}

	/// <summary>
	/// Turns the plate so the item's slot lands on a slot boundary. With perAngle 72, StartAngle 0,
	/// angle 10 and index 2, the target is 10 + 144 = 154, which rounds to 2 * 72 = 144. An item
	/// that is in no slot is ignored.
	/// </summary>
	public void MoveTo(CardItem item)
	{
		int idx = FindActorRenderIdx(item);
		if(idx < 0)
			return;

		float toAngle = (angle % 360) + StartAngle + idx * perAngle;
		TweenToAngle((Mathf.Round(toAngle / perAngle)) * perAngle);
	}

	public int FindActorRenderIdx(CardItem item)
	{
		if(ActorLoaders == null)
			return -1;
			
		int count = ActorLoaders.Length;
		for(int i = 0;i < count;i ++){
			if(ActorLoaders[i].CurrentCardItem == item){
				return i;
			}
		}
		return -1;
	}

	protected override void OnShow (object data)
	{
		// The field is written directly because the Angle setter would skip UpdateAngle when angle
		// is already 0.
		angle = 0;
		UpdateAngle();
		firstActor = FindFrontActor();
	}

	protected override void OnHide ()
	{
		// Hiding mid-tween snaps the plate to its target and raises DragEndEvent.
		StopTween();
	}

	/// <summary>
	/// Loads min(members, slots) actors and waits 0.1 seconds after each real load. A null member
	/// unloads its slot and counts as loaded at once. With 3 members and 5 slots, slots 3 and 4 are
	/// unloaded.
	/// </summary>
	IEnumerator CreateMembers()
	{
		if(memberList != null && memberList.Count > 0)
		{
			int count = memberList.Count;
			count = Math.Min(count, ActorLoaders.Length);
			loadedNum = 0;
			totalNum = count;
			for(int i = 0;i < count; i ++){
				CardItem cardItem = memberList[i];
				ActorRender actor = ActorLoaders[i];
				if(cardItem != null){
					actor.Load(cardItem, LoadEndHandler);
					yield return new WaitForSeconds(0.1f);
				}else{
					actor.Unload();
					LoadEndHandler();
				}
			};
			for(int i = count;i < ActorLoaders.Length;i ++){
				RemoveMemberAt(i);
			}
		}else{
			RemoveAllMembers();
		}

		isCreated = true;
	}

	/// <summary>
	/// Counts finished loads. When loadedNum reaches totalNum, the plate counts as created.
	/// </summary>
	void LoadEndHandler()
	{
		loadedNum ++;
		if(loadedNum >= totalNum){
			isCreated = true;
		}
	}

	void RemoveAllMembers()
	{
		int count = ActorLoaders.Length;
		for(int i = 0;i < count;i ++)
		{
			RemoveMemberAt(i);
		}
	}

	void RemoveMemberAt(int index)
	{
		if(index < 0 || index >= ActorLoaders.Length)
			return;

		ActorRender actor = ActorLoaders[index];
		actor.Unload();
	}		

	/// <summary>
	/// Each sorted slot gets t = angle mod 360 + StartAngle + i * perAngle, then x = cos(t) * Width
	/// and z = sin(t) * Height. For example, angle 30, i 2 and perAngle 72 give t = 174 degrees.
	/// </summary>
	void UpdateAngle()
	{
		if(contents == null || contents.Count == 0)
			return;

		int count = contents.Count;
		for(int i = 0;i < count;i ++)
		{
			Transform actor = contents[i];
			Vector3 position = actor.localPosition;
			float toAngle = angle % 360 + StartAngle + i * perAngle;
			float radian = toAngle * Mathf.Deg2Rad;
			position.z = Mathf.Sin(radian) * Height;
			position.x = Mathf.Cos(radian) * Width;
			actor.localPosition = position;

			// With IsRotateContent each slot turns to y = -90 - t, so t 174 gives -264. Without
			// it, the slot's rotation is reset to zero.
			if(IsRotateContent){
				Vector3 euler = actor.localEulerAngles;
				euler.y = -90 - toAngle;
				euler.y %= 360;
				actor.localEulerAngles = euler;
			}else{
				actor.localEulerAngles = Vector3.zero;
			}
		}

		if(Plate != null){
			Vector3 euler = Plate.transform.localEulerAngles;
			// The plate turns opposite to angle.
			euler.y = -angle;
			Plate.transform.localEulerAngles = euler;
		}
	}

	float pressTime;
	float pressAngle;

	/// <summary>
	/// A press records the time and angle and stops any tween. On release, the plate moves on one
	/// slot in the drag direction if the drag was quick (within 1 second and over 1 degree) or
	/// covered more than a third of perAngle, then snaps to a slot. Example with perAngle 72
	/// starting at 0: a 20-degree drag in 0.5 seconds goes to 72, the same drag over 2 seconds
	/// returns to 0, and a slow 30-degree drag passes 24 and goes to 72.
	/// </summary>
	void OnPress(bool isPressed)
	{
		if(isPressed)
		{
			pressTime = Time.realtimeSinceStartup;
			pressAngle = Angle;
			useTween = false;
			if(StartDragEvent != null)
			{
				StartDragEvent();
			}
			return;
		}
		
		float toAngle = Angle;
		float currentDelta = Angle - pressAngle;
		currentDelta %= perAngle;
		float delta = Mathf.Abs(currentDelta);
		if((Time.realtimeSinceStartup - pressTime <= 1 && delta > 1)
			|| delta > perAngle / 3
		){
			toAngle -= currentDelta;
			if(currentDelta > 0){
				toAngle += perAngle;
			}else{
				toAngle -= perAngle;
			}
		}
		
		TweenToAngle((Mathf.Round(toAngle / perAngle)) * perAngle);
	}

	/// <summary>
	/// Clearing firstActor leaves the front actor unknown until StopTween finds it again.
	/// </summary>
	void TweenToAngle(float angle)
	{
		firstActor = null;
		toAngle = angle;
		useTween = true;
	}

	/// <summary>
	/// Does nothing unless a tween is running. Otherwise it snaps to the target, finds the new
	/// front actor and raises DragEndEvent.
	/// </summary>
	public void StopTween()
	{
		if(!useTween)
			return;
		Angle = toAngle;
		useTween = false;

		firstActor = FindFrontActor();
		if(DragEndEvent != null){
			DragEndEvent();
		}
	}

	/// <summary>
	/// The front slot is the one with the smallest local z; on a tie, the earlier slot in name
	/// order wins.
	/// </summary>
	ActorRender FindFrontActor()
	{
		int count = contents.Count;
		if(count <= 0)
			return null;
		Transform firstTransform = contents[0];
		for(int i = 1;i < count;i ++){
			Transform temp = contents[i];
			if(temp.localPosition.z < firstTransform.localPosition.z)
			{
				firstTransform = temp;
			}
		}
		return firstTransform.GetComponent<ActorRender>();
	}

	bool useTween = false;

    void ActorDragHandler(GameObject go, Vector2 delta)
    {
		OnDrag(delta);
    }

	void ActorPressHandler(GameObject go, bool isPressed)
	{
		OnPress(isPressed);
	}

    /// <summary>
    /// Plays the attack animation, then one of the card's two voices, since Random.Range(0, 2)
    /// returns 0 or 1.
    /// </summary>
    void ActorClickHandler(GameObject go)
    {
		ActorRender actor = go.GetComponent<ActorRender>();
		if (actor != null)
		{
			actor.PlayAnimation(ActorAnimation.ATK);
		}
		if (actor.CurrentCardItem != null)
		{
			DNMTools.StopVoice();
			if (UnityEngine.Random.Range(0, 2) == 0)
			{
				DNMTools.PlayVoice(actor.CurrentCardItem.Data.s_VOICE_1);
			}
			else {
				DNMTools.PlayVoice(actor.CurrentCardItem.Data.s_VOICE_2);
			}

		}
	}

	/// <summary>
	/// A horizontal drag turns the plate 0.1 degree per unit of delta.x.
	/// </summary>
	void OnDrag(Vector2 delta)
	{
		Angle += (delta.x * 0.1f);
	}

	void Update ()
	{
		if(useTween)
		{
			// SpringLerp gives an eased fraction that depends on frame time, and LerpAngle closes
			// in on toAngle the shorter way round.
			Angle = Mathf.LerpAngle(Angle, toAngle, NGUIMath.SpringLerp(8f, RealTime.deltaTime));
			if(Mathf.Abs(Mathf.DeltaAngle(Angle, toAngle)) <= TweenThreshold)
			{
				StopTween();
			}
		}
	}
}
