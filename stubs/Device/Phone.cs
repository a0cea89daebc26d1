// The phone stand-in: the phone that hosts the app is not here, so this plays its part and no
// more. It sets up Xamarin.Forms' platform services, creates the real App, shows the top page as
// numbered text lines and takes typed touches; alerts, action sheets and prompts are answered by
// the next line. It renders nothing graphical.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text;
using System.Threading;
using Lanvenia.Forms;
using Xamarin.Forms;
using Xamarin.Forms.Internals;

namespace Lanvenia.Device
{
    public sealed class Phone : IDisposable
    {
        private readonly MainThread _mainThread;
        private readonly PlatformServices _services;
        private readonly List<string> _errors = new();
        private readonly List<(bool Enabled, Action<string> Touch)> _targets = new();
        private Dialog _dialog;
        private App _app;

        public Phone()
        {
            _mainThread = new MainThread(ex => _errors.Add(ex.ToString()));
            _services = new PlatformServices(_mainThread);
            Xamarin.Forms.Device.PlatformServices = _services;
            Xamarin.Forms.Device.Info = new DeviceInfoStandIn();
            DependencyService.Register<ISystemResourcesProvider, SystemResources>();
            MessagingCenter.Subscribe<Page, AlertArguments>(this, Page.AlertSignalName, (page, a) =>
                _dialog = new Dialog(a.Title, a.Message, new[] { a.Accept, a.Cancel }, answer => a.SetResult(answer == a.Accept)));
            MessagingCenter.Subscribe<Page, ActionSheetArguments>(this, Page.ActionSheetSignalName, (page, a) =>
                _dialog = new Dialog(a.Title, null, a.Buttons.Append(a.Destruction).Append(a.Cancel).ToArray(), a.SetResult));
            // The prompt offers only its cancel button here, and any other line is accepted as the
            // typed value; a phone's prompt also shows an accept button.
            MessagingCenter.Subscribe<Page, PromptArguments>(this, Page.PromptSignalName, (page, a) =>
                _dialog = new Dialog(a.Title, a.Message, new[] { a.Cancel }, answer => a.SetResult(answer == a.Cancel ? null : answer), true));
        }

        /// <summary>
        /// Exceptions that reached the main loop, oldest first.
        /// </summary>
        public IReadOnlyList<string> Errors => _errors;

        /// <summary>
        /// Starts a new App, as when the phone opens it, and waits until it is idle.
        /// </summary>
        public void Start() => Run(() =>
        {
            _app = new App();
            _app.PropertyChanged += (sender, e) =>
            {
                if (e.PropertyName == nameof(Application.MainPage))
                {
                    // No renderer sets IsPlatformEnabled in this stub, so the main page and each
                    // pushed modal are marked by hand; on a phone the platform marks every page it
                    // shows.
                    _app.MainPage.IsPlatformEnabled = true;
                }
            };
            _app.ModalPushing += (sender, e) => e.Modal.IsPlatformEnabled = true;
            _app.MainPage.IsPlatformEnabled = true;
        });

        /// <summary>
        /// Takes one typed line: the answer to an open dialog, or a touch: "N", "N text", "tab N"
        /// or "back". Then waits until the app is idle and returns the screen, after any error.
        /// </summary>
        public string Input(string line)
        {
            var errors = _errors.Count;
            Run(() => Touch(line.Trim()));
            return string.Concat(_errors.Skip(errors).Select(e => "!! " + e + Environment.NewLine)) + Screen();
        }

        public string Screen()
        {
            var screen = new StringBuilder();
            _mainThread.Send(_ => Render(screen), null);
            return screen.ToString();
        }

        public void Dispose()
        {
            _services.StopTimers();
            _mainThread.Stop();
            MessagingCenter.Unsubscribe<Page, AlertArguments>(this, Page.AlertSignalName);
            MessagingCenter.Unsubscribe<Page, ActionSheetArguments>(this, Page.ActionSheetSignalName);
            MessagingCenter.Unsubscribe<Page, PromptArguments>(this, Page.PromptSignalName);
        }

