/*
 * Loads the finished-goods inventory for the signed-in owner and exposes it as a bindable list of
 * item view models. The constructor sets up an empty list and starts the load at once. The load
 * reads the owner's email from stored settings, checks connectivity against the "Url" resource,
 * then requests the inventory from the "UrlAPI" resource with that email. IsRunning is set at the
 * start and reset before each of the three shown exits.
 */
using Newtonsoft.Json;
using Plugin.Settings;
using Prism.Commands;
using Prism.Navigation;
using Rg.Plugins.Popup.Contracts;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;
using Lanvenia.Forms.Helpers;
using Lanvenia.Forms.Models;
using Lanvenia.Forms.Services;
using Xamarin.Forms;

namespace Lanvenia.Forms.ViewModels
{
    public class PTerminadoViewModel : ViewModelBase
    {
        private readonly INavigationService _navigationService;
        private readonly IPopupNavigation _popupNavigation;
        private readonly IApiService _apiService;

        private bool _isRunning;
        private ObservableCollection<PTerminadoItemViewmodel> _ProductosLista;
        private ItemTappedEventArgs _itemTappedCommand;

        public ObservableCollection<PTerminadoItemViewmodel> ProductosLista { get => _ProductosLista; set => SetProperty(ref _ProductosLista, value); }

        public bool IsRunning { get => _isRunning; set => SetProperty(ref _isRunning, value); }

        public PTerminadoViewModel(INavigationService navigationService, IApiService apiService,
         IPopupNavigation popupNavigation
           ) : base(navigationService)
        {
            _navigationService = navigationService;
            _popupNavigation = popupNavigation;
            _apiService = apiService;

            ProductosLista = new ObservableCollection<PTerminadoItemViewmodel>();
            Title = "P. Terminado";
            // Not awaited, so construction finishes before any data arrives and the page first
            // binds to the empty list.
            LoadProductosAsync();
        }

        public async void LoadProductosAsync()
        {
            IsRunning = true;
            // The email is read here, before the background hop, and is the only filter sent with
            // the request.
            OwnerResponse owner = JsonConvert.DeserializeObject<OwnerResponse>(Settings.Owner);
            var email = owner.Email;
            await Task.Run(() =>
            {
                // The Task.Run body only posts this work to the main thread, so the outer await
                // finishes once it is queued; the alerts, navigation and property changes below
                // all run on the UI thread.
                Device.BeginInvokeOnMainThread(async () =>
                {
                    var urlbase = ((Application)Prism.PrismApplicationBase.Current).Resources["Url"].ToString();
                    var apiSecurityUrl = ((Application)Prism.PrismApplicationBase.Current).Resources["UrlAPI"].ToString();

                    var checkConnection = await _apiService.CheckConnectionAsync(urlbase);

                    // With no connection the user stays on the page with an empty list.
                    if (!checkConnection)
                    {
                        await Application.Current.MainPage.DisplayAlert("Error", "Revisa tú conexión a internet.", "Aceptar");
                        IsRunning = false;
                        return;
                    }

                    var response = await _apiService.GetListInventarioProductosTerminados<InventarioPt>(
                  apiSecurityUrl, "api", "/ProductoTerminadoes/GetListInventarioProductosTerminados",
                      email);

                    // A failed request leaves the page after the alert.
                    if (!response.IsSuccess)
                    {
                        await Application.Current.MainPage.DisplayAlert("Error", "Problema al consultar registros", "Aceptar");
                        IsRunning = false;
                        await _navigationService.GoBackAsync();
                        return;
                    }

                    // Result is cast directly, so it must hold a List<InventarioPt>.
                    var listInv = (List<InventarioPt>)response.Result;

                    // The collection is replaced rather than filled item by item, so bindings
                    // refresh through a single ProductosLista change.
                    ProductosLista = new ObservableCollection<PTerminadoItemViewmodel>(listInv.Select(pt => new PTerminadoItemViewmodel(_navigationService, _popupNavigation)
                    {
                        Cantidad = pt.Cantidad,
                        Codigo = pt.Codigo,
                        Nombre = pt.Nombre,
                        TotalDinero = pt.TotalDinero,
                        UnidadMedida = pt.UnidadMedida,
                        Valorunitario = pt.Valorunitario
                    }).ToList());

                    IsRunning = false;
                }
                );
            });
        }
    }
}
