// Stand-in for Rg.Plugins.Popup (not served here): a popup is a page shown above the current
// page and removed again; the phone stand-in shows it as the top page.
using System.Threading.Tasks;
using Rg.Plugins.Popup.Contracts;
using Rg.Plugins.Popup.Pages;
using Xamarin.Forms;

namespace Rg.Plugins.Popup.Pages
{
    public class PopupPage : ContentPage
    {
        public bool CloseWhenBackgroundIsClicked { get; set; }
    }
}

namespace Rg.Plugins.Popup.Contracts
{
    public interface IPopupNavigation
    {
        Task PushAsync(PopupPage page, bool animate = true);

        Task PopAsync(bool animate = true);
    }
}

namespace Rg.Plugins.Popup.Services
{
    public class PopupNavigation : IPopupNavigation
    {
        public static IPopupNavigation Instance { get; } = new PopupNavigation();

        public Task PushAsync(PopupPage page, bool animate = true) => Application.Current.MainPage.Navigation.PushModalAsync(page, animate);

        public Task PopAsync(bool animate = true) => Application.Current.MainPage.Navigation.PopModalAsync(animate);
    }
}