        /// <summary>
        /// Runs the action on the main thread, then waits until the app is idle: nothing queued but
        /// timer ticks, every timer has ticked once, and nothing runs but what waits for the user.
        /// </summary>
        private void Run(Action action)
        {
            var ticks = _services.TimerTicks + _services.ActiveTimers;
            _mainThread.Enqueue(action);
            var clock = System.Diagnostics.Stopwatch.StartNew();
            var quiet = 0;
            while (quiet < 3 && clock.Elapsed < TimeSpan.FromSeconds(30))
            {
                Thread.Sleep(10);
                var idle = _mainThread.IsIdle(_dialog != null) && (_dialog != null || _services.TimerTicks >= ticks);
                quiet = idle ? quiet + 1 : 0;
            }
        }

        private void Touch(string line)
        {
            if (_dialog != null)
            {
                // An answer may open the next dialog at once.
                var dialog = _dialog;
                _dialog = null;
                if (!dialog.Answer(line))
                {
                    _dialog = dialog;
                }
                return;
            }
            var top = TopPage();
            if (line == "back")
            {
                // Back here only closes the top modal page and does nothing without one; on
                // Android the back button also pops a navigation page's stack and leaves the app
                // when nothing is left to pop.
                if (_app.MainPage.Navigation.ModalStack.Count > 0)
                {
                    _app.MainPage.Navigation.PopModalAsync();
                }
                return;
            }
            var parts = line.Split(' ', 2);
            if (parts[0] == "tab" && top is TabbedPage tabbed && int.TryParse(parts.ElementAtOrDefault(1), out var tab) && tab >= 1 && tab <= tabbed.Children.Count)
            {
                tabbed.CurrentPage = tabbed.Children[tab - 1];
                return;
            }
            Render(new StringBuilder());
            if (!int.TryParse(parts[0], out var number) || number < 1 || number > _targets.Count)
            {
                throw new ArgumentException($"No entiendo «{line}».");
            }
            var target = _targets[number - 1];
            if (target.Enabled && target.Touch != null)
            {
                target.Touch(parts.Length > 1 ? parts[1] : string.Empty);
            }
        }

        private Page TopPage() => _app.MainPage.Navigation.ModalStack.LastOrDefault() ?? _app.MainPage;

        private void Render(StringBuilder screen)
        {
            _targets.Clear();
            var page = TopPage();
            screen.AppendLine($"== {page.GetType().Name}: {page.Title}");
            if (page is TabbedPage tabbed)
            {
                screen.AppendLine("tabs: " + string.Join("  ", tabbed.Children.Select((c, i) => c == tabbed.CurrentPage ? $"[{i + 1} {c.Title}]" : $"{i + 1} {c.Title}")));
                page = tabbed.CurrentPage;
            }
            Walk(page, true, screen);
            _dialog?.Render(screen);
        }

