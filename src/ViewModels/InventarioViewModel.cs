/*
 * Bindable view model with no properties, commands or logic of its own.
 */
using Prism.Mvvm;

namespace Lanvenia.Forms.ViewModels
{
    public class InventarioViewModel : BindableBase
    {
        public InventarioViewModel()
        {
        }
    }
}
