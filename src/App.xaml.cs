/*
 * Prism calls RegisterTypes before OnInitialized. RegisterTypes puts the shared popup navigator
 * and the web-service class in the container and registers each page under a navigation name.
 * OnInitialized then loads the XAML and navigates by an absolute path, which starts a fresh page
 * stack.
 */
using Lanvenia.Forms.Helpers;
using Lanvenia.Forms.Services;
using Lanvenia.Forms.Views;
using Prism;
using Prism.Ioc;
using Rg.Plugins.Popup.Contracts;
using Rg.Plugins.Popup.Services;
using Xamarin.Forms.Xaml;

[assembly: XamlCompilation(XamlCompilationOptions.Compile)]
namespace Lanvenia.Forms
{
    public partial class App : PrismApplication
    {
        /// <summary>
        /// A sign-in that asked to be remembered opens the panel; otherwise the app asks for
        /// credentials.
        /// </summary>
        protected override async void OnInitialized()
        {
            InitializeComponent();
            await NavigationService.NavigateAsync(Settings.IsRemembered ? "/PanelControl" : "/Login");
        }

        protected override void RegisterTypes(IContainerRegistry containerRegistry)
        {
            // Register is transient, so every resolve of IApiService builds a new ApiService,
            // while the popup navigator is one shared instance.
            containerRegistry.RegisterInstance<IPopupNavigation>(PopupNavigation.Instance);
            containerRegistry.Register<IApiService, ApiService>();
            // Each page is reached by its class name, as "/Login" is in OnInitialized; a page left
            // out here cannot be navigated to.
            containerRegistry.RegisterForNavigation<Login>();
            containerRegistry.RegisterForNavigation<PanelControl>();
            containerRegistry.RegisterForNavigation<Ingreso>();
            containerRegistry.RegisterForNavigation<Salida>();
            containerRegistry.RegisterForNavigation<Venta>();
            containerRegistry.RegisterForNavigation<Material>();
            containerRegistry.RegisterForNavigation<Registros>();
            containerRegistry.RegisterForNavigation<InventarioTabbedPage>();
            containerRegistry.RegisterForNavigation<Popup>();
            containerRegistry.RegisterForNavigation<PTerminado>();
            containerRegistry.RegisterForNavigation<MateriaPrimaDeposito>();
        }
    }
}
