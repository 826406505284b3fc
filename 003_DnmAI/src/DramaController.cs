/*
 * Shows a drama as a sequence of messages in a chat box, with 3D speaker models placed left, right
 * or centre. Show resolves the drama from its argument and asks DNMPatchManager to load its
 * assets. CheckCreated stays false until that load ends; then one Actor3DLoader is built and
 * hidden for each speaker model. OnShowLater plays from message 0, and OnClick pages through the
 * chat box and then through the messages. After the last message, or on skip, Close marks the
 * drama played, raises DramaCompleteEvent, cleans up and runs the caller's callback.
 */
using System;
using System.Diagnostics;
using UnityEngine;
using System.Collections.Generic;

public class DramaController : UIViewContainer
{
    /// <summary>
    /// Local x distance of a side speaker from the centre; Left uses the negative value.
    /// </summary>
    public float ActorPositionOffset = 6f;
    /// <summary>
    /// Local x offset of the name plate; Left and Center use the negative value.
    /// </summary>
    public float NamePositionOffset = 307f;
    /// <summary>
    /// Yaw in degrees for side speakers; Left turns by the negative value.
    /// </summary>
    public float AngleOffset = 15f;

    public event Action DramaCompleteEvent;
    public UIChatBox ChatBox;
    public UILabel NameField;
    public UIButton SkipBtn;
    public GameObject ActorContainer;
    public GameObject NextPageMark;
    public GameObject nameGroup;
    public Shader actorShader;

    private DramaItem currentDrama;
    private int messageIndex;
    /// <summary>
    /// Set only from DramaShowData; Clean clears it, which is why Close copies it first.
    /// </summary>
    private Action showEndCallback;
    private bool isLoaded;
    /// <summary>
    /// Keyed by speaker model; it is null until CreateActor runs and again after CleanActorCache.
    /// </summary>
    private Dictionary<string, Actor3DLoader> actorCache;

    public override string Title
    {
        get
        {
            // Uses the GameObject's name as the view title.
            return name;
        }
    }

    protected override void Awake()
    {
        base.Awake();

        ChatBox.ShowPageEndEvent += PageEndHandler;
        UIEventListener.Get(SkipBtn.gameObject).onClick += SkipBtnClickHandler;
    }

    public override void Show(object data = null, Action<UIView> callback = null, bool useTransition = true)
    {
        // Clean unloads the previous drama's assets and actors before the new drama is resolved.
        Clean();
        currentDrama = null;

        // The argument may be a DramaShowData (an ID plus a callback), a DramaItem, or a bare int
        // ID; anything else leaves currentDrama null.
        if (data is DramaShowData)
        {
            DramaShowData danshowShowData = (DramaShowData)data;

            currentDrama = ModuleBase<DramaModule>.Instance.FindDrama(danshowShowData.dramaID);
            showEndCallback = danshowShowData.completeCallback;

        } else if (data is DramaItem) {
            currentDrama = (DramaItem)data;

        } else if (data is int) {
            currentDrama = ModuleBase<DramaModule>.Instance.FindDrama((int)data);
        }

        // Cleared before base.Show so that CheckCreated reports false until the asset load ends.
        isLoaded = false;
        base.Show(data, callback, useTransition);

        if (currentDrama != null)
        {
            DNMPatchManager.Instance.Load(AssetHelper.GetDramaPaths(currentDrama,true));

            // If the patch manager has already finished, there is no event to wait for, so the
            // handler runs at once.
            if (!DNMPatchManager.Instance.IsDone)
            {
                DNMPatchManager.Instance.LoadCompleteEvent += LoadAssetCompleteHandler;
                DNMPatchManager.Instance.ErrorEvent += LoadAssetErrorHandler;
            }
            else
            {
                LoadAssetCompleteHandler();
            }
        }
        else
        {
            UnityEngine.Debug.LogWarning("無可顯示的劇情, data=" + data);
            // With no drama the load still counts as complete, so the view becomes created and
            // OnShowLater can close it.
            LoadAssetCompleteHandler();
        }
    }

    protected override void OnShow(object info)
    {
        //隱藏節目顯示文字區
        NGUITools.SetActive(NextPageMark, false);

        // In the 6Battle3DScene scene the view's local z is set to -360; other scenes keep their
        // position.
        if (Application.loadedLevelName == "6Battle3DScene") {
            var curPos = this.cachedTransform.localPosition;
            curPos.z = -360f;
            this.cachedTransform.localPosition = curPos;
        }
    }

    #region UIView Implement
    public override bool CheckCreated()
    {
        //Only final status is created.
        return base.CheckCreated() && isLoaded;
    }
    #endregion

