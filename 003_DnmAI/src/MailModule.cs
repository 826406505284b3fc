/*
 * Keeps the client's cached mail list and works out which mails count as new, meaning their IDs
 * are not in the locally stored read-mark list. RequireMailList asks the server for a fresh list
 * unless the last one is still inside the request interval. MailListHanlder, registered in
 * Initialize, replaces the cache and drops read marks for mails that are gone. ReceiveMail and
 * DeleteMail send one request each and patch the cached list in their callbacks. Startup must
 * create the read-mark list before IsNewMail, NotifyCount or the list handler iterate it.
 */
using System;
using System.Collections.Generic;
using DivinaMProtocol.Mail;
using DivinaMProtocol.Common;
using DivinaMProtocol;

public class MailModule : ModuleBase<MailModule>, INotifyCounter
{
    /// <summary>
    /// Server timestamp of the last successful list response; it stays 0 until the first one
    /// arrives, so IsMailListUpdated starts out false.
    /// </summary>
    private int lastUpdateMailListTime;
    /// <summary>
    /// Null until the first list response; the request callbacks and FindMail check for null
    /// instead of going through MailList.
    /// </summary>
    private List<MailInfo> mMailList;

    public event System.Action<bool> OnMailListChanged;
    public event System.Action NotifyCountChangedEvent;

    public bool IsMailListUpdated
    {
        // True while the list is younger than the request interval. Example: interval 60, last
        // update 1000, now 1050 gives 1060 >= 1050, so RequireMailList sends nothing.
        get { return lastUpdateMailListTime + MailCommonData.MailListRequestTimeInterval >= ServerTime.UnixTimeStamp; }
    }

    public List<MailInfo> MailList
    {
        get
        {
            // Creates the list lazily so callers never get null, but an empty list made here does
            // not count as a server update.
            if (mMailList == null)
                mMailList = new List<MailInfo>();

            return mMailList;
        }
    }

    public int NotifyCount
    {
        get
        {
            // No cached list means nothing to count; this avoids the foreach throwing on null.
            if (mMailList == null)
                return 0;

            int count = 0;
            foreach (var mail in mMailList)
            {
                if (IsNewMail(mail.m_mailID))
                    ++count;
            }

            return count;
        }
    }

    public override void Dispose()
    {
        // Drops OnMailListChanged subscribers before the base disposal.
        OnMailListChanged = null;
        base.Dispose();
    }

    public override void Initialize()
    {
        RegisterCommandHandler<MailListReq>(MailListHanlder);
    }

    public override void Startup()
    {
        // Creates the stored read-mark list on first run so the loops over it in IsNewMail and
        // MailListHanlder never meet null.
        if (PlayerDataModule.Instance.LocalData.MailReadMark == null)
            PlayerDataModule.Instance.LocalData.MailReadMark = new List<long>();
    }
    
    public void RequireMailList()
    {
        // Throttles requests; the response comes back through the handler registered in
        // Initialize, not through a callback here.
        if (!IsMailListUpdated)
            GameServerService.Instance.SendCommand(new MailListReq());
    }

    public void MailListHanlder(object obj)
    {
        MailListRes backRes = obj as MailListRes;
        // Any payload that is not a MailListRes is ignored.
        if (backRes == null) return;

        if (backRes.iResultValue == Response_Result.success_GetMailList)
        {
            // Replaces the whole cache with the server list, so local edits made by ReceiveMail or
            // DeleteMail are overwritten.
            mMailList = backRes.mListMail;
            lastUpdateMailListTime = ServerTime.UnixTimeStamp;

            // Read marks whose mail is absent from the new list are collected first and removed
            // afterwards, because removing from MailReadMark while iterating it would throw.
            List<long> invalidMailList = new List<long>();

            foreach (var oldMailkey in PlayerDataModule.Instance.LocalData.MailReadMark)
            {
                // Despite its name, this flag means the stored mark still matches a mail in the
                // new list. Example: marks {5,9} and mails {9,12} keep 9 and remove 5.
                var isnewMail = false;

                foreach (var newMail in MailList)
                {
                    if (newMail.m_mailID == oldMailkey)
                    {
                        isnewMail = true;
                        break;
                    }
                }

                if (!isnewMail)
                    invalidMailList.Add(oldMailkey);
            }

            foreach (var passTime in invalidMailList)
            {
                PlayerDataModule.Instance.LocalData.MailReadMark.Remove(passTime);
            }
            // false tells listeners this is a full list refresh; the per-mail callbacks pass true.
            if (OnMailListChanged != null)
                OnMailListChanged(false);
        }
        // Fires even when the result code is not a success, so counters refresh either way.
        if (NotifyCountChangedEvent != null)
            NotifyCountChangedEvent();
    }

