/*
 * Untyped view that exposes only the name, so variables of different types can share one list.
 */
namespace PelraFen.Config
{
    public interface IConfigVariable
    {
       string Name { get; }
    }
}
