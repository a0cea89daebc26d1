// Stand-in for Prism's MVVM part (Prism.Forms is not served here): change notification and the
// view model locator that the views turn on with prism:ViewModelLocator.AutowireViewModel.
using System.Collections.Generic;
using System.ComponentModel;
using System.Runtime.CompilerServices;
using Prism.Navigation;
using Xamarin.Forms;

[assembly: XmlnsDefinition("http://prismlibrary.com", "Prism")]
[assembly: XmlnsDefinition("http://prismlibrary.com", "Prism.Mvvm")]

namespace Prism.Mvvm
{
    public abstract class BindableBase : INotifyPropertyChanged
    {
        public event PropertyChangedEventHandler PropertyChanged;

        protected virtual bool SetProperty<T>(ref T storage, T value, [CallerMemberName] string propertyName = null)
        {
            if (EqualityComparer<T>.Default.Equals(storage, value))
            {
                return false;
            }
            storage = value;
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
            return true;
        }
    }

    /// <summary>
    /// Views.X gets a ViewModels.XViewModel of the same assembly, built by the application's
    /// container with a navigation service that belongs to that page.
    /// </summary>
    public static class ViewModelLocator
    {
        public static readonly BindableProperty AutowireViewModelProperty =
            BindableProperty.CreateAttached("AutowireViewModel", typeof(bool), typeof(ViewModelLocator), false, propertyChanged: OnAutowireChanged);

        public static bool GetAutowireViewModel(BindableObject bindable) => (bool)bindable.GetValue(AutowireViewModelProperty);

        public static void SetAutowireViewModel(BindableObject bindable, bool value) => bindable.SetValue(AutowireViewModelProperty, value);

        private static void OnAutowireChanged(BindableObject bindable, object oldValue, object newValue)
        {
            if (!(bool)newValue)
            {
                return;
            }
            var view = bindable.GetType();
            var viewModel = view.Assembly.GetType(view.FullName.Replace(".Views.", ".ViewModels.") + "ViewModel", true);
            var application = (PrismApplicationBase)Application.Current;
            bindable.BindingContext = application.Container.Resolve(viewModel, new PageNavigationService(application, (Page)bindable));
        }
    }
}
