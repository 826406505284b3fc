/*
 * Runs the dialog where the player chooses how many assist spirits to spend before joining an
 * assist battle. The chosen count and the owned stock live in AssistModule, not here. Click
 * handlers only call SetUseSpirit or open a diamond purchase prompt, and Update polls the module
 * every frame to recolor the five icons and rewrite the HP, attack and defense percentage labels.
 * Show stores the battle it is given and resets the choice to one. Confirm closes the dialog and
 * then either gives up on or challenges that battle.
 */
using System;
using UnityEngine;

/// <summary>
/// 选择应援纪念品界面
/// </summary>
public class AssistBattleSelectSpirit : UIViewContainer
{
    public UISprite SpriteSpirit1; //图标1
    public UISprite SpriteSpirit2; //图标2
    public UISprite SpriteSpirit3; //图标3
    public UISprite SpriteSpirit4; //图标4
    public UISprite SpriteSpirit5; //图标5
    public UISprite SpriteDecrease; //减少按钮
    public UISprite SpriteIncrease; //增加按钮
    public UILabel LabelHPPercent;//HP百分比
    public UILabel LabelAtkPercent;//攻击百分比
    public UILabel LabelDefPercent;//防御百分比
    public DNMButton ButtonConfirm;//确定按钮
    public DNMButton ButtonCancel;//取消按钮

    /// <summary>
    /// Null when Show got no data or data of another type; it is passed as-is to the module on
    /// confirm.
    /// </summary>
    private DivinaMProtocol.Common.AssistBattle _currentAssistBattle;//协力战数据


    public override string Title
    {
        get
        {
            return ConstDataUtil.GetUIText(950);
        }
    }

    protected override void Awake()
    {
        base.Awake();
        // Handlers are added once in Awake, so showing the same instance again does not stack
        // subscriptions.
        UIEventListener.Get(SpriteSpirit1.gameObject).onClick += OnSpirit1Click;
        UIEventListener.Get(SpriteSpirit2.gameObject).onClick += OnSpirit2Click;
        UIEventListener.Get(SpriteSpirit3.gameObject).onClick += OnSpirit3Click;
        UIEventListener.Get(SpriteSpirit4.gameObject).onClick += OnSpirit4Click;
        UIEventListener.Get(SpriteSpirit5.gameObject).onClick += OnSpirit5Click;
        UIEventListener.Get(SpriteDecrease.gameObject).onClick += OnDecrease;
        UIEventListener.Get(SpriteIncrease.gameObject).onClick += OnIncrease;
        UIEventListener.Get(ButtonConfirm.gameObject).onClick += OnConfirm;
        UIEventListener.Get(ButtonCancel.gameObject).onClick += OnCancel;
    }

    public override void Show(object data = null, Action<UIView> callback = null, bool useTransition = true)
    {
        base.Show(data, callback, useTransition);

        _currentAssistBattle = data as DivinaMProtocol.Common.AssistBattle;

        //默认选择纪念品1
        ModuleBase<AssistModule>.Instance.SetUseSpirit(1);
    }

    /// <summary>
    /// Because this polls each frame, any change to the module's selection or buff shows up on the
    /// next frame without an explicit refresh.
    /// </summary>
    protected virtual void Update()
    {
        //更新物品选择的颜色
        UpdateSpiritIconColor();
        //更新属性加成
        UpdateBuffEffectText();
    }

