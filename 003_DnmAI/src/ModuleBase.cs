/*
 * Base for singleton game modules. Each concrete T has one shared instance, which is looked up in
 * ModuleManager or added to it on first access. Subclasses supply Initialize and Startup and may
 * override the sync, daily and dispose hooks that the manager calls. They send server commands
 * through GameServerService.
 */
using System;
using DivinaMProtocol;

public abstract class ModuleBase<T> : IDisposable, IModule where T:IModule
{
    private static T instance;

    public abstract void Initialize();
    public abstract void Startup();

    public static T Instance
    {
        get
        {
            if (null == ModuleBase<T>.instance)
            {
                // A module the manager already holds, for example one created by RegisterAll, is
                // adopted so both sides share one object. Otherwise a new one is created and
                // registered, which runs Initialize, and also Startup if the manager has already
                // started.
                ModuleBase<T>.instance = (T)(IModule)ModuleManager.Instance.FindModule<T>();
                if (null == ModuleBase<T>.instance)
                {
                    ModuleBase<T>.instance = Activator.CreateInstance<T>();
                    ModuleManager.Instance.RegisterMoudle(ModuleBase<T>.instance);
                }
            }
            return ModuleBase<T>.instance;
        }
    }

    public virtual void UpdateSyncData(GameServerRes res)
    {
    }

    public virtual void ResetDaily()
    {
    }

    public virtual void PassDay()
    {
    }

    public virtual void  Dispose()
    {
        // Clearing the cached instance makes the next Instance access look in the manager again.
        instance = default(T);
    }

    public virtual void SendCommand(Request req, Action<ServerServiceEvent> callback = null)
    {
        Singleton<GameServerService>.Instance.SendCommand(req, callback);
    }

    public void RegisterCommandHandler<U>(Action<System.Object> handler)
    {
        Singleton<GameServerService>.Instance.AddCommandHandler(typeof(U), handler, 0, false);
    }

    protected void PopupError(Response_Result response)
    {
        DNMTools.ShowMessage((int)response);
    }

    protected void PopupError(int resultValue)
    {
        DNMTools.ShowMessage(resultValue);
    }

    protected void PopupError(string msg)
    {
        DNMTools.ShowMessage(msg);
    }

}
