// Stand-in for Prism's EventToCommandBehavior (Prism.Forms is not served here): runs Command when
// the view raises the event named EventName. A behavior does not inherit its view's
// BindingContext, so it takes it from the view.
using System;
using System.Reflection;
using System.Windows.Input;
using Xamarin.Forms;

namespace Prism.Behaviors
{
    public class EventToCommandBehavior : Behavior<VisualElement>
    {
        public static readonly BindableProperty EventNameProperty =
            BindableProperty.Create(nameof(EventName), typeof(string), typeof(EventToCommandBehavior));

        public static readonly BindableProperty CommandProperty =
            BindableProperty.Create(nameof(Command), typeof(ICommand), typeof(EventToCommandBehavior));

        public string EventName
        {
            get => (string)GetValue(EventNameProperty);
            set => SetValue(EventNameProperty, value);
        }

        public ICommand Command
        {
            get => (ICommand)GetValue(CommandProperty);
            set => SetValue(CommandProperty, value);
        }

        protected override void OnAttachedTo(VisualElement view)
        {
            base.OnAttachedTo(view);
            BindingContext = view.BindingContext;
            view.BindingContextChanged += (sender, e) => BindingContext = view.BindingContext;
            var raised = view.GetType().GetRuntimeEvent(EventName);
            var handler = GetType().GetMethod(nameof(OnEventRaised), BindingFlags.NonPublic | BindingFlags.Instance);
            raised.AddEventHandler(view, Delegate.CreateDelegate(raised.EventHandlerType, this, handler));
        }

        private void OnEventRaised(object sender, EventArgs e)
        {
            if (Command?.CanExecute(null) == true)
            {
                Command.Execute(null);
            }
        }
    }
}
