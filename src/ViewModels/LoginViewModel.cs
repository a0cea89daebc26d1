/*
 * Signs a user in and saves the session. It checks that NombreU and Password are filled in, checks
 * the connection, and requests a token. It then fetches the owner record for the entered email,
 * sending the token as a bearer credential. On success it saves the remember flag, the owner JSON
 * and the token JSON in Settings, where IngresoViewModel later reads the owner, then navigates to
 * PanelControl. Every failure after the busy flags are set restores them before returning.
 */
using Newtonsoft.Json;
using Prism.Commands;
using Prism.Mvvm;
using Prism.Navigation;
using System;
using Lanvenia.Forms.Helpers;
using Lanvenia.Forms.Models;
using Lanvenia.Forms.Services;
using Xamarin.Forms;

namespace Lanvenia.Forms.ViewModels
{
    public class LoginViewModel : ViewModelBase
    {
        private readonly INavigationService _navigationService;
        private readonly IApiService _apiService;

        private string _password;
        private bool _isRunning;
        private bool _isEnabled;
        private DelegateCommand _loginCommand;

        public LoginViewModel(INavigationService navigationService
            , IApiService apiService)
            : base(navigationService)
        {
            _navigationService = navigationService;
            _apiService = apiService;
            Title = "Inicar Sesión";
            IsEnabled = true;
            // The remember option starts switched on.
            IsRemember = true;
        }

        public DelegateCommand LoginCommand => _loginCommand ?? (_loginCommand = new DelegateCommand(LoginAsync));

        /// <summary>
        /// NombreU and IsRemember are plain auto-properties, so changing them from code raises no
        /// change notification, unlike Password.
        /// </summary>
        public string NombreU { get; set; }
        public bool IsRemember { get; set; }

        public string Password
        {
            get => _password;
            set => SetProperty(ref _password, value);
        }

        public bool IsRunningLogin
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
        /// The empty-field checks return before the busy flags are set, so they have nothing to
        /// restore.
        /// </summary>
        private async void LoginAsync()
        {
            if (string.IsNullOrEmpty(this.NombreU))
            {
                await Application.Current.MainPage.DisplayAlert("Error", "Ingresa un Email.", "Aceptar");
                return;
            }

            if (string.IsNullOrEmpty(this.Password))
            {
                await Application.Current.MainPage.DisplayAlert("Error", "Ingresa una contraseña.", "Aceptar");
                return;
            }

            this.IsRunningLogin = true;
            this.IsEnabled = false;

            var url = Application.Current.Resources["Url"].ToString();
            var UrlApi = Application.Current.Resources["UrlAPI"].ToString();
            if (!await _apiService.CheckConnectionAsync(url))
            {
                IsEnabled = true;
                IsRunningLogin = false;
                await Application.Current.MainPage.DisplayAlert("Error", "Revisa tú conexión a internet.", "Aceptar");
                return;
            }
            var request = new TokenRequest
            {
                Password = this.Password,
                Username = this.NombreU
            };
            // The token request sends the entered username and password to UrlApi at "Account" and
            // "/CreateToken".
            var response = await _apiService.GetTokenAsync(UrlApi, "Account", "/CreateToken", request);
            if (!response.IsSuccess)
            {
                this.IsRunningLogin = false;
                this.IsEnabled = true;
                await Application.Current.MainPage.DisplayAlert("Error", "Email o contraseña incorrectos", "Aceptar");
                // Only the password is cleared after a rejected login. The email stays so the user
                // can retry.
                Password = string.Empty;
                return;
            }

            var token = response.Result;
            // NombreU is used as the email for the owner lookup, and the token from the previous
            // call is sent with the "bearer" scheme.
            var response2 = await _apiService.GetOwnerByEmailAsync(UrlApi, "api", "/Owners/GetOwnerByEmail", "bearer", token.Token, NombreU);
            if (!response2.IsSuccess)
            {
                IsRunningLogin = false;
                IsEnabled = true;
                await Application.Current.MainPage.DisplayAlert("Error", "Problema con los datos del usuario, llame al soporte.", "Aceptar");
                return;
            }
            OwnerResponse owner = response2.Result;
            // Owner and token are stored as JSON strings, so readers must deserialize them, as
            // IngresoViewModel does with Settings.Owner.
            Settings.IsRemembered = this.IsRemember;
            Settings.Owner = JsonConvert.SerializeObject(owner);
            Settings.Token = JsonConvert.SerializeObject(token);

            // The leading slash makes this an absolute Prism navigation, which replaces the
            // navigation stack with PanelControl.
            await _navigationService.NavigateAsync("/PanelControl");
            // The busy flags are restored only after navigation has finished.
            IsRunningLogin = false;
            IsEnabled = true;
        }
    }
}
