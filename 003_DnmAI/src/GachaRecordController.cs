/*
 * Shows the player's gacha records in a list that can be closed with CloseBtn. Each time the view
 * opens it requests the records from the server. It does this at most once every UPDATE_COOL_DOWN
 * seconds; otherwise it reuses the list already held by GachaModule.
 */
using DivinaMProtocol;
using DivinaMProtocol.Common;
using DivinaMProtocol.Gacha;

public class GachaRecordController:UIViewContainer {
	/// <summary>
	/// Seconds of real time between record requests.
	/// </summary>
	private const int UPDATE_COOL_DOWN=300;
	public UIListBase recordListView;
	public UIButton CloseBtn;
	
	bool isDirty=false;
	float lastUpdateTime;
	

	public override string Title {
		get {return string.Empty;}
	}
    protected override void Awake() {
        base.Awake();
		CleanCoolDown();
        EventDelegate.Add(CloseBtn.onClick,CloseBtnClickHandler);
    }

    private void CloseBtnClickHandler() {
		Singleton<UIManager>.Instance.Close(this);
    }

    protected override void OnShowLater() {
		
		GetGachaRecords();
    }

	protected override void OnHide() {
		recordListView.DataProvider = null;
	}
	protected override void OnHideLater() {
		recordListView.DataProvider = null;
	}
	public void CleanCoolDown(){
		// Moves the last update 300 seconds into the past, so the next open sends a request: at
		// time 12, 12 - (-300) = 312 > 300.
		lastUpdateTime=-UPDATE_COOL_DOWN;
	}

    private void GetGachaRecords() {
		float time=UnityEngine.Time.realtimeSinceStartup;
		// The gap must be strictly over 300 seconds. Within it, the list in GachaModule is shown
		// without a new request.
		if(time-lastUpdateTime>UPDATE_COOL_DOWN) {
			Singleton<GameServerService>.Instance.SendCommand(new GetGachaRecordsReq(),GetGachaRecordHandler);
			lastUpdateTime=time;
		} else {
			UpdateInfo();
		}
    }
    private void UpdateInfo() {
        recordListView.DataProvider = ModuleBase<GachaModule>.Instance.GachaRecordList;
        recordListView.Invalidate(true);
        recordListView.Refresh(true);
    }
    private void GetGachaRecordHandler(ServerServiceEvent evt) {
        // The list is read from GachaModule, not from the event's data.
        UpdateInfo();
    }
}
