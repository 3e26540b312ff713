namespace Galraria.bbs.UI.Forum
{
    /// <summary>
    /// Summary description for Dv_NewsView.
    /// </summary>
    public class Dv_NewsView : Galraria.bbs.Kernel.Main
    {
        public Dv_NewsView()
        {
        }
    }
}
