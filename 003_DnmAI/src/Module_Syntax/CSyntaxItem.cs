/*
 * Provides the building blocks of a rule system in which named syntax items are registered as
 * prototypes and then created by name. CSyntaxItemFactory keeps one prototype per case-insensitive
 * name and gets a fresh instance from it through CreateObject. Subclasses are either conditions or
 * actions. A condition compares a checked value against an operator that CCondEquation parses from
 * text; actions share one static factory. Condition checks return 1 for true, 0 for false and -1
 * when no valid operator is set.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

namespace Module_Syntax
{
    public abstract class CSyntaxItem
    {
        /// <summary>
        /// These values are ORed into m_nClassType by the condition and action constructors.
        /// </summary>
        public enum SYNTAX_ITEM_TYPE
        {
            e_SYNTAX_TYPE_BASE      =   1,
            e_SYNTAX_TYPE_CONDITION =   2,
            e_SYNTAX_TYPE_ACTION    =   3,
        };

        private string              m_sClassName;
        public string               ClassName { get { return m_sClassName; } set { m_sClassName = value; } }
        public string               m_sEntity { get; set; }
        public int                  m_nEntity { get; set; }
        public int                  m_nValue { get; set; }
        protected int               m_nClassType { get; set; }

        public CSyntaxItem Clone()
        {
            return null;
        }
        /// <summary>
        /// The factory calls this on a registered prototype and moves on to the next entry if it
        /// returns null.
        /// </summary>
        public abstract CSyntaxItem CreateObject();
        public abstract int Action(IntPtr Ptr, long nExtraID);
        /// <summary>
        /// Returns true by default, so subclasses override it only to add a precondition.
        /// </summary>
        public virtual bool CheckAction(IntPtr Ptr, int nExtraID)
        {
            return true;
        }
        public virtual void ActionRollBack(IntPtr Ptr)  { }
    }

    public class CSyntaxItemFactory
    {
        /// <summary>
        /// Registered prototypes, one per name when compared case-insensitively.
        /// </summary>
        protected List<CSyntaxItem> m_SyntaxClassPool { get; set; }

        //.. Construction
        public CSyntaxItemFactory()
        {
            m_SyntaxClassPool = new List<CSyntaxItem>();
        }
        /// <summary>
        /// Returns false only for a null item, a null name or an empty name. A name that is already
        /// registered, ignoring case, also returns true, but the existing prototype is kept and
        /// SyntaxItem is neither named nor added. Example: after "Move" is added, adding "MOVE"
        /// changes nothing.
        /// </summary>
        public bool AddClass(CSyntaxItem SyntaxItem, string sClassName)
        {
            if (SyntaxItem == null || sClassName == null)   return false;
            if (sClassName.Length <= 0) return false;

            foreach (CSyntaxItem item in m_SyntaxClassPool)
            {
                if (item == null) continue;
                
                string sName = item.ClassName;
                if (sName == null)          continue;
                if (sName.Length <= 0)      continue;

                if (sName.ToLower() == sClassName.ToLower())
                    return true;
            }
            SyntaxItem.ClassName = sClassName;
            m_SyntaxClassPool.Add(SyntaxItem);
            return true;
        }
        /// <summary>
        /// Finds the first prototype whose name matches ignoring case and returns its new instance,
        /// named with the lowercased request. Unknown, null or empty names return null.
        /// </summary>
        public CSyntaxItem CreateObjectByType(string sName)
        {
            if (sName == null)      return null;
            if (sName.Length <= 0)  return null;

            //..Find
            foreach (CSyntaxItem item in m_SyntaxClassPool)
            {
                if (item == null) continue;

                if (item.ClassName == null) continue;
                if (item.ClassName.Length <= 0) continue;

                if (item.ClassName.ToLower() != sName.ToLower())   continue;

                CSyntaxItem newObject = item.CreateObject();
                if (newObject == null) continue;
                newObject.ClassName = sName.ToLower();
                return newObject;
            }
            return null;
        }
    };

    public class CCondEquation
    {
        /// <summary>
        /// Each value is an index into _sCONDITION_Array, so the two lists have to stay in the same
        /// order.
        /// </summary>
        private enum _ConditionType
        {
            e_EQUATION_NULL =   0,
            e_EQUATION_EQ   =   1,
            e_EQUATION_LS   =   2,
            e_EQUATION_GT   =   3,
            e_EQUATION_NE   =   4,
            e_EQUATION_GE   =   5,
            e_EQUATION_LE   =   6,
            e_EQUATION_INCLUDE  =   7,
            e_EQUATION_EXCLUDE  =   8,
            e_EQUATION_RANGE3   =   9,
            e_EQUATION_RANGE5   =   10,
         };

        /// <summary>
        /// Operator text for each operator, indexed by _ConditionType value. SetEquation stores the
        /// index it finds here, so reordering this array changes what stored equations mean.
        /// </summary>
        public static string[] _sCONDITION_Array =
        {	"NULL"		,
	        "="			,
	        "<"			,
	        ">"			,
	        "!="		,
	        ">="		,
	        "<="		,
	        "INCLUDE"	,
	        "EXCLUDE"	,
            "RANGE3",
            "RANGE5",
		};

        public int m_nEquation { get; set; }
        public int m_nValue { get; set; }
        //.. Function
        public bool SetEquation(string sEquation, int nValue)
        {
            if (sEquation == null)  return false;
            if (sEquation.Length <= 0)  return false;

            bool bSet = false;
            int nMax = CCondEquation._sCONDITION_Array.Length;
            for (int i = 0; i < nMax; i++)
            {
                if (sEquation != CCondEquation._sCONDITION_Array[i])    continue;

                m_nEquation = i;
                bSet = true;
                break;
            }
            m_nValue = nValue;

            return bSet;
        }
        /// <summary>
        /// Returns 1 for true, 0 for false and -1 for NULL or an unknown operator index.
        /// </summary>
        public int Calculate(int nCheckValue)
        {
            switch ((_ConditionType)m_nEquation)
            {
                #region Normal Equation
                case _ConditionType.e_EQUATION_EQ:
                    return (nCheckValue == m_nValue) ? 1 : 0;
                case _ConditionType.e_EQUATION_LS:
                    return (nCheckValue < m_nValue) ? 1 : 0;
                case _ConditionType.e_EQUATION_GT:
                    return (nCheckValue > m_nValue) ? 1 : 0;
                case _ConditionType.e_EQUATION_NE:
                    return (nCheckValue != m_nValue) ? 1 : 0;
                case _ConditionType.e_EQUATION_GE:
                    return (nCheckValue >= m_nValue) ? 1 : 0;
                case _ConditionType.e_EQUATION_LE:
                    return (nCheckValue <= m_nValue) ? 1 : 0;
                #endregion
                #region Contain Equation
                case _ConditionType.e_EQUATION_INCLUDE:
                    {
                        // INCLUDE is true when the two values share a set bit: 6 & 3 = 2 gives 1.
                        int nValue = (nCheckValue & (m_nValue));
                        return (nValue > 0) ? 1 : 0;
                    }
                case _ConditionType.e_EQUATION_EXCLUDE:
                    {
                        // EXCLUDE is true when no bit is shared: 4 & 3 = 0 gives 1.
                        int nValue = (nCheckValue & (m_nValue));
                        return (nValue <= 0) ? 1 : 0;
                    }
                #endregion
                #region Range Equation
                case _ConditionType.e_EQUATION_RANGE3:
                    {
                        // The window is inclusive: a value of 10 accepts 7 through 13, and RANGE5
                        // accepts 5 through 15.
                        return (nCheckValue <= m_nValue + 3 && nCheckValue >= m_nValue - 3) ? 1 : 0;
                    }
                case _ConditionType.e_EQUATION_RANGE5:
                    {
                        return (nCheckValue <= m_nValue + 5 && nCheckValue >= m_nValue - 5) ? 1 : 0;
                    }
                #endregion
                default:
                    {
                        return -1;
                    }
            }//.. switch
        }//.. Function: Calculate End
    };
    

    public abstract class CSyntax_Condition : CSyntaxItem
    {
        public CCondEquation    m_Equation { get; set; }
        /// <summary>
        /// Defaults to true; this class never reads it, so how conditions combine is decided by
        /// whatever code uses it.
        /// </summary>
        public bool m_bAndOperand { get; set; }
        //.. Construction
        public CSyntax_Condition()
            : base()
        {
            m_nClassType |= (int)CSyntaxItem.SYNTAX_ITEM_TYPE.e_SYNTAX_TYPE_CONDITION;
            m_bAndOperand = true;
        }

        /// <summary>
        /// Ignores null, empty or "null" in any letter case and keeps the current equation.
        /// Otherwise it replaces the equation, and an operator it does not recognise leaves no
        /// equation at all, so Calculate returns -1.
        /// </summary>
        public void SetEquation(string sEquation, int nValue)
        {
            if (sEquation == null)
                return;
            if (sEquation.Length <= 0 ||
                sEquation.ToLower() == "null")
                return;

            m_Equation = null;
            m_Equation = new CCondEquation();
            
            bool bResult = m_Equation.SetEquation(sEquation, nValue);
            if (!bResult)
            {
                m_Equation = null;
            }

            //.. END if SetEquation
        }
        public int Calculate(int nCheckValue)
        {
            if (m_Equation == null) return -1;
            return m_Equation.Calculate(nCheckValue);
        }
    };

    public abstract class CSyntax_Action : CSyntaxItem
    {
        public string m_sAction { get; set; }
        /// <summary>
        /// One factory shared by every action subclass.
        /// </summary>
        public static CSyntaxItemFactory ms_ActionFactory { get; set; }
        //.. Construction
        public CSyntax_Action()
            : base()
        {
            m_nClassType |= (int)CSyntaxItem.SYNTAX_ITEM_TYPE.e_SYNTAX_TYPE_ACTION;
        }
    };
}
