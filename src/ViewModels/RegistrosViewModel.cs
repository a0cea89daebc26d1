/*
 * Lets the user choose, through two successive action sheets, between finished-product and
 * raw-material records and between outgoing and incoming ones, then posts a query to the
 * "/Registros/PostRegistros" endpoint. The query is built from the stored owner's email, the
 * FechaIngreso date and a search-type code. Each of the four branches runs the same sequence: show
 * the busy indicator, read base URLs from application resources, check connectivity, post the
 * query, and on success wrap the returned list in an observable collection. One visibility flag is
 * then switched on so the page shows the matching list. Failures show an alert and reset the busy
 * flag, and a failed post also navigates back.
 */
using Newtonsoft.Json;
using Prism.Commands;
using Prism.Navigation;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using Lanvenia.Forms.Helpers;
using Lanvenia.Forms.Models;
using Lanvenia.Forms.Services;
using Xamarin.Forms;
using Lanvenia.Forms.Views;

namespace Lanvenia.Forms.ViewModels
{
    /// <summary>
    /// View model for the records page; its state changes only through TipodeBCommand and the
    /// bindable properties.
    /// </summary>
    public class RegistrosViewModel : ViewModelBase
    {
        #region Atributos
        /// <summary>
        /// Used to go back to the previous page when a records query fails.
        /// </summary>
        private readonly INavigationService _navigationService;
        /// <summary>
        /// Performs the connectivity check and the three kinds of records post used by the command.
        /// </summary>
        private readonly IApiService _apiService;
        /// <summary>
        /// Filled by both "Salida" branches, so finished-product and raw-material outgoing records
        /// share this one collection.
        /// </summary>
        private ObservableCollection<SalidaPTAPP> _RegistroSalida;
        private ObservableCollection<ProductoTerminado> _ProductoTerminadoRE;
        /// <summary>
        /// Filled only by the raw-material "Entrada" branch.
        /// </summary>
        private ObservableCollection<MateriaPrima> _MateriaPrimaRegistrosEntrada;
        private DateTime _FechadelDia;
        /// <summary>
        /// Sent as the query date; the constructor does not set it, so it keeps default(DateTime)
        /// until something else assigns it.
        /// </summary>
        private DateTime _FechaIngreso;
        /// <summary>
        /// Each successful query leaves exactly one of these three flags true, so only the list
        /// filled last is shown.
        /// </summary>
        private bool _IsVisibleSalidas;
        private bool _IsVisiblePTerminado;
        private bool _IsVisiblemt;
        /// <summary>
        /// Raised at the start of each query branch and cleared on every exit path, whether
        /// success, no connection or failed post.
        /// </summary>
        private bool _isRunning;
        private bool _isEnabled;
        /// <summary>
        /// Created lazily by the TipodeBCommand getter and reused afterwards.
        /// </summary>
        private DelegateCommand _TipodeBCommand;
        #endregion
        #region Propiedades
        public ObservableCollection<SalidaPTAPP> RegistroSalida
        {
            get => _RegistroSalida;
            set => SetProperty(ref _RegistroSalida, value);
        }
        public ObservableCollection<ProductoTerminado> ProductoTerminadoRE
        {
            get => _ProductoTerminadoRE;
            set => SetProperty(ref _ProductoTerminadoRE, value);
        }
        public ObservableCollection<MateriaPrima> MateriaPrimaRegistrosEntrada
        {
            get => _MateriaPrimaRegistrosEntrada;
            set => SetProperty(ref _MateriaPrimaRegistrosEntrada, value);
        }
        /// <summary>
        /// Bindable busy indicator; every change raises a property-changed notification through
        /// SetProperty.
        /// </summary>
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
        /// True after an outgoing-records query, for either product type.
        /// </summary>
        public bool IsVisibleSalidas
        {
            get => _IsVisibleSalidas;
            set => SetProperty(ref _IsVisibleSalidas, value);
        }
        public bool IsVisiblePTerminado
        {
            get => _IsVisiblePTerminado;
            set => SetProperty(ref _IsVisiblePTerminado, value);
        }
        public bool IsVisiblemt
        {
            get => _IsVisiblemt;
            set => SetProperty(ref _IsVisiblemt, value);
        }
        /// <summary>
        /// Set to the device's current local time at construction; the query itself sends
        /// FechaIngreso, not this value.
        /// </summary>
        public DateTime FechadelDia
        {
            get => _FechadelDia;
            set => SetProperty(ref _FechadelDia, value);
        }
        public DateTime FechaIngreso
        {
            get => _FechaIngreso;
            set => SetProperty(ref _FechaIngreso, value);
        }
        #endregion
        #region Constructores
        /// <summary>
        /// Starts with all result lists hidden, no busy indicator and the page enabled.
        /// </summary>
        public RegistrosViewModel(INavigationService navigationService, IApiService apiService):base(navigationService)
        {
            _navigationService = navigationService;
            _apiService = apiService;
            FechadelDia = DateTime.Now;
            IsEnabled = true;
            IsRunning = false;
            IsVisiblemt = false;
            IsVisiblePTerminado = false;
            IsVisibleSalidas = false;       
        }


