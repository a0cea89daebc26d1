// Part of the phone stand-in: Xamarin.Forms' platform services with no platform, on the phone's
// main thread. Nothing is drawn, so sizes are nominal.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Reflection;
using System.Security.Cryptography;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using Xamarin.Forms;
using Xamarin.Forms.Internals;

namespace Lanvenia.Device
{
    public sealed class PlatformServices : IPlatformServices
    {
        private readonly MainThread _mainThread;
        private readonly List<Timer> _timers = new();

        public PlatformServices(MainThread mainThread)
        {
            _mainThread = mainThread;
        }

        /// <summary>
        /// How many timer ticks have run so far, and how many timers still run.
        /// </summary>
        public int TimerTicks { get; private set; }

        public int ActiveTimers
        {
            get
            {
                lock (_timers)
                {
                    return _timers.Count;
                }
            }
        }

        public bool IsInvokeRequired => !_mainThread.IsCurrent;

        /// <summary>
        /// Always Light, where a real platform reports the device's own theme.
        /// </summary>
        public OSAppTheme RequestedTheme => OSAppTheme.Light;

        public string RuntimePlatform => "Device";

        public void BeginInvokeOnMainThread(Action action) => _mainThread.Enqueue(action);

        public void StartTimer(TimeSpan interval, Func<bool> callback)
        {
            Timer timer = null;
            timer = new Timer(_ => _mainThread.Enqueue(() =>
            {
                TimerTicks++;
                if (!callback())
                {
                    Remove(timer);
                }
            }, timer: true), null, interval, interval);
            lock (_timers)
            {
                _timers.Add(timer);
            }
        }

        public void StopTimers()
        {
            lock (_timers)
            {
                _timers.ForEach(t => t.Dispose());
                _timers.Clear();
            }
        }

        public Assembly[] GetAssemblies() => AppDomain.CurrentDomain.GetAssemblies();

        public double GetNamedSize(NamedSize size, Type targetElementType, bool useOldSizes) => size switch
        {
            NamedSize.Micro => 10,
            NamedSize.Small or NamedSize.Caption => 12,
            NamedSize.Medium or NamedSize.Body => 16,
            NamedSize.Large or NamedSize.Subtitle => 18,
            NamedSize.Title => 22,
            NamedSize.Header => 26,
            _ => 14
        };

        public Color GetNamedColor(string name) => Color.Default;

        /// <summary>
        /// A real platform measures the native view; here every view measures 100 by 20, whatever
        /// the view and the constraints.
        /// </summary>
        public SizeRequest GetNativeSize(VisualElement view, double widthConstraint, double heightConstraint) => new(new Size(100, 20));

        public string GetHash(string input) => GetMD5Hash(input);

        public string GetMD5Hash(string input) => Convert.ToHexString(MD5.HashData(Encoding.UTF8.GetBytes(input))).ToLowerInvariant();

        public async Task<Stream> GetStreamAsync(Uri uri, CancellationToken cancellationToken) =>
            await new HttpClient().GetStreamAsync(uri, cancellationToken);

        /// <summary>
        /// A real platform returns the ticker that drives animations; here any animation throws.
        /// </summary>
        public Ticker CreateTicker() => throw new NotSupportedException("This phone stand-in draws no animation.");

        public IIsolatedStorageFile GetUserStoreForApplication() => throw new NotSupportedException("This phone stand-in has no isolated storage.");

        public void OpenUriAction(Uri uri) => throw new NotSupportedException("This phone stand-in opens no address.");

        public void QuitApplication()
        {
        }

        private void Remove(Timer timer)
        {
            lock (_timers)
            {
                _timers.Remove(timer);
            }
            timer.Dispose();
        }
    }

    public sealed class DeviceInfoStandIn : DeviceInfo
    {
        public override Size PixelScreenSize => new(1080, 1920);

        public override Size ScaledScreenSize => new(360, 640);

        public override double ScalingFactor => 3;
    }

    public sealed class SystemResources : ISystemResourcesProvider
    {
        public IResourceDictionary GetSystemResources() => new ResourceDictionary();
    }
}
