/*
 * Handle to an asynchronous asset load that raises progress, completion and error events and
 * exposes the loaded Content.
 */
using System;

public interface IAssetToken
{
    event Action<IAssetToken> OnComplete;

    event Action<IAssetToken, float> OnProgress;

    event Action<IAssetToken, string> OnError;

    bool IsDone { get; }

    string Path { get; }

    float Progress { get; }

    int Size { get; }

    object Content { get; }

    AssetType Type { get; }

    string Error { get; }

    object extra { get; set; }
}
