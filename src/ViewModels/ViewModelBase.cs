/*
 * Base view model holding Prism's navigation service and a bindable Title. It provides empty
 * virtual lifecycle hooks (Initialize, OnNavigatedTo, OnNavigatedFrom, Destroy) that subclasses
 * override when they need them.
 */
using Prism.Mvvm;
using Prism.Navigation;

namespace Lanvenia.Forms.ViewModels
{
    public class ViewModelBase : BindableBase,
                                IInitialize,
                                INavigationAware,
                                IDestructible
    {
        private string _title;
        /// <summary>
        /// Available to subclasses; VentaViewModel also keeps its own reference to the same
        /// service.
        /// </summary>
        protected INavigationService NavigationService { get; private set; }

        public string Title
        {
            get => _title;
            set => SetProperty(ref _title, value);
        }



        public ViewModelBase(INavigationService navigationService)
        {
            NavigationService = navigationService;

        }

        public virtual void Initialize(INavigationParameters parameters)
        {

        }

        public virtual void OnNavigatedFrom(INavigationParameters parameters)
        {

        }

        public virtual void OnNavigatedTo(INavigationParameters parameters)
        {
        }

        public virtual void Destroy()
        {

        }
    }
}
