/*
 * Abstract condition base whose non-virtual CheckCondition always returns true.
 */
namespace StateCreator
{
    /// <summary>
    /// 抽象条件  
    /// </summary>
    abstract class CCondition
    {
        public bool CheckCondition() 
        {
            return true;
        }
    }
}
