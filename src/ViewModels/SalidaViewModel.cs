/*
 * Drives a Prism view model for a Xamarin.Forms screen that records an outgoing stock movement. On
 * construction it loads an inventory list for the logged-in owner's email and fills a picker with
 * the item names. Picking an item copies its code and unit into bound properties. A toggle prompts
 * for an extra gram or ml amount. The submit command validates the selection, code, quantity and
 * that extra amount, posts a SalidaPTAPP, then resets the form and navigates to the panel.
 * ActualizarAsync relies on ListaProductos and ProductosLista being filled in the same order, so
 * that a picker index points to the matching inventory record.
 */
using Newtonsoft.Json;
using Prism.Commands;
using Prism.Navigation;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel.DataAnnotations;
using System.Linq;
using System.Threading.Tasks;
using Lanvenia.Forms.Helpers;
using Lanvenia.Forms.Models;
using Lanvenia.Forms.Services;
using Xamarin.Forms;

namespace Lanvenia.Forms.ViewModels
{
    /// <summary>
    /// Hace la logica de salida de producto terminado.
    /// </summary>
    public class SalidaViewModel:ViewModelBase
    {
        /// <summary>
        /// Used to go back after a failed request and to navigate to the panel after a successful
        /// post.
        /// </summary>
        private readonly INavigationService _navigationService;
        private readonly IApiService _apiService;

        #region Propiedades Privadas

        /// <summary>
        /// Names shown in the picker, projected from ProductosLista in the same order, so
        /// SelectIndex addresses both lists by position.
        /// </summary>
        private List<string> _ListaProductos;
        private List<Producto> _ListaP;
        /// <summary>
        /// Full inventory records returned by the API; ActualizarAsync searches them by name to
        /// fill Codigo and UnidadMedida.
        /// </summary>
        private ObservableCollection<InventarioPt> _ProductosLista;
        private string _UnidadMedida;
        private string _ProductoIngresado;

        /// <summary>
        /// A value of -1 means nothing is selected; it is set in the constructor and after a
        /// successful post, and IngresarAsync rejects it.
        /// </summary>
        private int _SelectIndex;
        private int _Cantidad;
        private string _Codigo;

        private bool _isRunning;

        private bool _IsGramosEnable;

        private bool _isEnabled;
        private SalidaPTAPP _IngresoPTAPP { get; set; }
        #endregion

        #region Publicas
        private DelegateCommand _IngresarCommand;
        private DelegateCommand _IsToogleCommand;
        private DelegateCommand _PikerProductoCommand;

        private bool _isVisible; 
        private bool _isVisibleImagen;
        private bool _retorno { get; set; }
        /// <summary>
        /// Extra grams or ml added to Cantidad as thousandths; 1000 means no usable value was
        /// entered and 0 means the toggle is off (also the default).
        /// </summary>
        private float _Gramosoml { get; set; }

        /// <summary>
        /// Propidad publica para lista de productos visible en picker.
        /// </summary>
        public List<string> ListaProductos
        {
            get { return _ListaProductos; }
            set { SetProperty(ref _ListaProductos, value); }
        }

        /// <summary>
        /// Lista de productos.
        /// </summary>
        public List<Producto> ListaP
        {
            get { return _ListaP; }
            set { SetProperty(ref _ListaP, value); }
        }

        /// <summary>
        /// Producto de salida seleccionado
        /// </summary>
        public string ProductoIngresado
        {
            get { return _ProductoIngresado; }
            set { SetProperty(ref _ProductoIngresado, value); }
        }

        /// <summary>
        /// Unidad de medida del producto seleccionado.
        /// </summary>
        public string UnidadMedida
        {
            get { return _UnidadMedida; }
            set { SetProperty(ref _UnidadMedida, value); }
        }

        /// <summary>
        /// Codigo del producto seleccionado
        /// </summary>
        public string Codigo
        { 
            get { return _Codigo; }
            set { SetProperty(ref _Codigo, value); } 
        }

