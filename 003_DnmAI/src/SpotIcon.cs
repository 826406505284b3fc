/*
 * Moves a popup icon along the curve DNMTools.CalculateBezier gives for SpotData's fromPos,
 * controlPos and toPos while fading it in, then fades it out. Show expects a SpotData as its data
 * object and builds one sequence: a 0.1s fade-in in parallel with an eased 0-to-1 tween that
 * drives the position, followed by a 0.2s fade-out. The callback fires at most once, either when
 * the tween reaches 1 or when the whole effect ends, whichever comes first.
 */
using UnityEngine;
using System;
using DivinaMProtocol;

public class SpotIcon : AbstractPopupIcon {
	/// <summary>
    /// 圖片
	/// </summary>
    public UIWidget image;

    /// <summary>
    /// 暫存的Transform
    /// </summary>
    private Transform cachedTrans;

    /// <summary>
    /// 剩餘時間
    /// </summary>
    private float timeLeft;

    /// <summary>
    /// 顯示時間
    /// </summary>
	private float duration;

    /// <summary>
    /// 動畫效果
    /// </summary>
    private IOperation effect;

	/// <summary>
	/// 結束時的回呼
	/// </summary>
	private Action<AbstractPopupIcon> callback;

    /// <summary>
    /// 資料
    /// </summary>
    private SpotData spotData;

    #region Property
    /// <summary>
    /// 獲得一個SpotIcon特有的Data
    /// </summary>
    public SpotData Data
    {
        get { return spotData; }
    }
    #endregion

    #region Public Method
    /// <summary>
    /// 顯示
    /// </summary>
    public override void Show(object data, float duration, Action<AbstractPopupIcon> callback = null)
	{
		if (cachedTrans == null) {
			cachedTrans = transform;
		}

        spotData = (SpotData)data;
		// The stored duration is floored at 0.00001, while the tween itself is given the raw
		// duration.
		this.duration = Mathf.Max(duration, 0.00001f);
		// 剩餘時間
		timeLeft = 0f;
		// 記錄回呼
		this.callback = callback;

		// A running effect is stopped first, so reusing the icon never runs two sequences at once.
		if (effect != null) effect.Stop();

		var op1 = new AlphaOperation(image.cachedGameObject, 0.1f);
		op1.ToValue = 1f;
		op1.FromValue = 0f;

		var tweenObj = TweenFloatValue.Begin(gameObject, duration, 1f);
		tweenObj.from = 0f;
		tweenObj.method = UITweener.Method.EaseOut;
		tweenObj.OnValueChanged += UpdateValue;

		var op2 = new AlphaOperation(image.cachedGameObject, 0.2f);
        op2.ToValue = 0f;

        effect = new SequenceOperation(
            new ParallelOperation(op1, new TweenOperation(tweenObj)),
            op2
        );

        effect.Execute(EffectEndHandler);
	}
	#endregion

    #region Private Method
    /// <summary>
    /// 更新位移
    /// </summary>
	private void UpdateValue(float time) {
        cachedTrans.localPosition = DNMTools.CalculateBezier(spotData.fromPos, spotData.controlPos, spotData.toPos, time);

		if (time >= 1f) {
			// The callback is cleared before it is invoked, so the end handler or a later frame
			// cannot call it again.
			var foo = callback;
			callback = null;
			if (foo != null) {
				foo(this);
			}
		} else {
			timeLeft += Time.deltaTime;
		}
	}

    /// <summary>
    /// 效果結束時
    /// </summary>
    private void EffectEndHandler(IOperation op)
    {
		effect = null;
		var foo = callback;
		callback = null;
		if (foo != null) {
			foo(this);
		}
    }
    #endregion

    #region Override Method
    /// <summary>
    /// 清除
    /// </summary>
	public override void Clean()
	{
        if (effect != null)
        {
            effect.Stop();
            effect = null;
        }
	}
	#endregion
}
