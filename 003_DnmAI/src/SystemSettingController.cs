/*
 * Settings page with three volume sliders bound to the music, effects and voice audio channels,
 * and four sliders used as on/off switches for notification flags in Config. The channels are
 * looked up once in Awake. OnShow copies the current values into the sliders before attaching
 * change handlers, and OnHide detaches them, so the values written at show time reach no handler.
 * Volume changes apply to the channel immediately, and a notification flag is on only when its
 * slider is exactly 1.
 */
using UnityEngine;

public class SystemSettingController : UIViewContainer
{
    public UISlider sliderBGM;

    public UISlider sliderSound;

    public UISlider sliderVoice;

    public UISlider sliderActionPoint;

    public UISlider sliderChallengePoint;

    public UISlider sliderBattleMessage;

    public UISlider sliderTreasurePoint;

    /// <summary>
    /// These are cached in Awake and used by every show and every change handler.
    /// </summary>
    private AudioChannelBase bgm;

    private AudioChannelBase soundFx;

    private AudioChannelBase voice;

    protected override void Awake()
    {
        base.Awake();

        bgm = Singleton<AudioManager>.Instance.FindChannel(AudioChannelType.Music);
        soundFx = Singleton<AudioManager>.Instance.FindChannel(AudioChannelType.Fx);
        voice = Singleton<AudioManager>.Instance.FindChannel(AudioChannelType.Voice);
    }

    protected override void OnShow(object info)
    {
        // The sliders are filled before the handlers are added below, so filling them does not
        // write back to the channels or to Config.
        sliderBGM.value = bgm.Volume;
        sliderSound.value = soundFx.Volume;
        sliderVoice.value = voice.Volume;
        // Each flag becomes 1 or 0, so its slider shows as fully on or fully off.
        sliderActionPoint.value = Config.EnableActionPointNotification ? 1 : 0;
        sliderChallengePoint.value = Config.EnableChallengePointNotification ? 1 : 0;
        sliderBattleMessage.value = Config.EnableBattleMessageNotification ? 1 : 0;
		sliderTreasurePoint.value = Config.EnableTreasurePointNotification ? 1 : 0;

        EventDelegate.Add(sliderTreasurePoint.onChange, OnTreasurePointCheckChange);
        EventDelegate.Add(sliderBGM.onChange,           BGMValueChanged);
        EventDelegate.Add(sliderSound.onChange,         SoundValueChanged);
        EventDelegate.Add(sliderVoice.onChange,         VoiceValueChanged);
        EventDelegate.Add(sliderActionPoint.onChange,   OnActionPointCheckChange);
        EventDelegate.Add(sliderChallengePoint.onChange,OnChallengePointCheckChange);
        EventDelegate.Add(sliderBattleMessage.onChange, OnBattleMessageCheckChange);
    }

    protected override void OnHide()
    {
        // Detaching the handlers on hide means the values set in the next OnShow trigger no
        // writes.
        EventDelegate.Remove(sliderBGM.onChange,           BGMValueChanged);
        EventDelegate.Remove(sliderSound.onChange,         SoundValueChanged);
        EventDelegate.Remove(sliderVoice.onChange,         VoiceValueChanged);
        EventDelegate.Remove(sliderActionPoint.onChange,   OnActionPointCheckChange);
        EventDelegate.Remove(sliderChallengePoint.onChange,OnChallengePointCheckChange);
        EventDelegate.Remove(sliderBattleMessage.onChange, OnBattleMessageCheckChange);
		EventDelegate.Remove(sliderTreasurePoint.onChange, OnTreasurePointCheckChange);
    }

	public void OnActionPointCheckChange()
    {
        // Any value below 1, such as 0.99 partway through a drag, counts as off.
        Config.EnableActionPointNotification = sliderActionPoint.value == 1;
    }

    public void OnChallengePointCheckChange()
    {
        Config.EnableChallengePointNotification = sliderChallengePoint.value == 1;
    }

    public void OnBattleMessageCheckChange()
    {
        Config.EnableBattleMessageNotification = sliderBattleMessage.value == 1;
    }

	public void OnTreasurePointCheckChange()
	{
		Config.EnableTreasurePointNotification = sliderTreasurePoint.value == 1;
	}

    void BGMValueChanged()
    {
        // The slider's value, from 0 to 1, is passed straight through as the channel volume.
        bgm.Volume = sliderBGM.value;
    }

    void SoundValueChanged()
    {
        soundFx.Volume = sliderSound.value;
    }

    void VoiceValueChanged()
    {
        voice.Volume = sliderVoice.value;
    }

    public override string Title
    {
        get
        {
            return ConstDataUtil.GetUIText(371);
        }
    }
}
