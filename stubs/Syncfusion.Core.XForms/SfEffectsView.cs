// Stand-in for Syncfusion's effects view (not served here): a plain content view, with no touch
// effect.
using Xamarin.Forms;

namespace Syncfusion.XForms.EffectsView
{
    public class SfEffectsView : ContentView
    {
    }
}
