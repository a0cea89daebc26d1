/*
 * Records a finished-product exit. On construction it loads the owner's finished-product inventory
 * from the API. The user picks a product, which fills Codigo, enters a quantity, optionally
 * attaches a photo and can turn on a return with a loss percentage, and then the record is posted.
 * The view's commands drive this through ActualizarAsync, FotoAsync, Retornamosproducto and
 * IngresarAsync. Those methods share state: SelectIndex indexes ListaProductos, _file carries the
 * photo into the submission, and _porcentaje carries the prompt's value into the submission.
 * IsEnabled and IsRunning mark the form busy while a submission runs.
 */
using Newtonsoft.Json;
using Plugin.Media;
using Prism.Commands;
using Prism.Mvvm;
using Prism.Navigation;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using Lanvenia.Forms.Helpers;
using Lanvenia.Forms.Models;
using Lanvenia.Forms.Services;
using Xamarin.Forms;

namespace Lanvenia.Forms.ViewModels
{
    public class VentaViewModel : ViewModelBase
    {

        private readonly INavigationService _navigationService;
        private readonly IApiService _apiService;

        private SalidaPTAPP _IngresoPTAPP { get; set; }
        /// <summary>
        /// Photo taken or picked in FotoAsync. It is null when there is none or the choice was
        /// cancelled, and IngresarAsync reads it into the posted image bytes.
        /// </summary>
        private Plugin.Media.Abstractions.MediaFile _file;

        /// <summary>
        /// Product names built in the same order as ProductosLista, so a picker index points at the
        /// same product in both lists.
        /// </summary>
        private List<string> _ListaProductos;
        private List<Producto> _ListaP;

        private ImageSource imageSource;

        /// <summary>
        /// Holds the last stream opened by the preview's image factory in FotoAsync.
        /// </summary>
        private Stream _imagenen_Memoria { get; set; }

        private ObservableCollection<InventarioPt> _ProductosLista;
        private string _ProductoIngresado;
        /// <summary>
        /// -1 means no product is selected. This is the value set in the constructor and after a
        /// successful submission.
        /// </summary>
        private int _SelectIndex;
        private int _Cantidad;
        private string _Codigo;

        private bool _isRunning;
        private bool _IsRetornoEnable;
        private bool _isEnabled;

        private DelegateCommand _commandCamara;
        private DelegateCommand _IngresarCommand;
        private DelegateCommand _IsToogleCommand;
        private DelegateCommand _PikerProductoCommand;

        private bool _retorno { get; set; }
        /// <summary>
        /// Loss percentage. It is 0 when the return switch is turned off, and Retornamosproducto
        /// stores 1000 as a marker for missing or non-numeric input.
        /// </summary>
        private double _porcentaje { get; set; }


        /// <summary>
        /// IsVisible and IsVisibleImagen are swapped by FotoAsync once a photo exists, so the image
        /// preview replaces the element bound to IsVisible.
        /// </summary>
        private bool _isVisible;
        private bool _isVisibleImagen;

        /// <summary>
        /// Preview of the chosen photo, set only when FotoAsync gets a file.
        /// </summary>
        public ImageSource ImageSource
        {
            set
            {
                SetProperty(ref imageSource, value);
            }
            get
            {
                return imageSource;
            }
        }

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
            get
            {
                return _isEnabled;
            }
            set
            {
                SetProperty(ref _isEnabled, value);
            }
        }
        public bool IsRetornoEnable
        {
            get
            {
                return _IsRetornoEnable;
            }
            set
            {
                SetProperty(ref _IsRetornoEnable, value);
            }
        }

        public bool IsVisible
        {
            get
            {
                return _isVisible;
            }
            set
            {
                SetProperty(ref _isVisible, value);
            }
        }
        public bool IsVisibleImagen
        {
            get
            {
                return _isVisibleImagen;
            }
            set
            {
                SetProperty(ref _isVisibleImagen, value);
            }
        }



        /// <summary>
        /// Full inventory records from the API. After loading, the collection is replaced as a
        /// whole rather than edited item by item.
        /// </summary>
        public ObservableCollection<InventarioPt> ProductosLista
        {
            get => _ProductosLista;
            set => SetProperty(ref _ProductosLista, value);
        }


        /// <summary>
        /// Each command is created on first access and then reused by every later get.
        /// </summary>
        public DelegateCommand PikerProductoCommand
        {
            get
            {
                return _PikerProductoCommand ?? (_PikerProductoCommand = new DelegateCommand(ActualizarAsync));
            }
        }

        public DelegateCommand IsToogleCommand
        {
            get
            {
                return _IsToogleCommand ?? (_IsToogleCommand = new DelegateCommand(Retornamosproducto));
            }
        }

        public DelegateCommand CommandCamara
        {
            get
            {
                return _commandCamara ?? (_commandCamara = new DelegateCommand(FotoAsync));
            }
        }

