/*
 * Loads its compiled XAML only; Prism reaches it by class name, as registered in App.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Lanvenia.Forms.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class MateriaPrimaDeposito : ContentPage
    {
        public MateriaPrimaDeposito()
        {
            InitializeComponent();
        }
    }
}
