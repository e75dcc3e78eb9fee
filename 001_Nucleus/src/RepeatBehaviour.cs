/*
 * Whether something repeats forever or never repeats.
 */
namespace Nucleus
{
    public enum RepeatBehaviour
    {
        Forever,
        Never
    }
}