        public DelegateCommand IngresarCommand
        {
            get
            {
                return _IngresarCommand ?? (_IngresarCommand = new DelegateCommand(IngresarAsync));
            }
        }


        /// <summary>
        /// LoadProductosAsync is async void, so it returns here at its first await. The defaults
        /// below are therefore assigned while the product list is still loading.
        /// </summary>
        public VentaViewModel(
            INavigationService navigationService,
            IApiService apiService)
            : base(navigationService)
        {
            _navigationService = navigationService;
            _apiService = apiService;

            ProductosLista = new ObservableCollection<InventarioPt>();
            LoadProductosAsync();
            IsVisible = true;
            IsVisibleImagen = false;
            IsEnabled = true;
            IsRunning = false;
            _retorno = false;
            SelectIndex = -1;
            IsRetornoEnable = false;
        }


        /// <summary>
        /// Validates the form in a fixed order: product, code, quantity, then the return
        /// percentage. It then checks connectivity, builds a SalidaPTAPP and posts it. Each return
        /// path restores IsEnabled and IsRunning.
        /// </summary>
        public async void IngresarAsync()
        {
            IsEnabled = false;
            IsRunning = true;

            // -1 means nothing has been picked in the product picker.
            if (SelectIndex == -1)
            {
                await App.Current.MainPage.DisplayAlert("Atención Ⓟ", "Ingrese algun producto.", "Aceptar");
                IsEnabled = true;
                IsRunning = false;
                return;
            }

            // Codigo is filled by ActualizarAsync from the picked product, so an empty code means
            // the lookup found nothing.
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


            // && binds tighter than ||. 1000 is the marker Retornamosproducto stores when the
            // percentage prompt is cancelled, left empty or not a number. This branch also turns
            // the return switch off.
            if (IsRetornoEnable && _porcentaje == 1000 || string.IsNullOrEmpty(_porcentaje.ToString()))
            {
                await App.Current.MainPage.DisplayAlert("AtencionⓅ", "Si está activo el retorno por favor asigne un porcentaje de perdida.", "Aceptar");
                IsEnabled = true;
                IsRunning = false;
                IsRetornoEnable = false;
                return;
            }

            var Url = App.Current.Resources["UrlAPI"].ToString();

            // Settings.Owner holds the owner as JSON. Its email and full name go into the posted
            // record.
            var myOwner = JsonConvert.DeserializeObject<OwnerResponse>(Settings.Owner);
            var email = myOwner.Email;

            // Stays null when no photo was chosen; otherwise the file's stream is read fully into
            // bytes.
            byte[] imageData = null;
            if (_file != null)
            {
                imageData = FileHelper.ReadFully(_file.GetStream());
            }

            // Porcentajedeperdida is sent whatever the switch state, and is 0 when the switch was
            // turned off. Tipo is always the same fixed text.
            SalidaPTAPP SalidaPT = new SalidaPTAPP
            {
                Cantidad = Cantidad,
                Email = email,
                Codigo = Codigo,
                ImageArray = imageData,
                Porcentajedeperdida = _porcentaje,
                Responsable = myOwner.FirstName + " " + myOwner.LastName,
                Retorno = IsRetornoEnable,
                Tipo = "Producto Terminado"
            };

            var Revision = App.Current.Resources["Url"].ToString();
            var UrlApi = App.Current.Resources["UrlAPI"].ToString();

            // Reachability is checked against the "Url" resource before posting to the "UrlAPI"
            // resource.
            var Estado = await _apiService.CheckConnectionAsync(Revision);

            if (!Estado)
            {
                await App.Current.MainPage.DisplayAlert("Error", "Revisa tú conexión a internet.", "Aceptar");
                IsEnabled = true;
                IsRunning = false;
                return;
            }
            var answer = await _apiService.Post(UrlApi, "api", "/Salidas/PostSalidaPT", SalidaPT);
            // On a failed post the page is left by going back, so the form's contents are not
            // kept.
            if (!answer.IsSuccess)
            {
                await App.Current.MainPage.DisplayAlert("Error", "Problema al consultar registros", "Aceptar");
                IsEnabled = true;
                IsRunning = false;
                await _navigationService.GoBackAsync();
                return;
            }

            // Resets the picked product, quantity, code and return switch. The leading slash makes
            // the Prism navigation absolute, which replaces the navigation stack.
            if (answer.IsSuccess)
            {
                await App.Current.MainPage.DisplayAlert("Ingreso", answer.Message, "Aceptar");
                IsEnabled = true;
                IsRunning = false;
                SelectIndex = -1;
                Cantidad = 0;
                Codigo = string.Empty;
                IsRetornoEnable = false;
                await _navigationService.NavigateAsync("/PanelControl");
            }

        }

