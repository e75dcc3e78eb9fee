/*
 * State contract with enter, execute and exit hooks.
 */
namespace Nucleus.Entities
{
    public interface IState
    {
        void Enter();

        void Execute();

        void Exit();
    }
}
