using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Channel ids used by GameSystem: 0 music, 1 sound effects, 2 voice and other cosmetic sounds.
/// </summary>
public enum AudioChannelDefine
{
	BGMChannel = 0,
	SEChannel = 1,
	CosmeticSEChannel = 2,
}

/// <summary>
/// Holds the audio channels, each a child object with its own sources and volume. Clips given
/// by asset path are loaded through AssetManager and played when they arrive.
/// </summary>
public class AudioManager : Singleton<AudioManager>
{
	/// <summary>
	/// What a sound is; the value is the channel it plays on.
	/// </summary>
	public enum AudioType
	{
		BGM = 0,
		BackgroundMusic = 0,
		Sound = 1,
		Voice = 2,
	}

	private readonly Dictionary<int, AudioChannelBase> channels = new Dictionary<int, AudioChannelBase>();

	/// <summary>
	/// Creates (or returns the existing) channel with the given id. The volume is the default;
	/// a volume the player set before, kept in PlayerPrefs, wins.
	/// </summary>
	public T CreateChannel<T>(int id, float volume) where T : AudioChannelBase
	{
		AudioChannelBase existing = FindChannel(id);
		if (existing != null)
		{
			return existing as T;
		}
		GameObject go = new GameObject("AudioChannel" + id);
		go.transform.parent = transform;
		T channel = go.AddComponent<T>();
		channel.Init(id, volume);
		channels[id] = channel;
		return channel;
	}

	public AudioChannelBase FindChannel(int id)
	{
		AudioChannelBase channel;
		return channels.TryGetValue(id, out channel) ? channel : null;
	}

	public AudioChannelBase FindChannel(AudioChannelType type)
	{
		return FindChannel((int)type);
	}

	public void Play(int channelId, AudioClip clip)
	{
		AudioChannelBase channel = FindChannel(channelId);
		if (channel != null && clip != null)
		{
			channel.Play(clip, clip.name);
		}
	}

	public void Play(AudioType type, AudioClip clip)
	{
		Play((int)type, clip);
	}

	/// <summary>
	/// Loads the clip at an asset path and plays it on the type's channel once loaded.
	/// </summary>
	public void Play(AudioType type, string path)
	{
		AudioChannelBase channel = FindChannel((int)type);
		if (channel == null || string.IsNullOrEmpty(path))
		{
			return;
		}
		string audioName = System.IO.Path.GetFileNameWithoutExtension(path);
		if (channel.IsPlayingName(audioName))
		{
			return;
		}
		IAssetToken token = Singleton<AssetManager>.Instance.LoadAsset(path);
		if (token == null)
		{
			return;
		}
		System.Action<IAssetToken> done = null;
		done = delegate(IAssetToken t)
		{
			t.OnComplete -= done;
			AudioClip clip = t.Content as AudioClip;
			AssetBundle bundle = t.Content as AssetBundle;
			if (clip == null && bundle != null)
			{
				clip = bundle.mainAsset as AudioClip;
			}
			if (clip != null && channel != null)
			{
				channel.Play(clip, audioName);
			}
		};
		if (token.IsDone)
		{
			done(token);
		}
		else
		{
			token.OnComplete += done;
		}
	}

	public void Stop(int channelId)
	{
		AudioChannelBase channel = FindChannel(channelId);
		if (channel != null)
		{
			channel.Stop();
		}
	}

	public void Stop(AudioType type)
	{
		Stop((int)type);
	}

	/// <summary>
	/// Stops the channel and lets go of its clips.
	/// </summary>
	public void Clear(int channelId)
	{
		AudioChannelBase channel = FindChannel(channelId);
		if (channel != null)
		{
			channel.Clear();
		}
	}
}

/// <summary>
/// One channel: its sources play at Volume, which is kept in PlayerPrefs per channel id.
/// </summary>
public abstract class AudioChannelBase : MonoBehaviour
{
	private const string VOLUME_KEY = "AudioChannelVolume";

	protected int id;
	private float volume = 1f;

	public float Volume
	{
		get { return volume; }
		set
		{
			volume = Mathf.Clamp01(value);
			PlayerPrefs.SetFloat(VOLUME_KEY + id, volume);
			PlayerPrefs.Save();
			ApplyVolume();
		}
	}

	public virtual void Init(int channelId, float defaultVolume)
	{
		id = channelId;
		volume = PlayerPrefs.GetFloat(VOLUME_KEY + id, defaultVolume);
	}

	protected AudioSource CreateSource(bool loop)
	{
		AudioSource source = gameObject.AddComponent<AudioSource>();
		source.playOnAwake = false;
		source.loop = loop;
		source.volume = volume;
		return source;
	}

	public abstract void Play(AudioClip clip, string audioName);

	public virtual bool IsPlayingName(string audioName)
	{
		return false;
	}

	public abstract void Stop();

	public virtual void Clear()
	{
		Stop();
	}

	protected abstract void ApplyVolume();
}

/// <summary>
/// Music: one looping track at a time; asking for the track already playing keeps it going.
/// </summary>
public class BGMChannel : AudioChannelBase
{
	private AudioSource source;

	public string PlayingAudioName { get; private set; }

	public override void Play(AudioClip clip, string audioName)
	{
		if (source == null)
		{
			source = CreateSource(true);
		}
		if (source.clip == clip && source.isPlaying)
		{
			return;
		}
		source.Stop();
		source.clip = clip;
		source.volume = Volume;
		source.Play();
		PlayingAudioName = audioName;
	}

	public override bool IsPlayingName(string audioName)
	{
		return source != null && source.isPlaying && PlayingAudioName == audioName;
	}

	public override void Stop()
	{
		if (source != null)
		{
			source.Stop();
		}
		PlayingAudioName = null;
	}

	public override void Clear()
	{
		Stop();
		if (source != null)
		{
			source.clip = null;
		}
	}

	protected override void ApplyVolume()
	{
		if (source != null)
		{
			source.volume = Volume;
		}
	}
}

/// <summary>
/// Effects: each clip plays once on a free source, so several sounds may overlap.
/// </summary>
public class SoundEffectChannel : AudioChannelBase
{
	private readonly List<AudioSource> sources = new List<AudioSource>();

	public override void Play(AudioClip clip, string audioName)
	{
		AudioSource free = null;
		foreach (AudioSource s in sources)
		{
			if (!s.isPlaying)
			{
				free = s;
				break;
			}
		}
		if (free == null)
		{
			free = CreateSource(false);
			sources.Add(free);
		}
		free.clip = clip;
		free.volume = Volume;
		free.Play();
	}

	public override void Stop()
	{
		foreach (AudioSource s in sources)
		{
			s.Stop();
		}
	}

	public override void Clear()
	{
		Stop();
		foreach (AudioSource s in sources)
		{
			s.clip = null;
		}
	}

	protected override void ApplyVolume()
	{
		foreach (AudioSource s in sources)
		{
			s.volume = Volume;
		}
	}
}
