/*
 * Screen contract whose only member is Draw.
 */
using PelraFen.Collision;
using PelraFen.Renderer;

namespace PelraFen.ScreenManagement
{
    public interface IScreen
    {
        void Draw();
    }
}
