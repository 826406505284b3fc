/*
 * Plain data classes for the commands an actor's AI is given. Every command has a command type and
 * an optional OnFinish callback. The subclasses add what each kind needs: moving, teleporting,
 * assaulting, casting, showing a range tip, attacking or buffing, and dying. None of them has any
 * behaviour of its own.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using Galnevia.Common;
using DivinaMProtocol;
using DivinaMProtocol.Battle;
using DivinaMProtocol.Common;

public class ActorAICommand
{
    public ActorCommandType commandType;
    public Action OnFinish;
}

public class ActorIdleCommand : ActorAICommand
{}

public class ActorWinCommand : ActorAICommand
{}

public class ActorMoveCommand : ActorAICommand
{
    public Vector2 targetPosition;
    public float m_fMoveSec;
}

public class TeleportCommand : ActorAICommand
{
    public Vector3 m_vPos;
}

/// <summary>
/// Derives from the move command, so an assault also carries a target position and a move duration
/// along with its effect ID and skill data.
/// </summary>
public class AssultCommand : ActorMoveCommand
{
    public int m_nFX;
    public SKILL_DATA    m_SkillData;
}
public class ActorCastingCommand : ActorAICommand
{
    public int FX;
    public SkillPreviewRenderer.InitialInput PreviewData;
}

public class TipRangeCommand : ActorAICommand
{
    public Vector3 m_vPos;
    public float m_fRadius;
    public int m_nFullFxID;
    public bool m_bShow;
}

public class ActorAtkCommand : ActorAICommand
{
    public long SourceID;
    public int FX;
    public List<stNormalAtkInfo> TargetList;
    public bool Done;
    public int CmdID;
    public Vector3 SourcePos;
    public long MyTarID;
    public SKILL_DATA SkillData;
    public int HitIdx;
    public int HitType;
    public bool Critical;
}

public class BuffCommand : ActorAtkCommand
{
}
public class ActorDeadCommand : ActorAICommand
{
    public bool ScreenShow;
}
