/*
 * Code-behind for a Xamarin.Forms page whose layout comes from compiled XAML.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Lanvenia.Forms.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class Ingreso : ContentPage
    {
        public Ingreso()
        {
            // Builds the XAML-declared controls, which must exist before anything uses them.
            InitializeComponent();
        }
    }
}
