namespace Nucleus.Screens
{
    public class EditorScreen : Screen
    {
    }
}