        /// <summary>
        /// Indice de productos del piker
        /// </summary>
        public int SelectIndex
        {
            get { return _SelectIndex; }
            set { SetProperty(ref _SelectIndex, value); }
        }

        /// <summary>
        /// Cantidad de productos de salida
        /// </summary>
        public int Cantidad 
        {
            get { return _Cantidad; }
            set { SetProperty(ref _Cantidad, value); } 
        }

        /// <summary>
        /// Activitiy Indicator
        /// </summary>
        public bool IsRunning
        {
            get { return _isRunning; }
            set { SetProperty(ref _isRunning, value); }
        }

        /// <summary>
        /// Activa los controles
        /// </summary>
        public bool IsEnabled
        {
            get { return _isEnabled; }
            set { SetProperty(ref _isEnabled, value); }
        }

        /// <summary>
        /// Activa los Gramos o ml
        /// </summary>
        public bool IsGramosEnable
        {
            get { return _IsGramosEnable; }
            set { SetProperty(ref _IsGramosEnable, value); }
        }

        /// <summary>
        /// Visible
        /// </summary>
        public bool IsVisible
        {
            get { return _isVisible; }
            set { SetProperty(ref _isVisible, value); }
        }

        /// <summary>
        /// Visible Imagen
        /// </summary>
        public bool IsVisibleImagen
        {
            get { return _isVisibleImagen; }
            set { SetProperty(ref _isVisibleImagen, value); }
        }

        /// <summary>
        /// Lista de inventario de materia prima
        /// </summary>
        public ObservableCollection<InventarioPt> ProductosLista
        {
            get { return _ProductosLista; }
            set { SetProperty(ref _ProductosLista, value); }
        }

        #endregion
        /// <summary>
        /// Selector de productos del piker
        /// </summary>
        public DelegateCommand PikerProductoCommand => _PikerProductoCommand ?? (_PikerProductoCommand = new DelegateCommand(ActualizarAsync));
        /// <summary>
        /// Activa los gramos o ml
        /// </summary>
        public DelegateCommand IsToogleCommand => _IsToogleCommand ?? (_IsToogleCommand = new DelegateCommand(Gramosproducto));
        /// <summary>
        /// Boton de ingreso de producto terminado
        /// </summary>
        public DelegateCommand IngresarCommand => _IngresarCommand ?? (_IngresarCommand = new DelegateCommand(IngresarAsync));

        /// <summary>
        /// Constructor de la clase SalidaViewModel.
        /// </summary>
        /// <param name="navigationService">navigation service</param>
        /// <param name="apiService">Api service</param>
        public SalidaViewModel(INavigationService navigationService, IApiService apiService) : base(navigationService)
        {
            _navigationService = navigationService;
            _apiService = apiService;

            // Starts empty so bindings have a collection before the asynchronous load replaces it.
            ProductosLista = new ObservableCollection<InventarioPt>();

            // Fire-and-forget async void call, so the constructor continues with the assignments
            // below before any data has arrived.
            LoadProductosAsync();
            IsVisible = true;
            IsVisibleImagen = false;
            IsEnabled = true;
            IsRunning = false;
               
            _retorno = false;
            // Starts with no selection, so IngresarAsync refuses to submit until the user picks an
            // item.
            SelectIndex = -1;
            IsGramosEnable = false;
        }

