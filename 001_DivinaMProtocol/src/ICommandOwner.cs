/*
 * Interface for objects that hold a lock across one command round trip.
 */
namespace DivinaMProtocol
{
    public interface ICommandOwner
    {
        /// <summary>送下指令前加鎖</summary>
        void CommandSentLock();
        /// <summary>執行結束結束指令後解鎖</summary>
        void CommandReceivedUnlock();
    }
}
