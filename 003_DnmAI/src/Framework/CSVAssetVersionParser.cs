using System.Globalization;
using System.Text;

/// <summary>
/// Reads and writes the patch file list ("UpdateFileList.txt") as CSV text, UTF-8:
///   first line:   the list's version number, e.g. 12
///   other lines:  path,version,size,isPatchFile   e.g. BGM/LOGIN.mp3,3,20480,0
/// path is relative to the patch URL (no commas), version is any text, size in bytes,
/// isPatchFile 1 or 0. Empty lines and lines starting with '#' are skipped.
/// </summary>
public class CSVAssetVersionParser : IAssetVersionParser
{
	public AssetVersionInfo Parse(byte[] bytes)
	{
		string[] lines = ReadLines(bytes);
		AssetVersionInfo info = new AssetVersionInfo(GetVersion(lines));
		for (int i = 1; i < lines.Length; i++)
		{
			string[] cells = lines[i].Split(',');
			if (cells.Length < 3)
			{
				continue;
			}
			int size;
			int.TryParse(cells[2].Trim(), NumberStyles.Integer, CultureInfo.InvariantCulture, out size);
			bool isPatch = cells.Length > 3 && (cells[3].Trim() == "1" || cells[3].Trim().ToLowerInvariant() == "true");
			info.AddFileInfo(cells[0].Trim(), cells[1].Trim(), size, isPatch);
		}
		return info;
	}

	public int GetVersion(byte[] bytes)
	{
		return GetVersion(ReadLines(bytes));
	}

	public byte[] ToBytes(AssetVersionInfo info)
	{
		StringBuilder sb = new StringBuilder();
		sb.Append(info.Version.ToString(CultureInfo.InvariantCulture)).Append('\n');
		foreach (AssetFileInfo file in info.ListAssetFileInfo())
		{
			sb.Append(file.Path).Append(',').Append(file.Version).Append(',')
				.Append(file.Size.ToString(CultureInfo.InvariantCulture)).Append(',')
				.Append(file.IsPatchFile ? '1' : '0').Append('\n');
		}
		return Encoding.UTF8.GetBytes(sb.ToString());
	}

	private static int GetVersion(string[] lines)
	{
		int version = 0;
		if (lines.Length > 0)
		{
			int.TryParse(lines[0].Trim(), NumberStyles.Integer, CultureInfo.InvariantCulture, out version);
		}
		return version;
	}

	/// <summary>The meaningful lines: version line first, then the file lines.</summary>
	private static string[] ReadLines(byte[] bytes)
	{
		if (bytes == null)
		{
			return new string[0];
		}
		string text = Encoding.UTF8.GetString(bytes).TrimStart('\uFEFF');
		System.Collections.Generic.List<string> lines = new System.Collections.Generic.List<string>();
		foreach (string raw in text.Split('\n'))
		{
			string line = raw.Trim();
			if (line.Length > 0 && !line.StartsWith("#"))
			{
				lines.Add(line);
			}
		}
		return lines.ToArray();
	}
}