        /// <summary>
        /// Carga lista de productos de inventario pt
        /// </summary>
        public async void LoadProductosAsync()
        {
            IsRunning = true;
            // Settings.Owner holds the logged-in owner as JSON; its email selects whose inventory
            // is requested.
            var owner = JsonConvert.DeserializeObject<OwnerResponse>(Settings.Owner);
            string email = owner.Email;

            // The Task.Run body only queues a main-thread callback, so the await finishes once the
            // callback is queued, not when loading ends; the service calls and property updates
            // run on the main thread.
            await Task.Run(() =>
            {

                Device.BeginInvokeOnMainThread(async () =>
                {
                    string url = App.Current.Resources["Url"].ToString();
                    string UrlApi = App.Current.Resources["UrlAPI"].ToString();

                    // Connectivity is checked against the Url resource, while the data request
                    // uses UrlAPI.
                    if (!await _apiService.CheckConnectionAsync(url))
                    {
                        await App.Current.MainPage.DisplayAlert("Error", "Revisa tú conexión a internet.", "Aceptar");
                        IsRunning = false;
                        return;
                    }

                    var response2 = await _apiService.GetListInventarioMateriaPrima<InventarioPt>(UrlApi, "api", "/MateriaPrimas/GetListInventarioMateriaPrima", email);

                    if (!response2.IsSuccess)
                    {
                        await App.Current.MainPage.DisplayAlert("Error", "Problema al consultar registros", "Aceptar");
                        IsRunning = false;
                        // A failed query leaves the screen instead of showing an empty picker.
                        await _navigationService.GoBackAsync();
                        return;
                    }

                    // The cast assumes Result holds a List<InventarioPt>; any other type throws
                    // InvalidCastException.
                    var myProductosLista = (List<InventarioPt>)response2.Result;
                    ProductosLista = new ObservableCollection<InventarioPt>(myProductosLista);
                    // Same order as ProductosLista, which the index lookup in ActualizarAsync
                    // depends on.
                    ListaProductos = ProductosLista.Select(n => n.Nombre).ToList();

                    IsRunning = false;
                }); 

            });
        }

        /// <summary>
        /// Lógica de ingreso de producto terminado
        /// </summary>
        public async void IngresarAsync()
        {
            // Controls are disabled before the first await so the command cannot be triggered
            // twice; every early return below enables them again.
            IsEnabled = false;
            IsRunning = true;

            #region Validaciones
            if (SelectIndex == -1)
            {
                await App.Current.MainPage.DisplayAlert("Atención Ⓟ", "Ingrese algun producto.", "Aceptar");
                IsEnabled = true;
                IsRunning = false;
                return;
            }
            // Codigo is only filled by ActualizarAsync when an item is picked.
            if (string.IsNullOrEmpty(Codigo))
            {
                await App.Current.MainPage.DisplayAlert("Atencion Ⓟ", "No se asigno un codigo.", "Aceptar");
                IsEnabled = true;
                IsRunning = false;
                return;
            }
            // A quantity of zero or less is rejected.
            if (string.IsNullOrEmpty(Cantidad.ToString()) || Cantidad <= 0)
            {
                await App.Current.MainPage.DisplayAlert("AtencionⓅ", "Ingrese una cantidad.", "Aceptar");
                IsEnabled = true;
                IsRunning = false;
                return;
            }
            // 1000 is the value Gramosproducto stores after a cancelled, empty or unparseable
            // prompt. For example, typing "abc" stores 1000, so the submission is rejected and the
            // toggle is switched off. A typed 1000 is treated the same way.
            if ((IsGramosEnable == true && _Gramosoml == 1000) || string.IsNullOrEmpty(_Gramosoml.ToString()) )
            {
                await App.Current.MainPage.DisplayAlert("AtencionⓅ", "Si está activo gramos o ml por favor asigne un valor.", "Aceptar");
                IsEnabled = true;
                IsRunning = false;
                IsGramosEnable = false;
                return;
            }

            // The owner is read again to get the email and the responsible person's full name for
            // the record.
            var p1 = JsonConvert.DeserializeObject<OwnerResponse>(Settings.Owner);
            string email = p1.Email;
            #endregion

            #region SalidaPt
            // Cantidad combines whole units with grams or ml as thousandths: Cantidad 2 and
            // _Gramosoml 250 send 2.25, while _Gramosoml 0 sends 2.
            var SalidaPT = new SalidaPTAPP {
                Cantidad = Cantidad + (float)_Gramosoml / 1000,
                Email = email,
                Codigo = Codigo,
                Responsable = p1.FirstName + " " + p1.LastName,
                Retorno = false,
                Tipo = "Materia Prima"
            };

            
            #endregion

            #region Consultas API
            string url = App.Current.Resources["Url"].ToString();
            string UrlApi = App.Current.Resources["UrlAPI"].ToString();

            // Connectivity is checked again right before posting, because the load may have
            // happened long before.
            if (!await _apiService.CheckConnectionAsync(url))
            {
                await App.Current.MainPage.DisplayAlert("Error", "Revisa tú conexión a internet.", "Aceptar");
                IsEnabled = true;
                IsRunning = false;
                return;
            }


            var response = await _apiService.Post<SalidaPTAPP>(UrlApi, "api", "/Salidas/PostSalidaPT", SalidaPT);

            if (!response.IsSuccess)
            {
                await App.Current.MainPage.DisplayAlert("Error", "Problema al consultar registros", "Aceptar");
                IsEnabled = true;
                IsRunning = false;
                // After a failed post the user is taken back, and the entered data is not kept on
                // this screen.
                await _navigationService.GoBackAsync();
                return;
            }

            if (response.IsSuccess)
            {
                // Shows the message returned by the server.
                await App.Current.MainPage.DisplayAlert("Ingreso", response.Message, "Aceptar");
                IsEnabled = true;
                IsRunning = false;
                // Clears the form fields so a later visit starts without a selection.
                SelectIndex = -1;
                Cantidad = 0;            
                Codigo = string.Empty;
                IsGramosEnable = false;
                // The leading slash makes this an absolute Prism navigation, which replaces the
                // navigation stack with the panel page.
                await _navigationService.NavigateAsync("/PanelControl");
            }
            #endregion
        }

