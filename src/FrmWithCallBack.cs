using Sunny.UI;

namespace Obsalin
{
    /// <summary>
    /// The base of the plug-in's work window.
    /// </summary>
    public class FrmWithCallBack : UIForm
    {
    }
}
