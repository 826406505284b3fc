/// <summary>
/// Converts asset version data between bytes and AssetVersionInfo, and reads version numbers.
/// </summary>
public interface IAssetVersionParser
{
    AssetVersionInfo Parse(byte[] bytes);

    int GetVersion(byte[] bytes);

    byte[] ToBytes(AssetVersionInfo info);
}
