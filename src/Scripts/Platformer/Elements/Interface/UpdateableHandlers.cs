/*
 * Declares the physics, after-update and logic update callbacks. Each one inherits
 * IsRequiredUpdate, so a caller can check whether the object needs that call.
 */
using Platformer;

namespace Platformer
{
    public interface IUpdatePhisicHandler : IRequiredUpdateHandler
    {
        void UpdatePhisic();
    }
    
    public interface IUpdateLateHandler : IRequiredUpdateHandler
    {
        void AfterUpdate();
    }
    
    public interface IUpdateLogicHandler : IRequiredUpdateHandler
    {
        void UpdateLogic();
    }

}//namespace Platformer
