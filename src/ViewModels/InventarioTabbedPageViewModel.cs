/*
 * Backs the inventory tabbed page. Its only behavior is setting the page title to "Inventario".
 */
using Prism.Commands;
using Prism.Mvvm;
using Prism.Navigation;

namespace Lanvenia.Forms.ViewModels
{
    public class InventarioTabbedPageViewModel : ViewModelBase
    {
        public InventarioTabbedPageViewModel(INavigationService navigationService) : base(navigationService)
        {
            Title = "Inventario";
        }
    }
}
