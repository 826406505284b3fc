/*
 * One requirement slot of a tutorial; CheckTutorialNeed reads type and both values.
 */
namespace Galnevia.Tutorial
{
    public class NeedData
    {
        public int type;
        public int value1;
        public int value2;
    }
}
