/// <summary>
/// String constants naming the application's scenes, from startup and preload through login,
/// patching, main, scene selection and battle.
/// </summary>
public class SceneName
{
    public const string STARTUP = "1AppStartup";
    public const string ENTER_IP = "1EnterIP";
    public const string PRELOAD = "2Preload";
    public const string LOGIN = "3Login";
    public const string PATCH = "3Patch";
    public const string MAIN = "4Main";
    public const string SELECT_SCENE = "5SelectScene";
    public const string BATTLE = "6Battle3DScene";
    public const string CREATE = "4Create";
    public const string LOAD_FIRST_DATA = "4LoadFirstData";
}
