using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Lanvenia.Forms.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class InventarioTabbedPage : TabbedPage
    {
        /// <summary>
        /// Its two tabs, declared in XAML, each autowire their own view model.
        /// </summary>
        public InventarioTabbedPage()
        {
            InitializeComponent();
        }
    }
}
