/*
 * Wraps one inventory record as a tappable list item. Its command stores the record as JSON in
 * Helpers.Settings.ProductoPT and pushes a Popup page. PopupViewModel reads the same setting back
 * as an InventarioPt.
 */
using Prism.Commands;
using Prism.Navigation;
using Rg.Plugins.Popup.Contracts;
using Lanvenia.Forms.Models;
using Lanvenia.Forms.Views;
using Newtonsoft.Json;

namespace Lanvenia.Forms.ViewModels
{
    public class PTerminadoItemViewmodel: InventarioPt
    {

        private readonly INavigationService _navigationService;
        private readonly IPopupNavigation _popupNavigation;
        private DelegateCommand _ObjectoSeleccionado;
        private int cont;

        public DelegateCommand ObjectoSeleccionado
        {
            get => _ObjectoSeleccionado ?? (_ObjectoSeleccionado = new DelegateCommand(ObjectoSeleccionadoAsync));
        }
        public PTerminadoItemViewmodel(INavigationService navigationService, IPopupNavigation popupNavigation)
        {
            this._navigationService = navigationService;
            this._popupNavigation = popupNavigation;
        }

        /// <summary>
        /// Abrir popuppage
        /// </summary>
        public async void ObjectoSeleccionadoAsync()
        {
            // cont stops repeated taps from opening more popups: the first tap sets it to 1 and
            // opens the popup, taps while the push is awaited raise it to 2, 3 and are ignored,
            // and it drops back to 0 once the push completes.
            cont += 1;
            if (cont == 1)
            {
                Helpers.Settings.ProductoPT = JsonConvert.SerializeObject(this);
                var Popup = new Popup { CloseWhenBackgroundIsClicked = true };
                await _popupNavigation.PushAsync(Popup, true);
                cont = 0;
            }
           
        }
    }
}
