/*
 * Contract for a configuration variable identified only by its name.
 */
namespace Nucleus.Config
{
    public interface IConfigVariable
    {
        string Name { get; }
    }
}