        /// <summary>
        /// Boton de gramos
        /// </summary>
        public async void Gramosproducto() 
        {
            // Reads the toggle's current state to decide whether to ask for an amount or to clear
            // it.
            if (IsGramosEnable == true)
            {
                // DisplayPromptAsync returns null when the user taps Cancel.
                string Gramosoml = await App.Current.MainPage.DisplayPromptAsync("Atención", "Ingrese una cantidad(ml o g).", "OK", "Cancel");

                if (Gramosoml == null || string.IsNullOrEmpty(Gramosoml))
                {
                    // Stores the no-value marker that IngresarAsync checks while the toggle is on.
                    _Gramosoml = 1000;
                    return;
                }

                float valor;
                // Parsing uses the current culture. For example, "250" stores 250, and a failed
                // parse falls back to the 1000 marker.
                _Gramosoml = float.TryParse(Gramosoml, out valor) ? valor : 1000;
                return;
            }

            if (IsGramosEnable == false)
            {
                // Turning the toggle off clears the extra amount, so the next post sends whole
                // units only.
                _Gramosoml = 0;
                return;
            }
            return;
        }

        /// <summary>
        /// Actualizar producto picker
        /// </summary>
        public async void ActualizarAsync()
        {
            // Skips the lookup when the picker is reset to -1, for example after a successful
            // post.
            if (SelectIndex != -1)
            {
                // The list stays null until LoadProductosAsync finishes, so a selection made
                // earlier is ignored.
                if (ListaProductos == null)
                {
                    return;
                }

                // The index is valid for ListaProductos because the picker is bound to that same
                // list.
                ProductoIngresado = ListaProductos[SelectIndex];

                // Matches by name, so if two records share a name, FirstOrDefault below takes the
                // code and unit of the first one.
                var productos = ProductosLista.Where(p => p.Nombre == ProductoIngresado);
                var tc = productos.Select(c => c.Codigo.ToString());
                // FirstOrDefault yields null when no record matches, which makes IngresarAsync
                // reject the submission as having no code.
                Codigo = tc.FirstOrDefault();
                var um = productos.Select(c=> c.UnidadMedida.ToString());
                UnidadMedida = um.FirstOrDefault();   
            }
        }

    }
}
