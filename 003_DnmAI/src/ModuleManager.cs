/*
 * Holds one object per concrete module type and drives their lifecycle. Registration adds a module
 * and calls its Initialize. Startup marks the manager started and starts every module, and any
 * module registered afterwards is started at once. UpdateSyncData, ResetDaily and PassDay forward
 * each event to every registered module. Clean disposes all modules and empties the map.
 */
using System;
using System.Collections.Generic;
using DivinaMProtocol;
using Galnevia.Common;

/// <summary>
/// ゲーム内すべてのモジュールを管理するクラス
/// </summary>
public sealed class ModuleManager
{
    private static ModuleManager instance;

    /// <summary>
    /// Keyed by each module's runtime type, so the map holds at most one module per type.
    /// </summary>
    private Dictionary<Type, IModule> moduleMap;
    /// <summary>
    /// Set by Startup and cleared by Clean. It decides whether a newly registered module is started
    /// immediately.
    /// </summary>
    private bool started;

    public ModuleManager()
    {
        moduleMap = new Dictionary<Type, IModule>();
    }

    public static ModuleManager Instance
    {
        get
        {
            if (null == instance)
            {
                instance = new ModuleManager();
            }
            return instance;
        }
    }

    public bool Contains(Type type)
    {
        if (null == moduleMap)
            return false;

        return moduleMap.ContainsKey(type);
    }

    /// <summary>
    /// 全てのモジュールを登録
    /// </summary>
    public void RegisterAll()
    {
        // Each type that passes CheckIsModule is created through its parameterless constructor and
        // registered. RegisterMoudle skips types that are already in the map.
        foreach (Type t in Utils.All(new Filter<Type>(CheckIsModule)))
        {
            IModule module = Activator.CreateInstance(t) as IModule;
            RegisterMoudle(module);
        }
    }

    public void Clean()
    {
        // When there are no modules, the started flag is left as it is.
        if (moduleMap.Count == 0)
        {
            return;
        }

        started = false;
        foreach (KeyValuePair<Type, IModule> pair in moduleMap)
        {
            pair.Value.Dispose();
        }
        // The map is replaced after the loop rather than changed inside it, because a dictionary
        // cannot be modified while it is being enumerated.
        moduleMap = new Dictionary<Type, IModule>();
    }

    /// <summary>
    /// 是否為IModule
    /// </summary>
    /// <param name="type"></param>
    /// <returns></returns>
    private bool CheckIsModule(Type type)
    {
        return type.IsClass && !type.IsAbstract && Utils.IsSubClassOf<IModule>(type);
    }

    /// <summary>
    /// 注册IModule
    /// </summary>
    /// <param name="module"></param>
    public void RegisterMoudle(IModule module)
    {
        Type t = module.GetType();
        // A second module of the same type is ignored, so Initialize runs only once per type.
        if (!this.moduleMap.ContainsKey(t))
        {
            this.moduleMap.Add(t, module);
            module.Initialize();
            // Modules registered after Startup catch up here, so they reach the same state as the
            // modules registered earlier.
            if (started)
            {
                module.Startup();
            }
        }
    }

    public void RegisterMoudle<T>() where T : IModule
    {
        Type t = typeof(T);
        // Checking first avoids constructing an object that would only be thrown away.
        if (!Contains(t))
        {
            IModule module = Activator.CreateInstance<T>();
            RegisterMoudle(module);
        }
    }

    public IModule FindModule<T>()
    {
        return FindModule(typeof(T));
    }

    public IModule FindModule(Type t)
    {
        // Returns null for an unknown type. ModuleBase.Instance relies on this to decide whether
        // to create the module itself.
        if ((null == this.moduleMap) || !this.moduleMap.ContainsKey(t))
        {
            return null;
        }
        return this.moduleMap[t];
    }

    /// <summary>
    /// 启动所有module
    /// </summary>
    public void Startup()
    {
        if (null == moduleMap)
            return;

        started = true;
        foreach (KeyValuePair<Type, IModule> keyValuePair in this.moduleMap)
        {
            keyValuePair.Value.Startup();
        }
    }

    /// <summary>
    /// 同步全部
    /// </summary>
    /// <param name="res"></param>
    public void UpdateSyncData(GameServerRes res)
    {
        if (null == moduleMap)
            return;

        foreach (KeyValuePair<Type, IModule> keyValuePair in this.moduleMap)
        {
            keyValuePair.Value.UpdateSyncData(res);
        }
    }

    /// <summary>
    /// 每日重置
    /// </summary>
    public void ResetDaily()
    {
        if (null == moduleMap)
            return;

        foreach (KeyValuePair<Type, IModule> keyValuePair in this.moduleMap)
        {
            keyValuePair.Value.ResetDaily();
        }
    }

    /// <summary>
    /// 每日切换
    /// </summary>
    public void PassDay()
    {
        if (null == moduleMap)
            return;

        foreach (KeyValuePair<Type, IModule> keyValuePair in this.moduleMap)
        {
            keyValuePair.Value.PassDay();
        }
    }
}