    //更新物品选择的颜色
    private void UpdateSpiritIconColor()
    {
        // Icons 1 up to the selected count are drawn at 0.5 grey and the rest at 0.25, so
        // selecting 3 lights the first three. Any value outside 1 to 5, such as 0, dims all five.
        if (ModuleBase<AssistModule>.Instance.UseSpirit == 1)
        {
            SpriteSpirit1.color = new Color(0.5f, 0.5f, 0.5f, 1);
            SpriteSpirit2.color = new Color(0.25f, 0.25f, 0.25f, 1);
            SpriteSpirit3.color = new Color(0.25f, 0.25f, 0.25f, 1);
            SpriteSpirit4.color = new Color(0.25f, 0.25f, 0.25f, 1);
            SpriteSpirit5.color = new Color(0.25f, 0.25f, 0.25f, 1);
        }
        else if (ModuleBase<AssistModule>.Instance.UseSpirit == 2)
        {
            SpriteSpirit1.color = new Color(0.5f, 0.5f, 0.5f, 1);
            SpriteSpirit2.color = new Color(0.5f, 0.5f, 0.5f, 1);
            SpriteSpirit3.color = new Color(0.25f, 0.25f, 0.25f, 1);
            SpriteSpirit4.color = new Color(0.25f, 0.25f, 0.25f, 1);
            SpriteSpirit5.color = new Color(0.25f, 0.25f, 0.25f, 1);
        }
        else if (ModuleBase<AssistModule>.Instance.UseSpirit == 3)
        {
            SpriteSpirit1.color = new Color(0.5f, 0.5f, 0.5f, 1);
            SpriteSpirit2.color = new Color(0.5f, 0.5f, 0.5f, 1);
            SpriteSpirit3.color = new Color(0.5f, 0.5f, 0.5f, 1);
            SpriteSpirit4.color = new Color(0.25f, 0.25f, 0.25f, 1);
            SpriteSpirit5.color = new Color(0.25f, 0.25f, 0.25f, 1);
        }
        else if (ModuleBase<AssistModule>.Instance.UseSpirit == 4)
        {
            SpriteSpirit1.color = new Color(0.5f, 0.5f, 0.5f, 1);
            SpriteSpirit2.color = new Color(0.5f, 0.5f, 0.5f, 1);
            SpriteSpirit3.color = new Color(0.5f, 0.5f, 0.5f, 1);
            SpriteSpirit4.color = new Color(0.5f, 0.5f, 0.5f, 1);
            SpriteSpirit5.color = new Color(0.25f, 0.25f, 0.25f, 1);
        }
        else if (ModuleBase<AssistModule>.Instance.UseSpirit == 5)
        {
            SpriteSpirit1.color = new Color(0.5f, 0.5f, 0.5f, 1);
            SpriteSpirit2.color = new Color(0.5f, 0.5f, 0.5f, 1);
            SpriteSpirit3.color = new Color(0.5f, 0.5f, 0.5f, 1);
            SpriteSpirit4.color = new Color(0.5f, 0.5f, 0.5f, 1);
            SpriteSpirit5.color = new Color(0.5f, 0.5f, 0.5f, 1);
        }
        else
        {
            SpriteSpirit1.color = new Color(0.25f, 0.25f, 0.25f, 1);
            SpriteSpirit2.color = new Color(0.25f, 0.25f, 0.25f, 1);
            SpriteSpirit3.color = new Color(0.25f, 0.25f, 0.25f, 1);
            SpriteSpirit4.color = new Color(0.25f, 0.25f, 0.25f, 1);
            SpriteSpirit5.color = new Color(0.25f, 0.25f, 0.25f, 1);
        }
    }
    //更新属性加成
    private void UpdateBuffEffectText()
    {
        // Zero means no buff is active, and all three labels then show 0 followed by UI text 954.
        int buffid = ModuleBase<AssistModule>.Instance.AssistBattleBuffID;
        if (buffid == 0)
        {
            LabelHPPercent.text = string.Format("{0}{1}", 0, ConstDataUtil.GetUIText(954));
            LabelAtkPercent.text = string.Format("{0}{1}", 0, ConstDataUtil.GetUIText(954));
            LabelDefPercent.text = string.Format("{0}{1}", 0, ConstDataUtil.GetUIText(954));
        }
        else
        {
            // This takes two lookups: the spirit row's n_EFFECT_BUFF column gives the ID of the
            // buff effect row. If either row or that column is missing, the method returns and the
            // labels keep what they showed last frame.
            Galnevia.Common.DataRow AssistBattleSpiritRow = Galnevia.Common.ConstDataReader.Instance.GetRowByFullID(buffid);
            if (AssistBattleSpiritRow == null)
                return;
            if (AssistBattleSpiritRow["n_EFFECT_BUFF"] == null)
                return;
            int buffid2 = (int)AssistBattleSpiritRow["n_EFFECT_BUFF"];

            Galnevia.Common.DataRow BuffEffectRow = Galnevia.Common.ConstDataReader.Instance.GetRowByFullID(buffid2);
            if (BuffEffectRow == null)
                return;
            int HPValue = 0;
            int AtkValue = 0;
            int DefValue = 0;
            // Scans effect slots 1 to 5 and skips a slot whose type or value column is null. Types
            // 4, 5 and 6 feed HP, attack and defense, and other types are ignored. A later slot of
            // the same type overwrites an earlier one.
            for (int i = 1; i <= 5; i++)
            {
                if (BuffEffectRow[String.Format("n_EFFECT_BUFF{0}", i)] == null || BuffEffectRow[String.Format("f_VALUE_{0}", i)] == null)
                {
                    continue;
                }
                int targetType = (int)BuffEffectRow[String.Format("n_EFFECT_BUFF{0}", i)];
                if (targetType == 4)
                {
                    // The fractional value is scaled to a percent and truncated toward zero; for
                    // example, 0.25 becomes 25.
                    HPValue = (int)((float)BuffEffectRow[String.Format("f_VALUE_{0}", i)] * 100);
                }
                else if (targetType == 5)
                {
                    AtkValue = (int)((float)BuffEffectRow[String.Format("f_VALUE_{0}", i)] * 100);
                }
                else if (targetType == 6)
                {
                    DefValue = (int)((float)BuffEffectRow[String.Format("f_VALUE_{0}", i)] * 100);
                }
            }
            LabelHPPercent.text = string.Format("{0}{1}", HPValue, ConstDataUtil.GetUIText(954));
            LabelAtkPercent.text = string.Format("{0}{1}", AtkValue, ConstDataUtil.GetUIText(954));
            LabelDefPercent.text = string.Format("{0}{1}", DefValue, ConstDataUtil.GetUIText(954));
        }
    }

