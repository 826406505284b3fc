/*
 * Badge that adds up the notification counts of the selected modules and shows or hides the
 * inherited mark. When the component is enabled, the selection bitmask picks the modules. It
 * subscribes to each picked module's count-changed event, so any change recomputes the total.
 * Disabling the component unsubscribes all of them.
 */
using UnityEngine;
using System.Collections.Generic;

public class ModuleNotifyMark : NotifyMark
{
    public enum NotifyModuleType
    {
        Friend,
        Gallery,
        Mail,
        Achievement,
        Gacha,
        Territory,
        WorldTree,
        ActivityQuest,
        AssistBattle,

        /// <summary>
        /// Count is not a module. It gives the number of bits that OnEnable reads from selection.
        /// </summary>
        Count
    }

    /// <summary>
    /// Bit i selects enum value i. For example, 5 (binary 101) selects Friend and Mail.
    /// </summary>
    public int selection = 0;
    List<NotifyModuleType> listenerList = new List<NotifyModuleType>();

    /// <summary>
    /// Unity runs the first OnEnable before Start, so OnEnable refreshes the count only after Start
    /// has run. On first activation, Start does the refresh.
    /// </summary>
    bool started = false;

    void Start()
    {
        started = true;

        UpdateCount();
    }

    void OnEnable()
    {
        var max = (int)NotifyModuleType.Count;
        for (int i = 0; i < max; i++)
        {
            if ((selection >> i & 1) == 1)
            {
                AddListener((NotifyModuleType)i);
            }
        }

        if (started)
        {
            UpdateCount();
        }
    }

    void OnDisable()
    {
        RemoveAllListener();
    }

    public void AddListener(NotifyModuleType type)
    {
        // Duplicates are ignored so the handler is never subscribed twice for one type.
        if (listenerList.Contains(type))
            return;

        listenerList.Add(type);

        var counter = GetCounter(type);
        if (null != counter)
        {
            counter.NotifyCountChangedEvent += CountChangedHandler;
        }
    }

    public void RemoveListener(NotifyModuleType type)
    {
        var index = listenerList.IndexOf(type);
        if (index != -1)
        {
            listenerList.RemoveAt(index);

            var counter = GetCounter(type);
            if (null != counter)
            {
                counter.NotifyCountChangedEvent -= CountChangedHandler;
            }
        }
    }

    public void RemoveAllListener()
    {
        var count = listenerList.Count;
        // Walks backwards because RemoveListener removes entries from the list being indexed.
        for (int i = count - 1; i >= 0; i--)
        {
            RemoveListener(listenerList[i]);
        }

        listenerList.Clear();
    }

    /// <summary>
    /// Reading a module's Instance creates and registers that module if the manager does not hold
    /// it yet.
    /// </summary>
    INotifyCounter GetCounter(NotifyModuleType type)
    {
        switch (type)
        {
            case NotifyModuleType.Achievement:
                return AchievementModule.Instance;
            case NotifyModuleType.Friend:
                return SocialModule.Instance;
            case NotifyModuleType.Gacha:
                return GachaModule.Instance;
            case NotifyModuleType.Gallery:
                return GalleryModule.Instance;
            case NotifyModuleType.Mail:
                return MailModule.Instance;
            case NotifyModuleType.Territory:
                return TerritoryModule.Instance;
            case NotifyModuleType.WorldTree:
                return WorldTreeModule.Instance;
            case NotifyModuleType.ActivityQuest:
                return ActivityQuestModule.Instance;
            case NotifyModuleType.AssistBattle:
                return AssistModule.Instance;
        }
        return null;
    }

    void UpdateCount()
    {
        if (null == listenerList)
            return;

        var count = listenerList.Count;
        // When nothing is selected, the mark is left unchanged rather than hidden.
        if (count <= 0)
            return;

        var value = 0;
        foreach (var m in listenerList)
        {
            var counter = GetCounter(m);
            if (null != counter)
            {
                value += counter.NotifyCount;
            }
        }

        if (value > 0)
        {
            Show(value);
        }
        else
        {
            Hide();
        }
    }

    void CountChangedHandler()
    {
        UpdateCount();
    }
}
