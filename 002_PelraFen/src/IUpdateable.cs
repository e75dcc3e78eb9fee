/*
 * A per-step update with no timing argument, unlike IEffect's GameTime-based Update.
 */
namespace PelraFen
{
    public interface IUpdateable
    {
        void Update();
    }
}
