/*
 * Two UI containers that accept touch; the top layer derives from the base layer and sets the same
 * flag again.
 */
namespace JaltaBex
{
    //-- 层
    //-- 1. 包含截断层
    public class JaltaBexUILayer : JaltaBexContainer
    {
        public JaltaBexUILayer()
        {
            this.isTouchEnabled = true;
        }
    }
    //-- 顶部层，一般用于提示
    public class JaltaBexTopLayer : JaltaBexUILayer
    {
        public JaltaBexTopLayer()
        {
            this.isTouchEnabled = true;
        }
    }
}
