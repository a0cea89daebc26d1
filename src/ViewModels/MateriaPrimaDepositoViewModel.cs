/*
 * Loads the raw-material inventory for the signed-in owner and exposes it as a bindable list of
 * item view models. The constructor starts LoadProductosAsync without awaiting it. That method
 * reads the owner's email from the stored settings JSON, checks connectivity against the "Url"
 * resource, queries the API at "UrlAPI" and replaces ProductosLista with one
 * PTerminadoItemViewmodel per returned record. IsRunning is raised at the start and cleared on
 * each of the three return paths of the queued UI work.
 */
using Newtonsoft.Json;
using Prism.Navigation;
using Rg.Plugins.Popup.Contracts;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;
using Lanvenia.Forms.Models;
using Lanvenia.Forms.Services;
using Xamarin.Forms;

namespace Lanvenia.Forms.ViewModels
{
    public class MateriaPrimaDepositoViewModel : ViewModelBase
    {
        private readonly INavigationService _navigationService;
        private readonly IPopupNavigation _popupNavigation;
        private readonly IApiService _apiService;
        private bool _isRunning;

        private ObservableCollection<PTerminadoItemViewmodel> _ProductosLista;
        public ObservableCollection<PTerminadoItemViewmodel> ProductosLista
        {
            get => _ProductosLista;
            set => SetProperty(ref _ProductosLista, value);
        }

        public bool IsRunning
        {
            get => _isRunning;
            set => SetProperty(ref _isRunning, value);
        }

        public MateriaPrimaDepositoViewModel(INavigationService navigationService, IApiService apiService, IPopupNavigation popupNavigation)
            : base(navigationService)
        {
            this._navigationService = navigationService;
            this._popupNavigation = popupNavigation;
            this._apiService = apiService;

            ProductosLista = new ObservableCollection<PTerminadoItemViewmodel>();
            Title = "M.PRIMA";
            // The constructor returns before the list arrives; bindings pick up the data when
            // ProductosLista is reassigned.
            LoadProductosAsync();

        }
        public async void LoadProductosAsync()
        {
            IsRunning = true;
            var Owner = JsonConvert.DeserializeObject<OwnerResponse>(Helpers.Settings.Owner);
            var email = Owner.Email;


            // Task.Run only queues the block on the UI thread through BeginInvokeOnMainThread, so
            // the awaited task finishes once the block is queued, not when loading ends; IsRunning
            // inside the block is what tracks progress.
            await Task.Run(() =>
            {
                Device.BeginInvokeOnMainThread(async () =>
                {
                    var url = Application.Current.Resources["Url"].ToString();
                    var urlAPI = Application.Current.Resources["UrlAPI"].ToString();

                    var connection = await _apiService.CheckConnectionAsync(url);

                    if (!connection)
                    {
                        await Application.Current.MainPage.DisplayAlert("Error", "Revisa tú conexión a internet.", "Aceptar");
                        IsRunning = false;
                        return;
                    }


                    var response = await _apiService.GetListInventarioMateriaPrima<InventarioPt>(
                        urlAPI,
                        "api",
                        "/MateriaPrimas/GetListInventarioMateriaPrima",
                        email);

                   
                    if (!response.IsSuccess)
                    {
                        await Application.Current.MainPage.DisplayAlert("Error", "Problema al consultar registros", "Aceptar");
                        IsRunning = false;

                        // After a failed query the page is popped, so the user returns to the
                        // previous screen instead of seeing an empty list.
                        await _navigationService.GoBackAsync();


                        return;
                    }

                    var list = (List<InventarioPt>)response.Result;

                    // A new collection is assigned instead of filling the existing one, so one
                    // property-change notification swaps the whole list, and an empty result gives
                    // an empty list. Each item gets the navigation services so its own tap command
                    // can open the popup.
                    ProductosLista = new ObservableCollection<PTerminadoItemViewmodel>(list.Select(pt => new PTerminadoItemViewmodel(_navigationService, _popupNavigation)
                    {

                        Cantidad = pt.Cantidad,
                        Codigo = pt.Codigo,
                        Nombre = pt.Nombre,
                        TotalDinero = pt.TotalDinero,
                        UnidadMedida = pt.UnidadMedida,
                        Valorunitario = pt.Valorunitario

                    }).ToList());

                    IsRunning = false;


                });
            });



        }
    }
}
