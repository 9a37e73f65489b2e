using System.Windows.Forms;

namespace TeldaTia
{
    /// <summary>
    /// The pages of the main window, switched by SelectedIndex.
    /// </summary>
    public class WizardPages : TabControl
    {
    }
}
