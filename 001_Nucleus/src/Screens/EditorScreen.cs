/*
 * A screen that marks itself loaded at once and does nothing on update or draw.
 */
namespace Nucleus.Screens
{
    public class EditorScreen : Screen
    {
        public override void LoadContent()
        {
            IsLoaded = true;
        }

        public override void Update()
        {
        }

        public override void Draw()
        {
        }
    }
}
