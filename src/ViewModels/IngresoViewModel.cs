/*
 * Records the entry of a quantity of a finished product through the API. The constructor starts
 * loading the product list and starts a 500 ms poll without awaiting either. The poll turns the
 * index in SelectIndex into a product name, code and image by looking the name up in ListaP.
 * IngresarAsync checks the selection, code and quantity, then builds a ProductoTerminado using the
 * owner name saved in Settings, checks the connection, posts it, and navigates back. IsEnabled and
 * IsRunning act as a busy pair: each async path sets them on entry and restores them before it
 * returns, except after a successful list load.
 */
using Newtonsoft.Json;
using Prism.Commands;
using Prism.Mvvm;
using Prism.Navigation;
using Syncfusion.XForms.Backdrop;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Lanvenia.Forms.Helpers;
using Lanvenia.Forms.Models;
using Lanvenia.Forms.Services;
using Xamarin.Forms;

namespace Lanvenia.Forms.ViewModels
{
    public class IngresoViewModel : ViewModelBase
    {
        private readonly INavigationService _navigationService;
        private readonly IApiService _apiService;
        /// <summary>
        /// Holds the product names in the same order as ListaP, so one index picks the same product
        /// in both lists.
        /// </summary>
        private List<string> _ListaProductos;
        private List<Producto> _ListaP;
        private string _ProductoIngresado;
        private string _Imagen;
        /// <summary>
        /// A value of -1 means nothing is selected. The poll, IngresarAsync and the reset after a
        /// successful post all rely on this value.
        /// </summary>
        private int _SelectIndex;
        private int _Cantidad;
        private string _Codigo;
        private bool _isRunning;
        private bool _isEnabled;
        /// <summary>
        /// Set by Destroy and read by the timer callback, which stops repeating once this is true.
        /// </summary>
        private bool _destroyed;
        private DelegateCommand _IngresarCommand;

        public List<string> ListaProductos
        {
            get => _ListaProductos;
            set => SetProperty(ref _ListaProductos, value);
        }

        public List<Producto> ListaP
        {
            get => _ListaP;
            set => SetProperty(ref _ListaP, value);
        }
        public string ProductoIngresado
        {
            get => _ProductoIngresado;
            set => SetProperty(ref _ProductoIngresado, value);
        }
        public string Codigo
        {
            get => _Codigo;
            set => SetProperty(ref _Codigo, value);
        }

        public string Imagen
        {
            get => _Imagen;
            set => SetProperty(ref _Imagen, value);
        }

        public int SelectIndex
        {
            get => _SelectIndex;
            set => SetProperty(ref _SelectIndex, value);
        }
        public int Cantidad
        {
            get => _Cantidad;
            set => SetProperty(ref _Cantidad, value);
        }

        public bool IsRunning
        {
            get => _isRunning;
            set => SetProperty(ref _isRunning, value);
        }
        public bool IsEnabled
        {
            get => _isEnabled;
            set => SetProperty(ref _isEnabled, value);
        }

        /// <summary>
        /// The command is created on first read and the same instance is returned after that.
        /// </summary>
        public DelegateCommand IngresarCommand => _IngresarCommand ?? (_IngresarCommand = new DelegateCommand(IngresarAsync));

        public IngresoViewModel(INavigationService navigationService, IApiService apiService)
            : base(navigationService)
        {
            _navigationService = navigationService;
            _apiService = apiService;
            // Both calls are async void and are not awaited, so the constructor returns before the
            // list arrives. Until then, the poll sees a null ListaProductos and skips the tick.
            LoadProductosAsync();
            IsEnabled = true;
            IsRunning = false;
            SelectIndex = -1;
            ActualizarAsync();
        }

        /// <summary>
        /// Prism calls this when the page leaves the navigation stack. The poll stops at its next
        /// tick.
        /// </summary>
        public override void Destroy()
        {
            _destroyed = true;
        }

        /// <summary>
        /// Reads the "Url" resource for the connection check and "UrlAPI" as the API base. If the
        /// connection fails, it alerts and restores the busy flags. If the fetch fails, it also
        /// navigates back.
        /// </summary>
        public async void LoadProductosAsync()
        {
            IsEnabled = false;
            IsRunning = true;
            var url = Application.Current.Resources["Url"].ToString();
            var UrlApi = Application.Current.Resources["UrlAPI"].ToString();
            var connection = await _apiService.CheckConnectionAsync(url);
            if (!connection)
            {
                await Application.Current.MainPage.DisplayAlert("Error", "Revisa tú conexión a internet.", "Aceptar");
                IsEnabled = true;
                IsRunning = false;
                return;
            }
            // The request address is built from UrlApi plus the segments "/lanvenia", "/api" and
            // "/Productoes".
            var response = await _apiService.GetList<Producto>(UrlApi, "/lanvenia", "/api", "/Productoes");
            if (!response.IsSuccess)
            {
                await Application.Current.MainPage.DisplayAlert("Error", "Problema al consultar registros", "Aceptar");
                IsEnabled = true;
                IsRunning = false;
                await _navigationService.GoBackAsync();
                return;
            }
            ListaP = (List<Producto>)response.Result;
            // Projecting Nombre in ListaP order keeps ListaProductos[i] equal to ListaP[i].Nombre.
            ListaProductos = new List<string>(ListaP.Select(p => p.Nombre));
        }

