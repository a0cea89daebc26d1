/*
 * Code-behind for a Syncfusion backdrop page that only loads its XAML layout.
 */
using Syncfusion.XForms.Backdrop;

namespace Lanvenia.Forms.Views
{
    public partial class PanelControl : SfBackdropPage
    {
        public PanelControl()
        {
            InitializeComponent();
        }
    }
}