        /// <summary>
        /// Initializes the media plugin, then lets the user choose the camera or the gallery. Any
        /// action-sheet result other than "Cancelar" or "Camara" opens the gallery picker.
        /// </summary>
        private async void FotoAsync()
        {
            await CrossMedia.Current.Initialize();
            var result = await Application.Current.MainPage.DisplayActionSheet("Foto de Evidencia:", "Cancelar", null, new string[] { "Caleria", "Camara" });
            // Cancelling clears any earlier photo, so the submission then sends no image.
            if (result == "Cancelar")
            {
                _file = null;
                return;
            }
            if (result == "Camara")
            {
                // A small photo is requested, saved under Pictures with a fixed name.
                _file = await CrossMedia.Current.TakePhotoAsync(new Plugin.Media.Abstractions.StoreCameraMediaOptions
                {
                    Directory = "Pictures",
                    Name = "test.jpg",
                    PhotoSize = Plugin.Media.Abstractions.PhotoSize.Small
                });

            }
            else
            {
                _file = await CrossMedia.Current.PickPhotoAsync();
            }

            // _file is null when the camera or picker was dismissed; the preview and visibility
            // flags then stay as they were.
            if (_file != null)
            {
                // The factory opens a new stream from the file each time the image source is
                // loaded.
                ImageSource = ImageSource.FromStream(() =>
                {
                    _imagenen_Memoria = _file.GetStream();
                    return _imagenen_Memoria;
                });

                IsVisible = false;
                IsVisibleImagen = true;

            }
        }

        /// <summary>
        /// The Task.Run only queues the work onto the main thread, because that work sets bound
        /// properties and shows alerts. The await therefore finishes once the work is queued, not
        /// once the list has loaded.
        /// </summary>
        public async void LoadProductosAsync()
        {
            IsRunning = true;

            var myOwner = JsonConvert.DeserializeObject<OwnerResponse>(Settings.Owner);
            var email = myOwner.Email;

            await Task.Run(() =>
            {
                Device.BeginInvokeOnMainThread(async () =>
                {

                    var Revision = App.Current.Resources["Url"].ToString();
                    var UrlApi = App.Current.Resources["UrlAPI"].ToString();
                    var Estado = await _apiService.CheckConnectionAsync(Revision);

                    if (!Estado)
                    {
                        await App.Current.MainPage.DisplayAlert("Error", "Revisa tú conexión a internet.", "Aceptar");
                        IsRunning = false;
                        return;
                    }
                    var answer = await _apiService.GetListInventarioProductosTerminados<InventarioPt>(
                     UrlApi,
                     "api",
                     "/ProductoTerminadoes/GetListInventarioProductosTerminados", email
                     );
                    // A failed query shows an alert and leaves the page.
                    if (!answer.IsSuccess)
                    {
                        await App.Current.MainPage.DisplayAlert("Error", "Problema al consultar registros", "Aceptar");
                        IsRunning = false;
                        await _navigationService.GoBackAsync();
                        return;
                    }
                    // answer.Result is cast to List<InventarioPt>; both lists below come from it
                    // in the same order.
                    var myListMaterialP = (List<InventarioPt>)answer.Result;
                    ProductosLista = new ObservableCollection<InventarioPt>(myListMaterialP);

                    ListaProductos = ProductosLista.Select(n => n.Nombre).ToList();

                    IsRunning = false;

                });
            });

        }

        /// <summary>
        /// Runs when the return switch is toggled. Turning it on prompts for a loss percentage, and
        /// turning it off resets the stored value.
        /// </summary>
        public async void Retornamosproducto()
        {

            if (IsRetornoEnable)
            {
                string action = await App.Current.MainPage.DisplayPromptAsync("Atención", "Ingrese un % de Perdida.", "OK", "Cancel");



                // Cancel and empty text both store the 1000 marker, which IngresarAsync rejects
                // while the switch is on.
                if (action == null || string.IsNullOrEmpty(action))
                {
                    _porcentaje = 1000;
                    return;

                }
                // The text is parsed with the current culture's number format. Text that is not a
                // number stores the 1000 marker too.
                float valor;
                _porcentaje = float.TryParse(action, out valor) ? valor : 1000;
            }
            else
            {
                // Resetting to 0 makes a submission with the switch off send a zero percentage.
                if (!IsRetornoEnable)
                {
                    _porcentaje = 0;
                }
            }

        }

        /// <summary>
        /// Runs when the picker selection changes. ListaProductos is null until loading finishes,
        /// so an early selection does nothing.
        /// </summary>
        public async void ActualizarAsync()
        {
            if (SelectIndex != -1)
            {
                if (ListaProductos == null)
                {
                    return;
                }
                ProductoIngresado = ListaProductos[SelectIndex];

                // Looks the name up in ProductosLista and turns the code into text. With duplicate
                // names the first match wins, and with no match Codigo becomes null.
                var ProductoCodigo = ProductosLista.Where(p => p.Nombre == ProductoIngresado)
                    .Select(c => c.Codigo.ToString());

                Codigo = ProductoCodigo.FirstOrDefault();

            }
        }

    }
}