    /// <summary>
    /// Runs on load success, on error, and directly when no wait is needed; removing the handlers
    /// first means they fire at most once per load.
    /// </summary>
    private void LoadAssetCompleteHandler()
    {
        DNMPatchManager.Instance.LoadCompleteEvent -= LoadAssetCompleteHandler;
        DNMPatchManager.Instance.ErrorEvent -= LoadAssetErrorHandler;

        //將Drama所屬召喚獸的GameObject和動作加入Cache
        this.CreateActor();
        HideAllActor();
        isLoaded = true;
    }

    /// <summary>
    /// Makes two passes over the messages. The first collects the distinct animations of each
    /// speaker model, and the second creates one loader for each model that has mob data. Messages
    /// with ShowType None or no model are skipped. Example: model A with animations X, X, Y and
    /// model B with Z give A:[X, Y] and B:[Z], so two loaders are made.
    /// </summary>
    private void CreateActor()
    {
        if (currentDrama == null)
        {
            return;
        }

        actorCache = new Dictionary<string, Actor3DLoader>();
        var dic = new Dictionary<string,List<ActorAnimation>>();

        foreach (DramaMessage message in currentDrama.Messages)
        {
            if (message.ShowType == DramaShowType.None || string.IsNullOrEmpty(message.SpeakerModel))
            {
                continue;
            }

            if ( !dic.ContainsKey( message.SpeakerModel ) ) {
                dic.Add( message.SpeakerModel, new List<ActorAnimation>() );
            }

            var list = dic[message.SpeakerModel];

            if (!list.Contains(message.SpeakerAnimate)) {
                list.Add( message.SpeakerAnimate );
            }
        }

        foreach (DramaMessage message in currentDrama.Messages)
        {
            if (message.ShowType == DramaShowType.None || string.IsNullOrEmpty(message.SpeakerModel))
            {
                continue;
            }

            if (!actorCache.ContainsKey(message.SpeakerModel))
            {
                MOB_DATA mobdata = message.SpeakerMobData;

                if (mobdata != null)
                {
                    // Each loader is a child of ActorContainer, so the local positions set in
                    // PlayDrama are relative to that container.
                    Actor3DLoader loader = NGUITools.AddChild<Actor3DLoader>(ActorContainer);
                    loader.Load(mobdata, ActorLoadCompleteHandler, dic[message.SpeakerModel]);
                    //加入快取
                    actorCache.Add(message.SpeakerModel, loader);
                }
            }
        }
    }

    /// <summary>
    /// Runs once for each loaded actor; a loader with no content is left untouched.
    /// </summary>
    private void ActorLoadCompleteHandler(Actor3DLoader loader)
    {
        if (loader.Content == null)
        {
            return;
        }

        loader.Content.defaultAnimationType = ActorAnimation.DRA3;

        // Without actorShader the model keeps its own shader, colour and light probe setting.
        if (actorShader != null)
        {
            loader.Content.ReplaceShader(actorShader);
            loader.Content.ReplaceColor(Color.white);
            loader.Content.UseLightProbes = false;
        }
    }

    private void LoadAssetErrorHandler(string message)
    {
        UnityEngine.Debug.LogWarning("劇情載入錯誤, msg=" + message);

        DNMPatchManager.Instance.LoadCompleteEvent -= LoadAssetCompleteHandler;
        DNMPatchManager.Instance.ErrorEvent -= LoadAssetErrorHandler;
        // A failed load is treated like a finished one: the view still opens and plays with
        // whatever assets are available.
        isLoaded = true;

        LoadAssetCompleteHandler();
    }

    protected override void OnShowLater()
    {
        if (currentDrama != null)
        {
            messageIndex = 0;
            PlayDrama(currentDrama, messageIndex);
        }
        else
        {
            //沒有資料會AlphaTween不會動要把畫面砍掉
            Close();
        }
    }

    #region Event Handlers
    /// <summary>
    /// A tap hides the next-page mark. The chat box advances its own pages first, and only when its
    /// text has ended does the next message start.
    /// </summary>
    public void OnClick()
    {
        NGUITools.SetActive(NextPageMark, false);

        if (ChatBox.IsEnd)
        {
            NextDrama();
        }
        else
        {
            ChatBox.NextPage();
        }
    }

    /// <summary>
    /// Shared reset used at the start of Show and inside Close. It unloads the drama's assets,
    /// destroys the cached actors and clears the callback.
    /// </summary>
    private void Clean()
    {
        if (currentDrama != null)
        {
            DNMPatchManager.Instance.Unload(AssetHelper.GetDramaPaths(currentDrama,false));
            currentDrama = null;
        }

        CleanActorCache();
        messageIndex = 0;
        DNMPatchManager.Instance.LoadCompleteEvent -= LoadAssetCompleteHandler;
        DNMPatchManager.Instance.ErrorEvent -= LoadAssetErrorHandler;
        NGUITools.SetActive(NextPageMark, false);
        showEndCallback = null;
        NGUITools.SetActive(nameGroup, false);
        ChatBox.Clean();
    }