    void OnSpirit1Click(GameObject go)
    {
        // AssistSpirit is compared with the icon's position, so icon N can be chosen only when at
        // least N spirits are owned. Otherwise the purchase prompt opens, priced in diamonds, with
        // CoordinationSpiritMessageHandler as its result callback.
        if (ModuleBase<AssistModule>.Instance.AssistSpirit < 1)
        {
            //如果没有此纪念品，弹窗提示
            DNMTools.ShowStoreMessage("title", ConstDataUtil.GetUIText(855), ModuleBase<AssistModule>.Instance.PurchaseSpiritUIMessage, DivinaMProtocol.CoinType.Diamond, ModuleBase<AssistModule>.Instance.PriceForRecoverySpirit, CoordinationSpiritMessageHandler);
        }
        else
        {
            ModuleBase<AssistModule>.Instance.SetUseSpirit(1);
        }
    }
    /// <summary>
    /// Same stock check as the first icon, with a threshold of 2; icons 3 to 5 follow the same
    /// pattern.
    /// </summary>
    void OnSpirit2Click(GameObject go)
    {
        if (ModuleBase<AssistModule>.Instance.AssistSpirit < 2)
        {
            //如果没有此纪念品，弹窗提示
            DNMTools.ShowStoreMessage("title", ConstDataUtil.GetUIText(855), ModuleBase<AssistModule>.Instance.PurchaseSpiritUIMessage, DivinaMProtocol.CoinType.Diamond, ModuleBase<AssistModule>.Instance.PriceForRecoverySpirit, CoordinationSpiritMessageHandler);
        }
        else
        {
            ModuleBase<AssistModule>.Instance.SetUseSpirit(2);
        }
    }
    void OnSpirit3Click(GameObject go)
    {
        if (ModuleBase<AssistModule>.Instance.AssistSpirit < 3)
        {
            //如果没有此纪念品，弹窗提示
            DNMTools.ShowStoreMessage("title", ConstDataUtil.GetUIText(855), ModuleBase<AssistModule>.Instance.PurchaseSpiritUIMessage, DivinaMProtocol.CoinType.Diamond, ModuleBase<AssistModule>.Instance.PriceForRecoverySpirit, CoordinationSpiritMessageHandler);
        }
        else
        {
            ModuleBase<AssistModule>.Instance.SetUseSpirit(3);
        }
    }
    void OnSpirit4Click(GameObject go)
    {
        if (ModuleBase<AssistModule>.Instance.AssistSpirit < 4)
        {
            //如果没有此纪念品，弹窗提示
            DNMTools.ShowStoreMessage("title", ConstDataUtil.GetUIText(855), ModuleBase<AssistModule>.Instance.PurchaseSpiritUIMessage, DivinaMProtocol.CoinType.Diamond, ModuleBase<AssistModule>.Instance.PriceForRecoverySpirit, CoordinationSpiritMessageHandler);
        }
        else
        {
            ModuleBase<AssistModule>.Instance.SetUseSpirit(4);
        }
    }
    void OnSpirit5Click(GameObject go)
    {
        if (ModuleBase<AssistModule>.Instance.AssistSpirit < 5)
        {
            //如果没有此纪念品，弹窗提示
            DNMTools.ShowStoreMessage("title", ConstDataUtil.GetUIText(855), ModuleBase<AssistModule>.Instance.PurchaseSpiritUIMessage, DivinaMProtocol.CoinType.Diamond, ModuleBase<AssistModule>.Instance.PriceForRecoverySpirit, CoordinationSpiritMessageHandler);
        }
        else
        {
            ModuleBase<AssistModule>.Instance.SetUseSpirit(5);
        }
    }
    void OnDecrease(GameObject go)
    {
        // Lowers the selection by one; this method makes no stock check and no clamp.
        ModuleBase<AssistModule>.Instance.SetUseSpirit((byte)(ModuleBase<AssistModule>.Instance.UseSpirit - 1));
    }
    void OnIncrease(GameObject go)
    {
        // Raises the count by one and caps it at CoordinationSpiritMax before the stock check.
        // With UseSpirit 5 and a maximum of 5 the request stays 5, and if only 4 are owned the
        // purchase prompt opens instead.
        byte spirit = (byte)(ModuleBase<AssistModule>.Instance.UseSpirit + 1);
        if (spirit > ModuleBase<AssistModule>.Instance.CoordinationSpiritMax)
        {
            spirit = (byte)ModuleBase<AssistModule>.Instance.CoordinationSpiritMax;
        }
        if (ModuleBase<AssistModule>.Instance.AssistSpirit < spirit)
        {
            //如果纪念品不足，弹窗提示
            DNMTools.ShowStoreMessage("title", ConstDataUtil.GetUIText(855), ModuleBase<AssistModule>.Instance.PurchaseSpiritUIMessage, DivinaMProtocol.CoinType.Diamond, ModuleBase<AssistModule>.Instance.PriceForRecoverySpirit, CoordinationSpiritMessageHandler);
        }
        else
        {
            ModuleBase<AssistModule>.Instance.SetUseSpirit(spirit);
        }
    }
    void OnConfirm(GameObject go)
    {
        // The dialog closes before the module call in both branches. A battle that
        // IsAssistBattleOverTime reports as expired is given up instead of challenged.
        Singleton<UIManager>.Instance.Close(this);
        if (ModuleBase<AssistModule>.Instance.IsAssistBattleOverTime(_currentAssistBattle))
        {
            ModuleBase<AssistModule>.Instance.GiveUp();
        }
        else
        {
            ModuleBase<AssistModule>.Instance.AssistBattleOnChallenge(_currentAssistBattle);
        }
    }
    void OnCancel(GameObject go)
    {
        // Cancel only closes the dialog; the module's current selection is left unchanged.
        Singleton<UIManager>.Instance.Close(this);
    }

    /// <summary>
    /// submit is true when the player accepts the prompt, and only then is a ConsumeReq of type 8
    /// sent to the game server. Declining does nothing, and the selection is not changed here.
    /// </summary>
    void CoordinationSpiritMessageHandler(bool submit)
    {
        if (submit)
        {
            DivinaMProtocol.Consume.ConsumeReq req = new DivinaMProtocol.Consume.ConsumeReq();
            req.type = 8;
            Singleton<GameServerService>.Instance.SendCommand(req);
        }
    }
}
