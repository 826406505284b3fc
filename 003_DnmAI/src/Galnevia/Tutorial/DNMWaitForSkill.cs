/*
 * Operation that completes when BattleUIController reports, through m_SpSkillListener, a
 * special-skill id equal to targetID; other ids are ignored. Stop cancels instead. Both completion
 * and cancel unsubscribe the handler. Removal works because a new delegate for the same method and
 * target compares equal.
 */
namespace Galnevia.Tutorial
{
    using System;

    public class DNMWaitForSkill : ITutorialOperation
    {
        private bool isCancel;
        private bool isDone;
        private long targetID;

        public DNMWaitForSkill(long targetID)
        {
            this.targetID = targetID;
            Singleton<BattleUIController>.Instance.m_SpSkillListener += new System.Action<long>(this.SpSkillHandler);
        }

        private void Clean()
        {
            Singleton<BattleUIController>.Instance.m_SpSkillListener -= new System.Action<long>(this.SpSkillHandler);
        }

        private void SpSkillHandler(long id)
        {
            if (id == this.targetID)
            {
                this.isDone = true;
                this.Clean();
            }
        }

        public void Stop()
        {
            this.isCancel = true;
            this.Clean();
        }

        public void UpdateState()
        {
        }

        public bool IsCancel
        {
            get
            {
                return this.isCancel;
            }
        }

        public bool IsDone
        {
            get
            {
                return this.isDone;
            }
        }
    }
}
