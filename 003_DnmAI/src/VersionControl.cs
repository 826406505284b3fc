/// <summary>
/// 版本控制
/// </summary>
public static class VersionControl
{
    /// <summary>
    /// VIP資訊
    /// </summary>
    public static bool IsEnabledVIP
    {
        // Always true here, so the VIP feature is always enabled.
        get
        {
            return true;
        }
    }
}
