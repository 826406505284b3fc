/*
 * Shows one card in the gacha preview. The Data setter turns the incoming value into an int card
 * ID and converts it with FullToHalf, and Redraw looks that ID up in CARD_DATA. For a known card
 * it builds a card at its compose limit and max level with its special attack. It then shows that
 * card's name, stats, class, element, skill and rank, and loads its 3D actor into the shared
 * GachaActorRender. When the actor finishes loading, LoadCompleteEvent is raised. An unknown ID
 * clears every field and unloads the actor.
 */
using UnityEngine;
using System;

public class GachaPreviewController : AbstractItemRenderer {
	public UILabel nameField;
	public UILabel atkField;
	public UILabel defField;
	public UILabel hpField;
	public UISprite skillIcon;
    public UISprite rankIcon;
	public UILabel classField;
	public UILabel elementField;
    public CardSkillController skillRenderer;
    public UITexture actorImage;
	
    
    private int cardID;
    public event System.Action LoadCompleteEvent;
    public void HideActor() {
        actorImage.cachedGameObject.SetActive(false);
    }
    public void ShowActor() {
        actorImage.cachedGameObject.SetActive(true);
    }
    public override object Data {
        set {
          // Convert.ToInt32 accepts the boxed values the panel passes; null becomes 0.
          cardID = Convert.ToInt32(value);
          cardID=ConstDataUtil.FullToHalf(cardID);
          base.Data = cardID;
        }
    }


    protected override void Redraw() {
        CARD_DATA card=ConstDataUtil.GetRowData<CARD_DATA>(ConstDataTables.CARD_DATA,cardID);
        if(card!=null) {
            BaseCard newcard=BaseCard.CreateBaseItem(cardID);
            // The stats shown are those of the fully upgraded card, not a fresh pull: rare raised
            // to n_COMPOSE_LIMIT, level set to MaxLevel, and the skill set from n_SPECIAL_ATK.
            newcard.UpgradeRareTo(card.n_COMPOSE_LIMIT);
            newcard.Level=newcard.MaxLevel;
            newcard.UpdateActiveSkill(card.n_SPECIAL_ATK);
            nameField.text=ConstDataUtil.GetCardName(newcard.CardID);
            skillRenderer.CurrentSkillItem=newcard.ActiveSkill;
            skillIcon.enabled=true;
            skillIcon.spriteName=ConstDataUtil.GetClassIconName(newcard.Role,newcard.MagicField);
            // The actor loader is a singleton shared with the panel, which sets its animation in
            // PreviewLoadEndHandler after this load ends.
            Singleton<GachaActorRender>.Instance.Load(newcard,false, ActorLoadEndHandler);
            rankIcon.enabled=true;
            rankIcon.spriteName=ConstDataUtil.GetIntensityIconName(newcard.Data.n_INTENSITY);
            

            atkField.text=newcard.Attack.ToString();
            defField.text=newcard.Defence.ToString();
            hpField.text=newcard.HealthPoint.ToString();
            classField.text=ConstDataUtil.GetVariableText(1,(int)newcard.Role);
            elementField.text=ConstDataUtil.GetVariableText(2,(int)newcard.MagicField);
        } else {
            skillRenderer.CurrentSkillItem=null;
            skillIcon.enabled=false;
            Singleton<GachaActorRender>.Instance.UnloadAndStop();
            rankIcon.enabled=false;
            nameField.text=string.Empty;
            atkField.text=string.Empty;
            defField.text=string.Empty;
            hpField.text=string.Empty;
            classField.text=string.Empty;
            elementField.text=string.Empty;
        }
		

	}

    private void ActorLoadEndHandler(Actor3DLoader target) {
        // Raised only when a listener is attached; the panel adds one only during button
        // navigation.
        if(LoadCompleteEvent!=null) {
            LoadCompleteEvent();
        }
    }


}
