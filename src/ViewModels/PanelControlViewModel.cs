/*
 * Builds the main menu for the signed-in user. The constructor first disables every menu button.
 * LoadOwner then deserializes the owner from Helpers.Settings.Owner, derives the display name,
 * cargo and role text, and enables a subset of buttons from the cargo and role. Each menu command
 * is created on first read, cached, and navigates to one page key. The close-session command
 * clears the remember-me setting and resets navigation to the login page.
 */
using Newtonsoft.Json;
using Prism.Commands;
using Prism.Navigation;
using System;
using Xamarin.Forms;
using Lanvenia.Forms.Models;

namespace Lanvenia.Forms.ViewModels
{
    public class PanelControlViewModel : ViewModelBase
    {

        private readonly INavigationService _navigationService;

        //Varibles user

        private string _NombreU;
        private string _CargoU;
        private string _RolU;

        //Variables botones

        private bool _IsEnableIngreso;
        private bool _IsEnableInventario;
        private bool _IsEnableMateriaPrima;
        private bool _IsEnableSalida;
        private bool _IsEnableVentas;
        private bool _IsEnableRegistros;

        private DelegateCommand _Csesion;
        private DelegateCommand _IngresoCommand;
        private DelegateCommand _SalidaCommand;
        private DelegateCommand _InvetarioCommand;
        private DelegateCommand _VentaCommand;
        private DelegateCommand _MateriaPrimaCommand;
        private DelegateCommand _ProductosCommand;
        private OwnerResponse _Owner;
       


        public string NombreU
        {
            get => _NombreU;
            set => SetProperty(ref _NombreU, value);
        }
        public string CargoU
        {
            get => _CargoU;
            set => SetProperty(ref _CargoU, value);
        }
        public string RolU
        {
            get => _RolU;
            set => SetProperty(ref _RolU, value);
        }
        public bool IsEnableIngreso
        {
            get => _IsEnableIngreso;
            set => SetProperty(ref _IsEnableIngreso, value);
        }
        public bool IsEnableInventario
        {
            get => _IsEnableInventario;
            set => SetProperty(ref _IsEnableInventario, value);
        }
        public bool IsEnableMateriaPrima
        {
            get => _IsEnableMateriaPrima;
            set => SetProperty(ref _IsEnableMateriaPrima, value);
        }
        public bool IsEnableSalida
        {
            get => _IsEnableSalida;
            set => SetProperty(ref _IsEnableSalida, value);
        }
        public bool IsEnableVentas
        {
            get => _IsEnableVentas;
            set => SetProperty(ref _IsEnableVentas, value);
        }

        public bool IsEnableRegistros
        {
            get => _IsEnableRegistros;
            set => SetProperty(ref _IsEnableRegistros, value);
        }
        public DelegateCommand Csesion
        {
            get => _Csesion ?? (_Csesion = new DelegateCommand(csesion));
        }
        public DelegateCommand IngresoCommand
        {
            get => _IngresoCommand ?? (_IngresoCommand = new DelegateCommand(IngresoAsync));
        }
        public DelegateCommand SalidaCommand
        {
            get => _SalidaCommand ?? (_SalidaCommand = new DelegateCommand(SalidaAsync));
        }
        public DelegateCommand InvetarioCommand
        {
            get => _InvetarioCommand ?? (_InvetarioCommand = new DelegateCommand(InventarioAsync));
        }
        public DelegateCommand VentaCommand
        {
            get => _VentaCommand ?? (_VentaCommand = new DelegateCommand(VentaAsync));
        }
        public DelegateCommand MateriaPrimaCommand
        {
            get => _MateriaPrimaCommand ?? (_MateriaPrimaCommand = new DelegateCommand(MateriaAsync));
        }
        public DelegateCommand ProductosCommand
        {
            get => _ProductosCommand ?? (_ProductosCommand = new DelegateCommand(ProductosAsync));
        }

