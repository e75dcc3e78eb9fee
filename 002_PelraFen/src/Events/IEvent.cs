/*
 * Event contract with a single Release method and no other members.
 */
namespace PelraFen.Events
{
    public interface IEvent
    {
        void Release();
    }
}
