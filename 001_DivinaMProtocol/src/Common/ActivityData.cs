/*
 * Defines two serializable records derived from ActivityBase and a class of static helpers. Each
 * record has a parameterless constructor and a copy constructor; the copy constructor passes the
 * source to the base constructor first, then copies the fields declared in its own class. The
 * helpers split a packed decimal time value and renumber weekdays.
 */
using System;
using System.ComponentModel;
using JsonFx.Json;

namespace DivinaMProtocol.Common
{
	[Serializable]
	public class ActivityData : ActivityBase
	{
		[JsonName("a")]
        [DefaultValue(0)]
        public int m_iActivityID;
		[JsonName("b")]
		[DefaultValue(0)]
		public byte m_iActivityType;
		[JsonName("c")]
        [DefaultValue(0)]
        public int	m_iStageID;
		[JsonName("d")]
        [DefaultValue(false)]
		public bool m_bPush;
		/// <summary>Unix time at which the activity closes.</summary>
		[JsonName("e")]
		[DefaultValue(0)]
		public int m_iExpireTime;


		public ActivityData():base()
		{
		}

		/// <summary>
		/// Copies only the five fields declared here; the base constructor handles the inherited
		/// part. A field added to this class must also be copied here, or copies will hold its
		/// default value. data must not be null.
		/// </summary>
		public ActivityData (ActivityData data) : base(data)
		{
			m_iActivityID 	= data.m_iActivityID ;
			m_iActivityType	= data.m_iActivityType;
			m_iStageID 		= data.m_iStageID	 ;
			m_bPush 		= data.m_bPush		 ;
			m_iExpireTime	= data.m_iExpireTime;

		}
	}

	[Serializable]
	public class BonusAreaData : ActivityBase
	{
		[JsonName("a")]
        [DefaultValue(0)]
        public int m_iBonusAreaID;
		[JsonName("b")]
        [DefaultValue(0)]
        public byte m_iBonusType;
		[JsonName("c")]
        [DefaultValue(0)]
		public int m_iBonusNameID;
		[JsonName("d")]
        [DefaultValue(0)]
        public int m_iBonusValue;

		public BonusAreaData():base()
		{
			
		}
		
		public BonusAreaData (BonusAreaData data) : base(data)
		{
			m_iBonusAreaID = data.m_iBonusAreaID;
			m_iBonusType   = data.m_iBonusType  ;
			m_iBonusNameID = data.m_iBonusNameID;
			m_iBonusValue  = data.m_iBonusValue ;
		}
	}

	public static class ActivityMethod
	{
        /// <summary>
        /// Splits the value by decimal digits: the last two give the hour, the two before them the
        /// day, the next two the month, and all higher digits the year. For example, 12345678 gives
        /// year 12, month 34, day 56, hour 78. No range is checked.
        /// </summary>
        public static void ConstDataTimeToRealDay(int constdataTime, out int iYear, out int iMonth, out int iDay, out int iHour)
        {
            //分割4個參數
            int tmp = constdataTime;
            iYear   =  tmp / 1000000;
            tmp    %= 1000000;
            iMonth  =  tmp / 10000;
            tmp    %= 10000;
            iDay    =  tmp / 100;
            iHour   =  tmp % 100;
        }
		
        /// <summary>
        /// Maps Sunday, which is 0 in DayOfWeek, to 7 and leaves Monday to Saturday as 1 to 6.
        /// Results therefore run from 1 to 7 with Monday first.
        /// </summary>
        public static int ModifyDayOfWeek(DayOfWeek x)
        {
            return (x == DayOfWeek.Sunday) ? 7 : ((int)x);
        }
	}
}
