// Stand-in for Syncfusion's backdrop page (not served here): the page shows its back layer and,
// below it, its front layer, so every control of both is in the page's tree.
using Xamarin.Forms;

namespace Syncfusion.XForms.Backdrop
{
    public enum RevealOption
    {
        Auto
    }

    public class BackdropBaseView : ContentView
    {
    }

    public class BackdropBackLayer : BackdropBaseView
    {
    }

    public class BackdropFrontLayer : BackdropBaseView
    {
        public double LeftCornerRadius { get; set; }

        public double RightCornerRadius { get; set; }
    }

    public class SfBackdropPage : ContentPage
    {
        private readonly StackLayout _layers = new StackLayout();

        public SfBackdropPage()
        {
            Content = _layers;
        }

        public BackdropBackLayer BackLayer
        {
            get => _layers.Children.Count > 0 ? _layers.Children[0] as BackdropBackLayer : null;
            set => _layers.Children.Insert(0, value);
        }

        public BackdropFrontLayer FrontLayer
        {
            get => _layers.Children.Count > 0 ? _layers.Children[_layers.Children.Count - 1] as BackdropFrontLayer : null;
            set => _layers.Children.Add(value);
        }

        public bool IsBackLayerRevealed { get; set; }

        public RevealOption BackLayerRevealOption { get; set; }
    }
}