        private void Walk(Element element, bool enabled, StringBuilder screen)
        {
            if (element is VisualElement visual)
            {
                if (!visual.IsVisible)
                {
                    return;
                }
                enabled &= visual.IsEnabled;
            }
            var tap = (element as View)?.GestureRecognizers.OfType<TapGestureRecognizer>().ToList();
            if (tap?.Count > 0)
            {
                Add(screen, enabled, "Tap: " + Texts(element), _ => tap.ForEach(t => t.SendTapped((View)element)));
                return;
            }
            switch (element)
            {
                case Label label:
                    var text = label.Text ?? label.FormattedText?.ToString();
                    if (!string.IsNullOrEmpty(text))
                    {
                        Add(screen, enabled, "Label: " + text, null);
                    }
                    return;
                case Entry entry:
                    var shown = entry.IsPassword ? new string('*', entry.Text?.Length ?? 0) : entry.Text;
                    Add(screen, enabled, $"Entry «{entry.Placeholder}»: {shown}", typed => entry.Text = typed);
                    return;
                case Picker picker:
                    var items = string.Join(", ", picker.Items.Select((item, i) => $"{i + 1}) {item}"));
                    Add(screen, enabled, $"Picker «{picker.Title}»: {(picker.SelectedIndex >= 0 ? picker.Items[picker.SelectedIndex] : "")} [{items}]", typed =>
                        picker.SelectedIndex = int.TryParse(typed, out var i) ? i - 1 : picker.Items.IndexOf(typed));
                    return;
                case DatePicker date:
                    Add(screen, enabled, "DatePicker: " + date.Date.ToString("yyyy-MM-dd"), typed =>
                        date.Date = DateTime.ParseExact(typed, "yyyy-MM-dd", CultureInfo.InvariantCulture));
                    return;
                case Switch toggle:
                    Add(screen, enabled, "Switch: " + (toggle.IsToggled ? "on" : "off"), _ => toggle.IsToggled = !toggle.IsToggled);
                    return;
                case Button button:
                    Add(screen, enabled, $"Button [{button.Text}]", _ => button.SendClicked());
                    return;
                case Image image when image.Source != null:
                    Add(screen, enabled, "Image: " + Source(image.Source), null);
                    return;
                case ActivityIndicator indicator:
                    if (indicator.IsRunning)
                    {
                        Add(screen, enabled, "ActivityIndicator: running", null);
                    }
                    return;
                case ListView list:
                    var cells = list.TemplatedItems;
                    for (var i = 0; i < cells.Count; i++)
                    {
                        var row = i;
                        var cell = cells[row];
                        var view = (cell as ViewCell)?.View;
                        var taps = view == null ? new List<(View, TapGestureRecognizer)>() : Taps(view).ToList();
                        Add(screen, enabled, "Row: " + (view == null ? cell.BindingContext?.ToString() : Texts(view)), _ =>
                        {
                            list.NotifyRowTapped(row, cell);
                            taps.ForEach(t => t.Item2.SendTapped(t.Item1));
                        });
                    }
                    return;
            }
            foreach (var child in ((IElementController)element).LogicalChildren.ToList())
            {
                Walk(child, enabled, screen);
            }
        }

        private void Add(StringBuilder screen, bool enabled, string line, Action<string> touch)
        {
            _targets.Add((enabled, touch));
            screen.AppendLine($"{_targets.Count,3} {line}{(enabled || touch == null ? "" : " (disabled)")}");
        }

        private static string Source(ImageSource source) => source switch
        {
            FileImageSource file => file.File,
            UriImageSource uri => uri.Uri.ToString(),
            _ => "(stream)"
        };

        private static IEnumerable<Element> Descendants(Element element) =>
            ((IElementController)element).LogicalChildren.SelectMany(c => Enumerable.Prepend(Descendants(c), c));

        private static string Texts(Element element) => string.Join(" | ", Descendants(element).Select(e => e switch
        {
            Label label => label.Text ?? label.FormattedText?.ToString(),
            Image image when image.Source != null => "Image: " + Source(image.Source),
            _ => null
        }).Where(t => !string.IsNullOrEmpty(t)));

        private static IEnumerable<(View, TapGestureRecognizer)> Taps(View view) =>
            Enumerable.Prepend(Descendants(view), view).OfType<View>().SelectMany(v => v.GestureRecognizers.OfType<TapGestureRecognizer>().Select(t => (v, t)));

        /// <summary>
        /// An open alert, action sheet or prompt. A choice is answered by its number or its text;
        /// a prompt takes any text, and its cancel button's text cancels it.
        /// </summary>
        private sealed class Dialog
        {
            private readonly string _title;
            private readonly string _message;
            private readonly string[] _choices;
            private readonly Action<string> _answer;
            private readonly bool _prompt;

            public Dialog(string title, string message, string[] choices, Action<string> answer, bool prompt = false)
            {
                _title = title;
                _message = message;
                _choices = choices.Where(c => c != null).ToArray();
                _answer = answer;
                _prompt = prompt;
            }

            public void Render(StringBuilder screen)
            {
                screen.AppendLine($"** {_title}: {_message}");
                screen.AppendLine((_prompt ? "** type a value, or " : "** ") + string.Join("  ", _choices.Select((c, i) => $"{i + 1}) {c}")));
            }

            public bool Answer(string line)
            {
                var choice = int.TryParse(line, out var i) && i >= 1 && i <= _choices.Length && !_prompt ? _choices[i - 1] : line;
                if (!_prompt && !_choices.Contains(choice))
                {
                    return false;
                }
                _answer(choice);
                return true;
            }
        }
    }
}