        #endregion

        #region Comandos
        /// <summary>
        /// Null-coalescing assignment builds the command on first access and returns the cached
        /// instance afterwards.
        /// </summary>
        public DelegateCommand TipodeBCommand => _TipodeBCommand ?? (_TipodeBCommand = new DelegateCommand(TipodeBCommandAsync));
        /// <summary>
        /// async void handler invoked by the command; the awaits keep the UI responsive while the
        /// dialogs and network calls run.
        /// </summary>
        public async void TipodeBCommandAsync()
        {
            // The last two arguments are the selectable options; the string comparisons below must
            // match these texts exactly, including their spelling.
            var action = await App.Current.MainPage.DisplayActionSheet("Tipo de Busqueda:", "Cancelar", null, "Registro Producto Termiando", "Registro Materia Prima");
            // A null or empty choice only shows a warning. Any other text matching neither option
            // below ends the method without a query.
            if (string.IsNullOrEmpty(action))
            {
                await App.Current.MainPage.DisplayAlert("Atención", "Seleccione algún tipo de busqueda.", "Aceptar");
            }
            else
            {
                if (action == "Registro Producto Termiando")
                {
                    // Cancelling this second sheet matches neither "Salida" nor "Entrada", so
                    // nothing is queried.
                    var actiontipo = await Application.Current.MainPage.DisplayActionSheet("Tipo de registro:", "Cancelar", null, "Salida", "Entrada");
                    if (actiontipo == "Salida")
                    {
                        IsRunning = true;
                        // Search-type code that tells the endpoint which record set to return.
                        string T = "RBPTS";
                        // Settings.Owner holds the signed-in owner as JSON; only its Email is sent
                        // with the query.
                        var Email = JsonConvert.DeserializeObject<OwnerResponse>(Settings.Owner);
                        var Emailo = Email.Email;
                        // Url is used only for the connectivity check, while the post goes to the
                        // "UrlAPI" resource.
                        string Url = Application.Current.Resources["Url"].ToString();
                        var urlAPI = (Application.Current.Resources["UrlAPI"]).ToString();
                        var connection = await _apiService.CheckConnectionAsync(Url);
                        // Without a connection the method returns before any post, leaving the
                        // previously shown list and flags unchanged.
                        if (!connection)
                        {
                            await App.Current.MainPage.DisplayAlert("Error", "Revisa tú conexión a internet.", "Aceptar");
                            IsEnabled = true;
                            IsRunning = false;
                            return;
                        }
                        var Consulta = new RegistroConsulta
                        {
                            Email = Emailo,
                            FechaIngreso = FechaIngreso,
                            TipodeBusqueda = T
                        };
                        // The generic post returns a response whose Result is cast to a
                        // SalidaPTAPP list below.
                        var response = await _apiService.PostRegistros(urlAPI, "api", "/Registros/PostRegistros", Consulta);
                        if (!response.IsSuccess)
                        {
                            await App.Current.MainPage.DisplayAlert("Error", "Problema al consultar registros", "Aceptar");
                            IsEnabled = true;
                            IsRunning = false;
                            // After a failed query the page is left entirely by navigating back.
                            await _navigationService.GoBackAsync();
                            return;

                        }
                        // The direct cast throws if Result holds another type or is null.
                        var SalidaRegistros = (List<SalidaPTAPP>)response.Result;
                        RegistroSalida = new ObservableCollection<SalidaPTAPP>(SalidaRegistros);
                        IsRunning = false;
                        // Hides the other two lists so only the outgoing list is visible.
                        IsVisiblemt = false;
                        IsVisiblePTerminado = false;
                        IsVisibleSalidas = true;
                    }
                    else if (actiontipo == "Entrada")
                    {
                        // Here urlAPI holds the search-type code and urlchek holds the API base
                        // address, the reverse of how the Salida branches use these names.
                        string urlAPI = "RBPTE";
                        IsRunning = true;
                        var Email = JsonConvert.DeserializeObject<OwnerResponse>(Settings.Owner);
                        var Emailo = Email.Email;
                        string Url = Application.Current.Resources["Url"].ToString();
                        string urlchek = (Application.Current.Resources["UrlAPI"]).ToString();
                        var connection = await _apiService.CheckConnectionAsync(Url);
                        if (!connection)
                        {
                            await App.Current.MainPage.DisplayAlert("Error", "Revisa tú conexión a internet.", "Aceptar");
                            IsEnabled = true;
                            IsRunning = false;
                            return;
                        }
                        var Consulta = new RegistroConsulta
                        {
                            Email = Emailo,
                            FechaIngreso = FechaIngreso,
                            TipodeBusqueda = urlAPI
                        };
                        // Uses a dedicated post method whose Result is cast to a ProductoTerminado
                        // list, unlike the generic PostRegistros used for outgoing records.
                        var response = await _apiService.PostRegistrosEntradaProductoterminado
                            (urlchek, "api", "/Registros/PostRegistros", Consulta);
                        if (!response.IsSuccess)
                        {
                            await App.Current.MainPage.DisplayAlert("Error", "Problema al consultar registros", "Aceptar");
                            IsEnabled = true;
                            IsRunning = false;
                            await _navigationService.GoBackAsync();
                            return;

                        }
                        // A new collection replaces the old one instead of being filled in place,
                        // so the setter raises a single change notification for the binding.
                        var PTERegistros = (List<ProductoTerminado>)response.Result;
                        ProductoTerminadoRE = new ObservableCollection<ProductoTerminado>(PTERegistros);
                        IsRunning = false;
                        IsVisiblemt = false;
                        IsVisiblePTerminado = true;
                        IsVisibleSalidas = false;
                    }
                }
                else if (action == "Registro Materia Prima")
                {
                    // The same second choice as for finished products, now selecting which
                    // raw-material records to query.
                    var actiontipo = await Application.Current.MainPage.DisplayActionSheet("Tipo de registro:", "Cancelar", null, "Salida", "Entrada");

                    // Apart from its search code, this branch matches the finished-product
                    // "Salida" branch and fills the same RegistroSalida collection.
                    if (actiontipo == "Salida")
                    {
                        IsRunning = true;
                        string T = "RBMTS";
                        var Email = JsonConvert.DeserializeObject<OwnerResponse>(Settings.Owner);
                        var Emailo = Email.Email;
                        string Url = Application.Current.Resources["Url"].ToString();
                        var urlAPI = (Application.Current.Resources["UrlAPI"]).ToString();
                        var connection = await _apiService.CheckConnectionAsync(Url);
                        if (!connection)
                        {
                            await App.Current.MainPage.DisplayAlert("Error", "Revisa tú conexión a internet.", "Aceptar");
                            IsEnabled = true;
                            IsRunning = false;
                            return;
                        }
                        var Consulta = new RegistroConsulta
                        {
                            Email = Emailo,
                            FechaIngreso = FechaIngreso,
                            TipodeBusqueda = T
                        };
                        // Uses the same generic post as the finished-product outgoing query; only
                        // the TipodeBusqueda code differs.
                        var response = await _apiService.PostRegistros(urlAPI, "api", "/Registros/PostRegistros", Consulta);
                        if (!response.IsSuccess)
                        {
                            await App.Current.MainPage.DisplayAlert("Error", "Problema al consultar registros", "Aceptar");
                            IsEnabled = true;
                            IsRunning = false;
                            await _navigationService.GoBackAsync();
                            return;

                        }
                        // Outgoing raw-material records are read as SalidaPTAPP items, the same
                        // type as outgoing finished products.
                        var SalidaRegistros =(List<SalidaPTAPP>) response.Result;
                        RegistroSalida = new ObservableCollection<SalidaPTAPP>(SalidaRegistros);
                        IsRunning = false;
                        IsVisiblemt = false;
                        IsVisiblePTerminado = false;
                        IsVisibleSalidas = true;
                    }
                    else if (actiontipo == "Entrada")
                    {
                        IsRunning = true;
                        // As in the other "Entrada" branch, urlAPI carries the search code and
                        // urlchek carries the base address.
                        string urlAPI = "RBMTE";
                        var Email = JsonConvert.DeserializeObject<OwnerResponse>(Settings.Owner);
                        var Emailo = Email.Email;
                        string Url = Application.Current.Resources["Url"].ToString();
                        string urlchek = (Application.Current.Resources["UrlAPI"]).ToString();
                        var connection = await _apiService.CheckConnectionAsync(Url);
                        if (!connection)
                        {
                            await App.Current.MainPage.DisplayAlert("Error", "Revisa tú conexión a internet.", "Aceptar");
                            IsEnabled = true;
                            IsRunning = false;
                            return;
                        }
                        var Consulta = new RegistroConsulta
                        {
                            Email = Emailo,
                            FechaIngreso = FechaIngreso,
                            TipodeBusqueda = urlAPI
                        };
                        // Dedicated post method for incoming raw material; its Result is cast to a
                        // MateriaPrima list.
                        var response = await _apiService.PostRegistrosEntradamteriaprima
                            (urlchek, "api", "/Registros/PostRegistros", Consulta);
                        if (!response.IsSuccess)
                        {
                            await App.Current.MainPage.DisplayAlert("Error", "Problema al consultar registros", "Aceptar");
                            IsEnabled = true;
                            IsRunning = false;
                            await _navigationService.GoBackAsync();
                            return;

                        }
                        // The direct cast throws if the service returns a different type or null
                        // in Result.
                        var MPRegistros = (List<MateriaPrima>)response.Result;
                        MateriaPrimaRegistrosEntrada = new ObservableCollection<MateriaPrima>(MPRegistros);
                        IsRunning = false;
                        // The only branch that shows the raw-material list; the other two lists
                        // are hidden.
                        IsVisiblemt = true;
                        IsVisiblePTerminado = false;
                        IsVisibleSalidas = false;
                    }
                }
            }
        }
        #endregion
    }
}