        public PanelControlViewModel(INavigationService navigationService) : base(navigationService)
        {
            this._navigationService = navigationService;
            // All flags start false, so a cargo and role pair that matches no branch in LoadOwner
            // leaves every button disabled.
            IsEnableIngreso = false;
            IsEnableInventario = false;
            IsEnableMateriaPrima = false;
            IsEnableSalida = false;
            IsEnableVentas = false;
            IsEnableRegistros = false;
            LoadOwner();
        }

        public void LoadOwner()
        {
            string nameRol = string.Empty;
            _Owner = JsonConvert.DeserializeObject<OwnerResponse>(Helpers.Settings.Owner);
            // RoleId 1 maps to "Propietario" and 2 to "Obrero"; any other value leaves the role
            // text empty, so only the cargo-only test in the first branch below can still enable
            // buttons.
            switch (_Owner.RoleId)
            {
                case 1:
                    nameRol = "Propietario";
                    break;
                case 2:
                    nameRol = "Obrero";
                    break;
            }

            // String concatenation treats a null part as empty, so a null last name gives the
            // first name followed by a space.
            NombreU = _Owner.FirstName + " " + _Owner.LastName;
            CargoU = _Owner.Cargo;
            RolU = nameRol;


            // The branches compare RolU, so it must be assigned above first. They are tested in
            // order, and the first one ignores the role: a "Propietario" whose cargo is "Ventas"
            // gets only Ingreso, Salida and Ventas, not the full set of the last branch. "Operario
            // Jefe" needs the "Obrero" role here; with "Propietario" it falls through to the last
            // branch.
            if ((_Owner.Cargo == "Administrativo" || _Owner.Cargo == "Ventas") || (_Owner.Cargo == "Operario Jefe" && RolU == "Obrero"))
            {
                IsEnableIngreso = true;
                IsEnableInventario = false;
                IsEnableMateriaPrima = false;
                IsEnableSalida = true;
                IsEnableVentas = true;
                IsEnableRegistros = false;

            }
            else if ((_Owner.Cargo == "Operario") && RolU == "Obrero")
            {
                IsEnableIngreso = true;
                IsEnableInventario = false;
                IsEnableMateriaPrima = false;
                IsEnableSalida = true;
                IsEnableVentas = false;
                IsEnableRegistros = false;
            }
            else if (RolU == "Propietario")
            {
                IsEnableIngreso = true;
                IsEnableInventario = true;
                IsEnableMateriaPrima = true;
                IsEnableSalida = true;
                IsEnableVentas = true;
                IsEnableRegistros = true;
            }
        }
        /// <summary>
        /// The remembered-login flag is cleared only when the user answers "Si". The leading slash
        /// makes Prism replace the navigation stack with Login instead of pushing onto it.
        /// </summary>
        public async void csesion()
        {
            var answer = await Application.Current.MainPage.DisplayAlert("Atención", "Desea cerrar sesión?", "Si", "No");

            if (answer)
            {
                Helpers.Settings.IsRemembered = false;
                await _navigationService.NavigateAsync("/Login");
            }

        }
        /// <summary>
        /// Each navigation method pushes its named page onto the current stack, since the key has
        /// no leading slash; the key must match a registered page name.
        /// </summary>
        public async void IngresoAsync()
        {
            await _navigationService.NavigateAsync("Ingreso");
        }
        public async void SalidaAsync()
        {
            await _navigationService.NavigateAsync("Salida");
        }
        public async void InventarioAsync()
        {
            await _navigationService.NavigateAsync("InventarioTabbedPage");
        }
        public async void VentaAsync()
        {
            await _navigationService.NavigateAsync("Venta");
        }
        public async void MateriaAsync()
        {
            await _navigationService.NavigateAsync("Material");
        }
        public async void ProductosAsync()
        {
            await _navigationService.NavigateAsync("Registros");
        }
    }
}
