// Stand-in for Prism's application base and its container (Prism.Forms is not served here):
// pages registered for navigation by their class name, instances, and types built with their
// constructor parameters, an INavigationService among them.
using System;
using System.Collections.Generic;
using System.Linq;
using Prism.Ioc;
using Prism.Navigation;
using Xamarin.Forms;

namespace Prism.Ioc
{
    public interface IContainerRegistry
    {
        IContainerRegistry RegisterForNavigation<TView>() where TView : Page;

        IContainerRegistry RegisterInstance<TInterface>(TInterface instance);

        IContainerRegistry Register<TFrom, TTo>() where TTo : TFrom;
    }

    public class Container : IContainerRegistry
    {
        private readonly Dictionary<Type, Func<INavigationService, object>> _types = new Dictionary<Type, Func<INavigationService, object>>();
        private readonly Dictionary<string, Type> _pages = new Dictionary<string, Type>();

        public IContainerRegistry RegisterForNavigation<TView>() where TView : Page
        {
            _pages[typeof(TView).Name] = typeof(TView);
            return this;
        }

        public IContainerRegistry RegisterInstance<TInterface>(TInterface instance)
        {
            _types[typeof(TInterface)] = navigation => instance;
            return this;
        }

        public IContainerRegistry Register<TFrom, TTo>() where TTo : TFrom
        {
            _types[typeof(TFrom)] = navigation => Resolve(typeof(TTo), navigation);
            return this;
        }

        public Page CreatePage(string name)
        {
            if (!_pages.TryGetValue(name, out var page))
            {
                throw new InvalidOperationException($"No page is registered for navigation as {name}.");
            }
            // Prism resolves pages from its container; here a page is made with its parameterless
            // constructor, so a page can take no injected dependencies.
            return (Page)Activator.CreateInstance(page);
        }

        public object Resolve(Type type, INavigationService navigation)
        {
            if (type == typeof(INavigationService))
            {
                return navigation;
            }
            if (_types.TryGetValue(type, out var create))
            {
                return create(navigation);
            }
            var constructor = type.GetConstructors().OrderByDescending(c => c.GetParameters().Length).First();
            return constructor.Invoke(constructor.GetParameters().Select(p => Resolve(p.ParameterType, navigation)).ToArray());
        }
    }
}

namespace Prism
{
    public abstract class PrismApplicationBase : Application
    {
        protected PrismApplicationBase()
        {
            NavigationService = new PageNavigationService(this, null);
            // A page taken off the modal stack is gone, so its view model is destroyed.
            ModalPopped += (sender, e) => (e.Modal.BindingContext as IDestructible)?.Destroy();
            RegisterTypes(Container);
            OnInitialized();
        }

        public Container Container { get; } = new Container();

        protected INavigationService NavigationService { get; }

        protected abstract void RegisterTypes(IContainerRegistry containerRegistry);

        protected abstract void OnInitialized();
    }

    public abstract class PrismApplication : PrismApplicationBase
    {
    }
}