        /// <summary>
        /// Starts a 500 ms poll that runs until the page is destroyed. Each tick copies the
        /// selected product's name, code and image into the bound properties on the main thread.
        /// </summary>
        public async void ActualizarAsync()
        {
            // Task.Run only schedules the timer. The real work runs inside the timer callback, and
            // BeginInvokeOnMainThread sends it to the main thread, so the bound properties change
            // there.
            await Task.Run(() =>
            {
                Device.StartTimer(TimeSpan.FromMilliseconds(500), () =>
                {
                    Device.BeginInvokeOnMainThread(async () =>
                    {
                        await Task.Delay(10);
                        if (SelectIndex != -1)
                        {
                            if (ListaProductos == null)
                            {
                                return;
                            }
                            ProductoIngresado = ListaProductos[SelectIndex];
                            // The product is matched by name, not by index. If two products share
                            // a name, FirstOrDefault takes the first match in ListaP for both
                            // Codigo and Imagen. For example, with SelectIndex 2 the name at
                            // ListaProductos[2] is looked up, and that first match supplies both
                            // values.
                            var Resulta = ListaP.Where(p => p.Nombre == ProductoIngresado);
                            var C = Resulta.Select(c => c.Codigo.ToString());
                            Codigo = C.FirstOrDefault();
                            var I = Resulta.Select(c => c.ImagenCompleta.ToString());
                            Imagen = I.FirstOrDefault();
                        }
                    });

                    // The return value tells Device.StartTimer whether to schedule the next tick.
                    return !_destroyed; // runs again, or false to stop
                });
            }
            );
        }
        /// <summary>
        /// The checks run in this order: selection, code, quantity, then connection, then post.
        /// Each early exit alerts and restores IsEnabled and IsRunning first.
        /// </summary>
        public async void IngresarAsync()
        {
            IsEnabled = false;
            IsRunning = true;
            // With no selection, the poll never fills Codigo, so this check comes before the code
            // check.
            if (SelectIndex == -1)
            {
                await Application.Current.MainPage.DisplayAlert("Atención", "Seleccione un producto.", "Aceptar");
                IsEnabled = true;
                IsRunning = false;
                return;
            }
            if (string.IsNullOrEmpty(Codigo))
            {
                await Application.Current.MainPage.DisplayAlert("Atención", "No ahí codigo asignado.", "Aceptar");
                IsEnabled = true;
                IsRunning = false;
                return;
            }
            // Cantidad is an int, so its text is never empty. Only the test for zero or less can
            // reject.
            if (string.IsNullOrEmpty(Cantidad.ToString()) || Cantidad <= 0)
            {
                await Application.Current.MainPage.DisplayAlert("Error", "Ingresa una cantidad.", "Aceptar");
                IsEnabled = true;
                IsRunning = false;
                return;
            }

            // Settings.Owner holds the OwnerResponse JSON written by LoginViewModel after sign-in.
            // Here it is read back to get the responsible person's name.
            var ownerStr = Settings.Owner;
            var owner = JsonConvert.DeserializeObject<OwnerResponse>(ownerStr);
            // Responsable is FirstName and LastName joined by one space. FechaIngreso is the
            // current UTC time.
            ProductoTerminado ProductoTerminado = new ProductoTerminado
            {

                Cantidad = Cantidad,
                Codigo = Codigo,
                Responsable = owner.FirstName + " " + owner.LastName,
                Nombre = ProductoIngresado,
                FechaIngreso = DateTime.UtcNow.ToUniversalTime(),
            };

            var url = Application.Current.Resources["Url"].ToString();
            var UrlApi = Application.Current.Resources["UrlAPI"].ToString();

            var connection = await _apiService.CheckConnectionAsync(url);

            if (!connection)
            {
                await Application.Current.MainPage.DisplayAlert("Error", "Revisa tú conexión a internet.", "Aceptar");
                IsEnabled = true;
                IsRunning = false;
                return;
            }

            // The new record goes to UrlApi with "api" and "/ProductoTerminadoes".
            var response = await _apiService.Post(UrlApi, "api", "/ProductoTerminadoes", ProductoTerminado);

            if (!response.IsSuccess)
            {
                await Application.Current.MainPage.DisplayAlert("Error", "Problema al consultar registros", "Aceptar");
                IsEnabled = true;
                IsRunning = false;
                await _navigationService.GoBackAsync();
                return;
            }
            // This block is reached only when the post succeeded, because the failure branch above
            // returns.
            if (response.IsSuccess)
            {
                await Application.Current.MainPage.DisplayAlert("Ingreso", "Registro realizado.", "Aceptar");
                IsEnabled = true;
                IsRunning = false;
                // Setting SelectIndex back to -1 makes the poll stop copying name, code and image
                // into the form.
                SelectIndex = -1;
                Cantidad = 0;
                Codigo = string.Empty;
                await _navigationService.GoBackAsync();
            }
        }
    }
}