    /// <summary>
    /// Every actor and the name plate are hidden first, and then only this message's speaker is
    /// shown; a null message returns with everything hidden. Example: a Left message puts the actor
    /// at x -6, turned -15 degrees, with the name at x -307. Right mirrors these values, and Center
    /// uses 0, 0 and -307.
    /// </summary>
    private void PlayDrama(DramaItem item, int index)
    {
        HideAllActor();
        NGUITools.SetActive(nameGroup, false);
        DramaMessage message = item.GetMessageByIndex(index);

        if (message == null)
        {
            return;
        }

        PlayBGM(message.BGMPath);

        ChatBox.Show(message.FormatedText, null, true);
        string speakerModel = message.SpeakerModel;

        // A message with no cached model, including a speaker without mob data, shows its text
        // only, with an empty name.
        if (message.ShowType != DramaShowType.None && actorCache.ContainsKey(speakerModel))
        {
            NGUITools.SetActive(nameGroup, true);
            Vector3 namePos = nameGroup.transform.localPosition;
            Actor3DLoader loader = actorCache[speakerModel];
            NGUITools.SetActive(loader.gameObject, true);
            Transform transform = loader.transform;
            Vector3 angle = transform.localEulerAngles;
            Vector3 position = transform.localPosition;

            switch (message.ShowType)
            {
                case DramaShowType.Left:
                    position.x = -ActorPositionOffset;
                    angle.y = -AngleOffset;
                    namePos.x = -NamePositionOffset;
                    break;

                case DramaShowType.Right:
                    position.x = ActorPositionOffset;
                    angle.y = AngleOffset;
                    namePos.x = NamePositionOffset;
                    break;

                case DramaShowType.Center:
                    position.x = 0;
                    angle.y = 0;
                    namePos.x = -NamePositionOffset;
                    break;

                case DramaShowType.None:
                    break;
            }

            transform.localPosition = position;
            transform.localEulerAngles = angle;
            nameGroup.transform.localPosition = namePos;
            if (loader.Content != null)
            {
                loader.Content.PlayAnimation(message.SpeakerAnimate);
            }
            NameField.text = message.SpeakerName;
        }
        else
        {
            NameField.text = string.Empty;
        }
    }

    private void PlayBGM(string name)
    {
        DNMTools.PlayBGM(name);
    }

    private void ResetBGM()
    {
        // Only the 4Main scene gets the default BGM back; in other scenes the current BGM is left
        // as it is.
        if (Application.loadedLevelName == "4Main")
        {
            DNMTools.PlayBGM( ConstDataUtil.DefaultBGM );
        }
    }

    private void HideAllActor()
    {
        if (actorCache == null)
        {
            return;
        }

        foreach (var kv in actorCache)
        {
            NGUITools.SetActive(kv.Value.gameObject, false);
        }
    }

    #region Cache
    private void CleanActorCache()
    {
        if (actorCache == null)
        {
            return;
        }

        foreach (var kv in actorCache)
        {
            // The loader GameObjects are destroyed, not just hidden, so the next drama builds its
            // own.
            NGUITools.Destroy(kv.Value.gameObject);
        }

        actorCache = null;
    }
    #endregion
    #endregion

    private void PageEndHandler()
    {
        // Example: with 3 messages at index 2 and the chat box on its last page, the mark stays
        // hidden. It shows while the box has more pages or another message follows.
        bool existNext = messageIndex + 1 < currentDrama.Messages.Count;
        NGUITools.SetActive(NextPageMark, !ChatBox.IsEnd || existNext);
    }

    private void SkipBtnClickHandler(GameObject go)
    {
        Close();
    }

    private void NextDrama()
    {
        messageIndex++;

        // Past the last message the drama closes.
        if (messageIndex >= currentDrama.Messages.Count)
        {

            Close();
        }
        else
        {
            PlayDrama(currentDrama, messageIndex);
        }
    }

    /// <summary>
    /// Order matters here. The drama is marked played and DramaCompleteEvent is raised while
    /// currentDrama is still set. The callback is copied because Clean clears showEndCallback, and
    /// it runs only after the view is closed.
    /// </summary>
    private void Close()
    {
        ResetBGM();

        if (currentDrama != null && currentDrama.IsPlayed == false)
        {
            // Status is changed through the drama's GroupID, and only when the drama has not been
            // played before.
            ModuleBase<DramaModule>.Instance.ChangeDramaStatus(currentDrama.GroupID, true);
        }

        if (DramaCompleteEvent != null)
        {
            DramaCompleteEvent();
        }

        Action callback = showEndCallback;
        Clean();
        Singleton<UIManager>.Instance.Close(this,false);

        if (callback != null)
        {
            callback();
        }        
    }
}
