/*
 * Holds five appearance values for a creature, and CopyData overwrites every one of them with the
 * values of another instance.
 */
using UnityEngine;


namespace Creature
{
    public class CAvatar
    {
        public CAvatar()
        {
        }

        public void CopyData(CAvatar RefData)
        {
            // A null source is ignored, so all current values stay as they were.
            if (RefData == null)
                return;
            m_nFullID = RefData.m_nFullID;
            m_nGender = RefData.m_nGender;
            m_nGrade = RefData.m_nGrade;
            m_nWeaponID = RefData.m_nWeaponID;
            m_sAtlasName = RefData.m_sAtlasName;
        }
        public int m_nFullID { get; set; }
        public int m_nGender { get; set; }
        public int m_nGrade { get; set; }
        public int m_nWeaponID { get; set; }
        public string m_sAtlasName { get; set; }

    }
}