    public bool IsNewMail(long mailID)
    {
        // Linear scan; a mail counts as new unless its ID is found among the read marks.
        foreach (var readedMark in PlayerDataModule.Instance.LocalData.MailReadMark)
        {
            if (readedMark == mailID)
                return false;
        }
        return true;
    }

    public bool ReceiveMail(long MailID, Action<MailInfo> receiveResponse)
    {
        // Only a mail already in the cache can be received; an ID that is not there returns false
        // without a request.
        MailInfo receiveMail = FindMail(MailID);

        if (receiveMail == null)
            return false;

        ExchangeType exchangeType = (ExchangeType)receiveMail.m_AttachType;

        // A mail whose attachment type and ID fail this check is refused locally before any
        // request is sent.
        if (!DNMTools.CheckExcnangeValueAvaiable(exchangeType, receiveMail.m_AttachID))
            return false;

        var req = new RetrieveMailReq();
        req.mailID = MailID;
        // The true return value only means the request went out; the server's answer arrives later
        // in this callback.
        GameServerService.Instance.SendCommand(req,
        delegate(ServerServiceEvent evt)
        {
            if (evt != null && evt.data is RetrieveMailRes)
            {
                var backRes = evt.data as RetrieveMailRes;
                if (backRes.iResultValue == Response_Result.success_RetrieveMail)
                {
                    if (mMailList != null)
                    {
                        for (int i = 0; i < mMailList.Count; i++)
                        {
                            // Swaps the cached entry for the server's copy with the same ID, so
                            // the UI sees the mail's updated state.
                            if (mMailList[i].m_mailID == backRes.mail.m_mailID)
                            {
                                mMailList[i] = backRes.mail;
                                break;
                            }
                        }
                    }

                    if (OnMailListChanged != null)
                        OnMailListChanged(true);
                }

                // receiveResponse runs for any RetrieveMailRes, even one with a failure result,
                // and gets the mail from the response.
                if (receiveResponse != null)
                    receiveResponse(backRes.mail);
            }
        });

        return true;
    }

    public MailInfo FindMail(long id)
    {
        if (mMailList == null)
            return null;

        // Returns the first match by ID, or null when none matches.
        foreach (MailInfo key in mMailList)
        {
            if (key.m_mailID == id)
                return key;
        }

        return null;
    }

    public void DeleteMail(long MailID)
    {
        var req = new DeleteMailReq();
        req.mailID = MailID;
        GameServerService.Instance.SendCommand(req,
        delegate(ServerServiceEvent evt)
        {
            if (evt != null && evt.data is DeleteMailRes)
            {
                var backRes = evt.data as DeleteMailRes;
                if (backRes.iResultValue == Response_Result.Success_DeleteMail)
                {
                    // Clears the read mark too, so the deleted ID neither lingers in storage nor
                    // affects NotifyCount.
                    if (PlayerDataModule.Instance.LocalData.MailReadMark.Contains(backRes.mailID))
                    {
                        PlayerDataModule.Instance.LocalData.MailReadMark.Remove(backRes.mailID);
                    }

                    if (mMailList != null)
                    {
                        foreach (var mailItem in mMailList)
                        {
                            if (mailItem.m_mailID == backRes.mailID)
                            {
                                // The break is needed because removing from mMailList inside its
                                // foreach would make the next iteration throw.
                                mMailList.Remove(mailItem);
                                break;
                            }
                        }
                    }

                    if (OnMailListChanged != null)
                        OnMailListChanged(true);
                }
                else
                {
                    // Failure result codes are passed straight to the message display as an int.
                    DNMTools.ShowMessage((int)backRes.iResultValue);
                }
            }
        });
    }
}
