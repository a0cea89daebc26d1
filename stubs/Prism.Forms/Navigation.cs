// Stand-in for Prism's page navigation (Prism.Forms is not served here), as this app uses it:
// "/Name" makes the new page the main page with no page left above it, "Name" shows it above the
// current page (the app has no NavigationPage, so modally), and GoBackAsync removes the page the
// service belongs to.
using System.Linq;
using System.Threading.Tasks;
using Xamarin.Forms;

namespace Prism.Navigation
{
    public interface INavigationParameters
    {
    }

    public interface IInitialize
    {
        void Initialize(INavigationParameters parameters);
    }

    public interface INavigationAware
    {
        void OnNavigatedFrom(INavigationParameters parameters);

        void OnNavigatedTo(INavigationParameters parameters);
    }

    public interface IDestructible
    {
        void Destroy();
    }

    public interface INavigationService
    {
        Task NavigateAsync(string name);

        Task GoBackAsync();
    }

    public class PageNavigationService : INavigationService
    {
        private readonly PrismApplicationBase _application;
        private readonly Page _page;

        public PageNavigationService(PrismApplicationBase application, Page page)
        {
            _application = application;
            _page = page;
        }

        public async Task NavigateAsync(string name)
        {
            var navigation = _application.MainPage?.Navigation;
            if (!name.StartsWith("/"))
            {
                await navigation.PushModalAsync(_application.Container.CreatePage(name));
                return;
            }
            while (navigation?.ModalStack.Count > 0)
            {
                await navigation.PopModalAsync(false);
            }
            _application.MainPage = _application.Container.CreatePage(name.Substring(1));
        }

        public async Task GoBackAsync()
        {
            // A tab's service belongs to its tabbed page.
            var page = _page;
            while (page.Parent is Page parent)
            {
                page = parent;
            }
            var navigation = _application.MainPage.Navigation;
            if (navigation.ModalStack.LastOrDefault() == page)
            {
                await navigation.PopModalAsync();
            }
        }
    }
}
