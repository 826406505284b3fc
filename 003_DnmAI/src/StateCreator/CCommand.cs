namespace StateCreator
{
    /// <summary>
    /// 抽象指令  
    /// </summary>
    abstract class CCommand
    {
        /// <summary>
        /// Not virtual, so subclasses can hide DoCommand but cannot override it.
        /// </summary>
        public void DoCommand() { }
    }
}
