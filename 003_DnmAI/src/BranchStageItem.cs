/// <summary>
/// Runtime state of one branch stage; ReplayMode picks the replay UI over the stage dialog UI.
/// </summary>
public class BranchStageItem
{
    public int StageID;
    public bool Opened;
    //use replay ui or the stage dialog UI
    public bool ReplayMode;


    public BranchStageItem( int stageID )
    {
        StageID = stageID;
    }


}
