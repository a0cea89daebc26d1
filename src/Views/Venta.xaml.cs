/*
 * Code-behind for a Xamarin.Forms page whose XAML layout is compiled at build time.
 */
using Lanvenia.Forms.ViewModels;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Lanvenia.Forms.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class Venta : ContentPage
    {
        public Venta()
        {
            // Builds the XAML-declared controls; they are unavailable before this call.
            InitializeComponent();
        }
    }
}
