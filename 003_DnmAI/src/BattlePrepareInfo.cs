/*
 * Carries the settings of one upcoming battle from the preparation screen to the battle module:
 * type, IDs, party, friend card, stage and leader-skill choices.
 */
using UnityEngine;
using System;
using DivinaMProtocol;

public class BattlePrepareInfo
{
    public BattleType type;
    public Int64 PVPUniqueID;
    public Int64 AssistOwnerID;
    public PartyItem party;
    public CardItem friend; //要使用的隊友
    public Int64 ComradeID;
    public StageItem stage;
    public Boolean useFriendSecondSkill; //將使用的隊友是否是第二隊長技能
    public Boolean usePartySecondSkill; //自己的隊長是否是第二隊長技能
}
