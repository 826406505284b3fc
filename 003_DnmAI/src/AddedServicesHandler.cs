/*
 * Tracks the player's list of purchased add-on services and derives timing and diamond figures
 * from each entry's purchase and expiry Unix timestamps and its const-data row. SetData must run
 * before the other members, because the list is only assigned there. GetServiceByType,
 * GetDiamondNum and GetServiceDays look rows up by service ID, while GetDiamondNumbyType looks
 * them up by type. GetRetrieveData combines GetPurchaseDays and GetServiceDays into a per-day
 * claim table for the current 7-day block and sets today's bit in the entry's Retrieve mask.
 */
using DivinaMProtocol.Common;
using System;
using JsonFx.Json;
using JsonFx;
using Galnevia.Common;
using System.Collections.Generic;

public class AddedServicesHandler
{
    /// <summary>
    /// Stays null until SetData, and AddService, GetServiceByType and Count all dereference it.
    /// </summary>
    List<AddedServiceData> addedServices;

    public AddedServicesHandler()
    {

    }

    public void SetData(List<AddedServiceData> listData)
    {
        // Keeps the caller's list reference, so later AddService calls add to that same list.
        addedServices = listData;
    }

    public void AddService(AddedServiceData data)
    {
        if (data != null)
        {
            addedServices.Add(data);
        }
    }

    public AddedServiceData GetServiceByType(int iType)
    {
        foreach (AddedServiceData d in addedServices)
        {
            // Entries without a const-data row are skipped; the first entry that matches the type
            // and has not expired wins.
            SERVICESHOP shop = ConstDataReader.Instance.GetRow<SERVICESHOP>(89, (int)d.ID);
            if (shop != null && shop.n_SERVICE_TYPE == iType && !IsExpire(d))
            {
                return d;
            }
        }

        // no hit
        return null;
    }

    public int GetDiamondNumbyType(int iType)
    {
        // Searches by the n_SERVICE_TYPE column instead of by ID and reads n_VALUE_1 from the
        // matching row.
        DataRow r = (DataRow)ConstDataReader.Instance.GetRow(89, "n_SERVICE_TYPE", iType);

        if (r != null)
        {
            return r.Field<int>("n_VALUE_1");
        }

        return 1; //alway return 1 for unknow type services
    }

    public int Count
    {
        get { return addedServices.Count; }
    }

    public int GetDiamondNum(AddedServiceData d)
    {
        SERVICESHOP shop = ConstDataReader.Instance.GetRow<SERVICESHOP>(89, (int)d.ID);

        if (shop != null)
        {
            int iRetdiamond = ((DataRow)shop).Field<int>("n_VALUE_1");
            return iRetdiamond;
        }

        return 1; //alway return 1 for unknow serviceid
    }

    public bool IsExpire(AddedServiceData d)
    {
        DateTime dateExpire = ServerTime.UnixTimeStampToDateTime(d.ExpireTime);
        DateTime now = ServerTime.Date;

        // Strictly greater, so an entry whose expiry equals the current server time still counts
        // as active.
        return (now > dateExpire);
    }

    public int GetPurchaseDays(AddedServiceData d)
    {
        // Expired entries give -1, which GetRetrieveData treats as having no data.
        if (IsExpire(d))
            return -1;

        DateTime dateStart = ServerTime.UnixTimeStampToDateTime(d.PurchaseTime);
        DateTime now = ServerTime.Date;

        // Truncating the purchase time to midnight makes the purchase day index 0; bought at 23:00
        // and checked at 01:00 the next day gives a 1-day-1-hour span, so 1.
        DateTime dateStartReset = new DateTime(dateStart.Year, dateStart.Month, dateStart.Day, 0, 0, 0, DateTimeKind.Local);

        TimeSpan sp = now - dateStartReset;

        return sp.Days;
    }

    public int GetServiceDays(AddedServiceData d)
    {
        SERVICESHOP shop = ConstDataReader.Instance.GetRow<SERVICESHOP>(89, (int)d.ID);

        if (shop != null)
        {
            int iServiceDays = ((DataRow)shop).Field<int>("n_SERVICE_HOUR");

            // Integer division drops partial days: 36 hours gives 1 day.
            return iServiceDays / 24; //24 hour to day
        }

        return 30; //not found, a month by default
    }


    public int GetResDays(AddedServiceData d)//no count today
    {
        int iMaxDays = GetServiceDays(d) ;
        int iCurDays = GetPurchaseDays(d);

        // Today is excluded: 30 service days on purchase day index 2 leaves 30 - 3 = 27.
        return iMaxDays - (iCurDays + 1);
    }

    /// <summary>
    /// Get Recover data 
    ///< -1: day passed without taking the diamond,
    ///< 0: day not reached yet,
    ///< 1: already taken
    /// </summary>
    public List<KeyValuePair<int,int>> GetRetrieveData(AddedServiceData d, ref int iOutFreeDiamondNum)
    {
        int iCurDays = GetPurchaseDays(d);  // by current date
        if (iCurDays < 0)
            return null;

        int iMaxDays = GetServiceDays(d);

        //must reset by current data, the client may be cheat, keeping old out date
        iOutFreeDiamondNum = 0;

        //每7天一组换算数据
        int iTotalSvrCount = iCurDays / 7;

        List<KeyValuePair<int, int>> tblRetrive = new List<KeyValuePair<int, int>>();

        // Only the current 7-day block is listed, capped at the service length; iCurDays 9 gives
        // block 1, so pos runs 7 to 13.
        for (int pos = iTotalSvrCount * 7; pos < (iTotalSvrCount + 1) * 7 && pos < iMaxDays; ++pos)
        {
            int flag = (1 << pos);

            if (pos == iCurDays)
            {
                // Today's bit is set on the first call only, and only that call reports the
                // diamond count; later calls still list today as 1 but leave iOutFreeDiamondNum at
                // 0.
                if ((flag & d.Retrieve) == 0)
                {
                    d.Retrieve |= flag;
                    iOutFreeDiamondNum = GetDiamondNum(d);
                }

                tblRetrive.Add(new KeyValuePair<int, int>(pos, 1));
            }
            else if (pos < iCurDays)
            {
                // Earlier days show -1 when their bit is clear and 1 when set, and days after
                // today show 0.
                if ((flag & d.Retrieve) == 0)//not taken by manual get
                    tblRetrive.Add(new KeyValuePair<int, int>(pos, -1));
                else tblRetrive.Add(new KeyValuePair<int, int>(pos, 1));
            }
            else
            {
                tblRetrive.Add(new KeyValuePair<int, int>(pos, 0));
            }
        }


        return tblRetrive;
    }
}
