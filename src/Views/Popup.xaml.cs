/*
 * Defines a popup page with no logic beyond loading its XAML layout.
 */
using Rg.Plugins.Popup.Pages;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Lanvenia.Forms.Views
{
    public partial class Popup : PopupPage
    {
        public Popup()
        {
            InitializeComponent();
        }
    }
}
