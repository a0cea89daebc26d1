/*
 * View model for a form that records one raw material entry. Its bound properties raise change
 * notifications through SetProperty. IngresarCommand runs IngresarAsync, which checks the fields
 * in a fixed order and builds a MateriaPrima from them plus the owner's name from stored settings.
 * It then checks connectivity, posts the record and navigates to /PanelControl. IsEnabled and
 * IsRunning are switched at the start of the work, and every early return and the success branch
 * set them back.
 */
using Newtonsoft.Json;
using Prism.Commands;
using Prism.Navigation;
using System;
using Lanvenia.Forms.Helpers;
using Lanvenia.Forms.Models;
using Lanvenia.Forms.Services;
using Xamarin.Forms;

namespace Lanvenia.Forms.ViewModels
{
    public class MaterialViewModel :ViewModelBase
    {
        #region--atributos


        private readonly INavigationService _navigationService;
        private readonly IApiService _apiService;

        /// <summary>
        /// -1 means no unit of measure is picked, and IngresarAsync rejects it; the constructor and
        /// a successful save both set this value.
        /// </summary>
        private int _SelectIndex;
        private string _Codigo;
        private string _Nombre;
        private string _UnidadMedida;
        private float _Unidades;
        private float _Presentacion;
        private float _Cantidad;
        private decimal _PrecioUnitario;

        #endregion

        #region---Propiedades

        public int SelectIndex
        {
            get { return _SelectIndex; }
            set { SetProperty(ref _SelectIndex, value); }
        }

        public string Codigo
        {
            get { return _Codigo; }
            set { SetProperty(ref _Codigo, value); }
        }

        public string Nombre
        {
            get { return _Nombre; }
            set { SetProperty(ref _Nombre, value); }
        }

        public float Unidades
        {
            get { return _Unidades; }
            set { SetProperty(ref _Unidades, value); }
        }

        public float Presentacion
        {
            get { return _Presentacion; }
            set { SetProperty(ref _Presentacion, value); }
        }

        public float Cantidad
        {
            get { return _Cantidad; }
            set { SetProperty(ref _Cantidad, value); }
        }

        public string UnidadMedida
        {
            get { return _UnidadMedida; }
            set { SetProperty(ref _UnidadMedida, value); }
        }

        public decimal PrecioUnitario
        {
            get { return _PrecioUnitario; }
            set { SetProperty(ref _PrecioUnitario, value); }
        }



        #endregion

        #region--costructor

        /// <summary>
        /// Both services come from Prism's container; the navigation service is also passed to the
        /// base class.
        /// </summary>
        public MaterialViewModel(INavigationService navigationService, IApiService apiService) : base(navigationService)
        {
            _navigationService = navigationService;
            _apiService = apiService;


            // Start with the form usable and no busy indicator, so the first tap can run
            // IngresarAsync.
            IsEnabled = true;
            IsRunning = false;
            SelectIndex = -1;
        }
        #endregion

        #region--Comandos
        private bool _isRunning;
        private bool _isEnabled;
        public bool IsRunning
        {
            get { return _isRunning; }
            set { SetProperty(ref _isRunning, value); }
        }
        public bool IsEnabled
        {
            get { return _isEnabled; }
            set { SetProperty(ref _isEnabled, value); }
        }
        DelegateCommand _IngresarCommand;
        /// <summary>
        /// The command is built on first read and the same instance is returned afterwards.
        /// </summary>
        public DelegateCommand IngresarCommand => _IngresarCommand ?? (_IngresarCommand = new DelegateCommand(IngresarAsync));




        /// <summary>
        /// The command calls this without awaiting it, so IsRunning and IsEnabled are the only
        /// outward signal that a save is in progress.
        /// </summary>
        public async void IngresarAsync()
        {
            IsEnabled = false;
            IsRunning = true;

            // Checks run in a fixed order and stop at the first failure, so only one alert shows
            // per tap.
            if (SelectIndex == -1)
            {
                await Application.Current.MainPage.DisplayAlert("Atención", "Seleccione una unidad de medida.", "Aceptar");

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

            if (string.IsNullOrEmpty(Nombre))
            {
                await Application.Current.MainPage.DisplayAlert("Error", "Ingresa unNombre.", "Aceptar");

                IsEnabled = true;
                IsRunning = false;
                return;

            }

            // The "Unidades" entry binds Cantidad, which is what is posted.
            if (Cantidad <= 0)
            {
                await Application.Current.MainPage.DisplayAlert("Error", "Ingrese las unidades.", "Aceptar");

                IsEnabled = true;
                IsRunning = false;
                return;

            }

            // Zero and negatives are rejected, so 0 fails and 0.5 passes; the same rule applies to
            // PrecioUnitario below.
            if (Presentacion <= 0)
            {
                await Application.Current.MainPage.DisplayAlert("Error", "Ingrese una presentación.", "Aceptar");

                IsEnabled = true;
                IsRunning = false;
                return;

            }

            if (PrecioUnitario <= 0)
            {
                await Application.Current.MainPage.DisplayAlert("Error", "Ingrese un precio unitario.", "Aceptar");

                IsEnabled = true;
                IsRunning = false;
                return;

            }


            // Settings.Owner holds the owner as JSON; its first and last names are joined with one
            // space, so "A" and "B" give "A B" as Responsable.
            var owner = JsonConvert.DeserializeObject<OwnerResponse>(Settings.Owner);


            var materiaprima = new MateriaPrima
            {
                Cantidad = Cantidad,
                Codigo = Codigo,
                Responsable = owner.FirstName + " " + owner.LastName,
                Nombre = Nombre,
                Presentacion = Presentacion,
                UnidadMedida = UnidadMedida,
                ValorUnitario = PrecioUnitario

            };

            // The Url resource is used only for the connectivity check, while UrlAPI is the base
            // passed to Post.
            var url = App.Current.Resources["Url"].ToString();

            var UrlApi = App.Current.Resources["UrlAPI"].ToString();

            if (!await _apiService.CheckConnectionAsync(url))
            {
                await Application.Current.MainPage.DisplayAlert("Error", "Revisa tú conexión a internet.", "Aceptar");
                IsEnabled = true;
                IsRunning = false;
                return;
            }

            // Post receives the base address, the "api" prefix and the "/MateriaPrimas" route as
            // separate arguments.
            var response = await _apiService.Post(UrlApi, "api", "/MateriaPrimas", materiaprima);

            if (!response.IsSuccess)
            {
                await Application.Current.MainPage.DisplayAlert("Error", "Problema al consultar registros", "Aceptar");
                IsEnabled = true;
                IsRunning = false;
                // A failed post still leaves the form; the leading slash makes Prism reset the
                // navigation stack to PanelControl.
                await _navigationService.NavigateAsync("/PanelControl");
                return;


            }

            if (response.IsSuccess)
            {
                await Application.Current.MainPage.DisplayAlert("Ingreso", "Registro realizado.", "Aceptar");
                IsEnabled = true;
                IsRunning = false;

                // Only the picker, Cantidad and Codigo are cleared here; Nombre, Presentacion,
                // PrecioUnitario and UnidadMedida keep their last values.
                SelectIndex = -1;
                Cantidad = 0;
                Codigo = string.Empty;
              

                await _navigationService.NavigateAsync("/PanelControl");
            }

        }
        #endregion




    }
}
