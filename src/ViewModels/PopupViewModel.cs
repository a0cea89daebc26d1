/*
 * Shows one inventory record in a popup. The constructor calls Loaddatos, which deserializes the
 * record stored in Helpers.Settings.ProductoPT and turns its numbers into display strings.
 * Salirdepup closes the popup.
 */
using Newtonsoft.Json;
using Prism.Commands;
using Prism.Navigation;
using Rg.Plugins.Popup.Contracts;
using Lanvenia.Forms.Models;
using Xamarin.Forms;
namespace Lanvenia.Forms.ViewModels
{
    public class PopupViewModel : ViewModelBase
    {

        private readonly INavigationService _navigationService;
        private readonly IPopupNavigation _popupNavigation;
        private string _Cantidad;
        private DelegateCommand _Salirdepup;
        private string _Nombre;
        private string _Codigo;
        private string _UnidadMedida;
        private string _Valorunitario;
        private string _TotalDinero;
        public string Cantidad
        {
            get => _Cantidad;
            set => SetProperty(ref _Cantidad, value);
        }
        public string Nombre
        {
            get =>  _Nombre;
            set => SetProperty(ref _Nombre, value);
        }

        public string Codigo
        {
            get => _Codigo;
            set => SetProperty(ref _Codigo, value);
        }
        public string UnidadMedida
        {
            get => _UnidadMedida;
            set => SetProperty(ref _UnidadMedida, value);
        }
        public string Valorunitario
        {
            get => _Valorunitario;
            set => SetProperty(ref _Valorunitario, value);
        }
        public string TotalDinero
        {
            get => _TotalDinero;
            set => SetProperty(ref _TotalDinero, value);
        }
        public DelegateCommand Salirdepup
        {
            get => _Salirdepup ?? (_Salirdepup = new DelegateCommand(SalirdepupAsync));
        }
        public PopupViewModel(INavigationService navigationService, IPopupNavigation popupNavigation) : base(navigationService)
        {
            this._navigationService = navigationService;
            this._popupNavigation = popupNavigation;
            Loaddatos();
            
            
        }
        /// <summary>
        /// Cargar data en Popup.
        /// </summary>
        public async void Loaddatos()
        {
            // The setting must already hold a record when this view model is built; the list item
            // writes it just before pushing the popup. Loaddatos awaits nothing, so it finishes
            // inside the constructor.
            var result = JsonConvert.DeserializeObject<InventarioPt>(Helpers.Settings.ProductoPT);

            // "N2" gives two decimals with group separators, and the unit is appended: 1234.5 and
            // "kg" become "1,234.50 kg" under en-US. The "C" formats below add the current
            // culture's currency symbol, so 12.5 shows as "$12.50" in en-US.
            Cantidad = result.Cantidad.ToString("N2") + " " + result.UnidadMedida;
            Nombre = result.Nombre;
            Codigo = result.Codigo;
            Valorunitario = result.Valorunitario.ToString("C");
            TotalDinero = result.TotalDinero.ToString("C");


        }
        /// <summary>
        /// Cerrar Popup.
        /// </summary>
        public async void SalirdepupAsync()
        {
            // Removes only the topmost popup, with animation.
            await _popupNavigation.PopAsync(true);
        }
    }
}
