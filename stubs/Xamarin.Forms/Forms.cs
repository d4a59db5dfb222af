// Stand-in for Xamarin.Forms (not served here): the types and members that the app's code and XAML use,
// with navigation stacks, bindings and one main thread, as the jobs rest on them. Nothing is drawn: host/ prints the pages.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Threading.Tasks;
using Xamarin.Forms.Xaml;

namespace Xamarin.Forms
{
    [AttributeUsage(AttributeTargets.Class)]
    public sealed class ContentPropertyAttribute : Attribute
    {
        public ContentPropertyAttribute(string name) { Name = name; }
        public string Name { get; }
    }

    public class BindableObject
    {
        object bindingContext;
        internal readonly Dictionary<PropertyInfo, Binding> Bindings = new Dictionary<PropertyInfo, Binding>();

        public object BindingContext
        {
            get => bindingContext;
            set { bindingContext = value; OnBindingContextChanged(); }
        }

        /// <summary>
        /// Each binding is evaluated once, when BindingContext is assigned, and its value is
        /// converted to the property's type with XamlLoader.ConvertTo; nothing here listens to
        /// INotifyPropertyChanged, as Xamarin.Forms bindings do.
        /// </summary>
        protected virtual void OnBindingContextChanged()
        {
            foreach (var binding in Bindings)
                if (binding.Value.TryEvaluate(bindingContext, out var value))
                    binding.Key.SetValue(this, XamlLoader.ConvertTo(value, binding.Key.PropertyType));
        }
    }

    public class Element : BindableObject
    {
        internal Dictionary<string, object> NameScope;
        public string StyleId { get; set; }
        public Element Parent { get; internal set; }
        public virtual IEnumerable<Element> LogicalChildren => Enumerable.Empty<Element>();

        protected override void OnBindingContextChanged()
        {
            base.OnBindingContextChanged();
            // Every logical child is given the parent's context, even one that was set on the
            // child itself; Xamarin.Forms keeps a context set directly on a child.
            foreach (var child in LogicalChildren) child.BindingContext = BindingContext;
        }
    }

    public static class NameScopeExtensions
    {
        public static T FindByName<T>(this Element element, string name) =>
            element.NameScope != null && element.NameScope.TryGetValue(name, out var found) && found is T t ? t : default;
    }

    public class VisualElement : Element
    {
        public bool IsVisible { get; set; } = true;
        public bool IsEnabled { get; set; } = true;
        public double HeightRequest { get; set; } = -1;
        public Color BackgroundColor { get; set; }
    }

    public class View : VisualElement
    {
        public IList<GestureRecognizer> GestureRecognizers { get; } = new List<GestureRecognizer>();
    }

    [ContentProperty("Children")]
    public class Layout<T> : View where T : View
    {
        public IList<T> Children { get; } = new List<T>();
        public override IEnumerable<Element> LogicalChildren => Children;
    }

    public class StackLayout : Layout<View> { }

    public class Grid : Layout<View> { }

    [ContentProperty("Content")]
    public class ContentView : View
    {
        public View Content { get; set; }
        public override IEnumerable<Element> LogicalChildren => Content == null ? Enumerable.Empty<Element>() : new[] { Content };
    }

    public class Frame : ContentView { }

    public class ScrollView : ContentView { }

    public class BoxView : View { }

    public class Label : View
    {
        public string Text { get; set; }
        public Color TextColor { get; set; }
    }

    public class Button : View
    {
        public string Text { get; set; }
        public event EventHandler Clicked;
        public void SendClicked() { if (IsEnabled) Clicked?.Invoke(this, EventArgs.Empty); }
    }

    public class InputView : View
    {
        public string Text { get; set; }
        public string Placeholder { get; set; }
    }

    public class Entry : InputView { }

    public class Editor : InputView { }

    public class Image : View
    {
        public ImageSource Source { get; set; }
    }

    public class Picker : View
    {
        IList itemsSource;
        int selectedIndex = -1;

        public string Title { get; set; }
        public BindingBase ItemDisplayBinding { get; set; }
        public event EventHandler SelectedIndexChanged;

        public IList ItemsSource
        {
            get => itemsSource;
            set { itemsSource = value; SelectedIndex = Math.Min(selectedIndex, (value?.Count ?? 0) - 1); }
        }

        public int SelectedIndex
        {
            get => selectedIndex;
            set
            {
                if (selectedIndex == value) return;
                selectedIndex = value;
                SelectedIndexChanged?.Invoke(this, EventArgs.Empty);
            }
        }

        public object SelectedItem => selectedIndex >= 0 ? itemsSource[selectedIndex] : null;

        public IList<string> Items => (itemsSource ?? new object[0]).Cast<object>()
            .Select(item => ItemDisplayBinding is Binding b && b.TryEvaluate(item, out var shown) ? Convert.ToString(shown) : Convert.ToString(item)).ToList();
    }

    public class ItemTappedEventArgs : EventArgs
    {
        public ItemTappedEventArgs(object group, object item) { Group = group; Item = item; }
        public object Group { get; }
        public object Item { get; }
    }

    public class ListView : View
    {
        public object Header { get; set; }
        public object Footer { get; set; }
        public bool IsRefreshing { get; set; }
        public bool IsPullToRefreshEnabled { get; set; }
        public event EventHandler Refreshing;
        public override IEnumerable<Element> LogicalChildren => new[] { Header, Footer }.OfType<Element>();
    }

    public class GestureRecognizer : Element { }

    public class TapGestureRecognizer : GestureRecognizer
    {
        public int NumberOfTapsRequired { get; set; } = 1;
        public event EventHandler Tapped;
        public void SendTapped(View sender) => Tapped?.Invoke(sender, EventArgs.Empty);
    }

    public enum ToolbarItemOrder { Default, Primary, Secondary }

    public class ToolbarItem : Element
    {
        public string Text { get; set; }
        public ToolbarItemOrder Order { get; set; }
        public ImageSource IconImageSource { get; set; }
        public event EventHandler Clicked;
        public void Activate() => Clicked?.Invoke(this, EventArgs.Empty);
    }

    public class DataTemplate
    {
        readonly Func<object> loadTemplate;
        public DataTemplate(Func<object> loadTemplate) { this.loadTemplate = loadTemplate; }
        public object CreateContent() => loadTemplate();
    }

    public abstract class BindingBase
    {
        public string StringFormat { get; set; }
    }

    public class Binding : BindingBase
    {
        public string Path { get; set; } = ".";

        internal bool TryEvaluate(object source, out object value)
        {
            value = source;
            if (source == null) return false;
            // A Path other than "." names one public property of the source; a dotted or indexed
            // path finds none and the binding is skipped, whereas Xamarin.Forms follows such
            // paths.
            if (Path != ".")
            {
                var property = source.GetType().GetProperty(Path);
                if (property == null) return false;
                value = property.GetValue(source);
            }
            if (StringFormat != null) value = string.Format(StringFormat, value);
            return true;
        }

        // "{Binding Path, StringFormat='...'}"
        internal static Binding Parse(string markup)
        {
            var binding = new Binding();
            var parts = new List<string> { "" };
            bool quoted = false;
            foreach (var c in markup.Substring(8, markup.Length - 9))
            {
                if (c == '\'') quoted = !quoted;
                else if (c == ',' && !quoted) parts.Add("");
                else parts[parts.Count - 1] += c;
            }
            foreach (var part in parts.Select(p => p.Trim()))
            {
                if (part.StartsWith("StringFormat=")) binding.StringFormat = part.Substring(13);
                else if (part.StartsWith("Path=")) binding.Path = part.Substring(5);
                else if (part.Length > 0) binding.Path = part;
            }
            return binding;
        }
    }

    public struct Color
    {
        readonly string name;
        internal Color(string name) { this.name = name; }
        /// <summary>
        /// The hex text is kept as given, without parsing or checking, and ToString returns it;
        /// Xamarin.Forms parses it into color components.
        /// </summary>
        public static Color FromHex(string hex) => new Color(hex);
        public static readonly Color Transparent = new Color("Transparent"), White = new Color("White"),
            Black = new Color("Black"), Red = new Color("Red"), Green = new Color("Green");
        public override string ToString() => name;
    }

    public class ImageSource
    {
        readonly string text;
        internal ImageSource(string text) { this.text = text; }
        public static ImageSource FromFile(string file) => new FileImageSource(file);
        public static ImageSource FromUri(Uri uri) => new ImageSource("Uri: " + uri);
        public static implicit operator ImageSource(string source) =>
            Uri.TryCreate(source, UriKind.Absolute, out var uri) && uri.Scheme.StartsWith("http") ? FromUri(uri) : FromFile(source);
        public override string ToString() => text;
    }

    public sealed class FileImageSource : ImageSource
    {
        public FileImageSource(string file) : base("File: " + file) { File = file; }
        public string File { get; }
    }

    public class Keyboard
    {
        public static Keyboard Default { get; } = new Keyboard();
    }

    public enum TargetIdiom { Unsupported, Phone, Tablet, Desktop, TV, Watch }

    public static class Device
    {
        /// <summary>
        /// Always Phone here; Xamarin.Forms reports the idiom of the running device.
        /// </summary>
        public static TargetIdiom Idiom => TargetIdiom.Phone;
        /// <summary>
        /// The action waits in MainLoop's queue and runs only while MainLoop.Run drains it, instead
        /// of on a platform UI thread.
        /// </summary>
        public static void BeginInvokeOnMainThread(Action action) => MainLoop.Instance.Post(_ => action(), null);
    }

    // The phone's main thread: pages are made and handlers run on it, and awaits resume on it.
    // Run(action) runs the action there, then runs what is queued until no async handler is pending.
    public sealed class MainLoop : SynchronizationContext
    {
        internal static readonly MainLoop Instance = new MainLoop();
        readonly Queue<Action> queue = new Queue<Action>();
        int pending;

        public override void Post(SendOrPostCallback callback, object state)
        {
            lock (queue) { queue.Enqueue(() => callback(state)); Monitor.PulseAll(queue); }
        }

        public override void OperationStarted() { lock (queue) pending++; }

        public override void OperationCompleted() { lock (queue) { pending--; Monitor.PulseAll(queue); } }

        public static void Run(Action action)
        {
            var previous = Current;
            SetSynchronizationContext(Instance);
            try
            {
                Instance.Post(_ => action(), null);
                for (var next = Instance.Next(); next != null; next = Instance.Next()) next();
            }
            finally { SetSynchronizationContext(previous); }
        }

        Action Next()
        {
            lock (queue)
            {
                while (queue.Count == 0 && pending > 0) Monitor.Wait(queue);
                return queue.Count > 0 ? queue.Dequeue() : null;
            }
        }
    }

    public class Application : Element
    {
        public Application() { Current = this; }
        public static Application Current { get; set; }
        public Page MainPage { get; set; }
    }

    public interface INavigation
    {
        IReadOnlyList<Page> NavigationStack { get; }
        IReadOnlyList<Page> ModalStack { get; }
        Task PushAsync(Page page);
        Task PushModalAsync(Page page);
        Task<Page> PopAsync();
        Task<Page> PopModalAsync();
        Task PopToRootAsync();
    }

    public class Page : VisualElement
    {
        public string Title { get; set; }
        public IList<ToolbarItem> ToolbarItems { get; } = new List<ToolbarItem>();
        /// <summary>
        /// Every page gets the app's MainPage as its navigation, or null when MainPage is not a
        /// NavigationPage; in Xamarin.Forms each page has its own INavigation for the stack holding
        /// it.
        /// </summary>
        public INavigation Navigation => Application.Current.MainPage as NavigationPage;

        /// <summary>
        /// The result is true only when the typed line equals accept, ignoring case; any other line
        /// or end of input gives false, as Cancel would.
        /// </summary>
        public Task<bool> DisplayAlert(string title, string message, string accept, string cancel) =>
            Task.FromResult(string.Equals(Dialog.Ask($"[alert] {title}: {message} [{accept} | {cancel}]"), accept, StringComparison.OrdinalIgnoreCase));

        public Task<string> DisplayPromptAsync(string title, string message, string accept = "OK", string cancel = "Cancel",
            string placeholder = null, int maxLength = -1, Keyboard keyboard = null, string initialValue = "")
        {
            // placeholder, maxLength, keyboard and initialValue are ignored, and an empty line
            // gives null as Cancel does; Xamarin.Forms returns null only for Cancel.
            var answer = Dialog.Ask($"[prompt] {title}: {message} [{accept} | {cancel}]");
            return Task.FromResult(string.IsNullOrEmpty(answer) ? null : answer);
        }

        protected virtual void OnAppearing() { }
        protected virtual void OnDisappearing() { }
        public void SendAppearing() => OnAppearing();
        public void SendDisappearing() => OnDisappearing();
    }

    [ContentProperty("Content")]
    public class ContentPage : Page
    {
        public View Content { get; set; }
        public override IEnumerable<Element> LogicalChildren => Content == null ? Enumerable.Empty<Element>() : new[] { Content };
    }

    public class NavigationPage : Page, INavigation
    {
        readonly List<Page> stack = new List<Page>(), modal = new List<Page>();

        public NavigationPage(Page root) { stack.Add(root); }

        public IReadOnlyList<Page> NavigationStack => stack;
        public IReadOnlyList<Page> ModalStack => modal;
        Page Top => modal.Count > 0 ? modal[modal.Count - 1] : stack[stack.Count - 1];

        protected override void OnAppearing() => Top.SendAppearing();

        Task Show(List<Page> pages, Page page)
        {
            var covered = Top;
            pages.Add(page);
            covered.SendDisappearing();
            page.SendAppearing();
            return Task.CompletedTask;
        }

        Task<Page> Hide(List<Page> pages, int keep)
        {
            if (pages.Count <= keep) return Task.FromResult<Page>(null);
            var popped = pages[pages.Count - 1];
            pages.RemoveRange(keep, pages.Count - keep);
            popped.SendDisappearing();
            Top.SendAppearing();
            return Task.FromResult(popped);
        }

        public Task PushAsync(Page page) => Show(stack, page);
        public Task PushModalAsync(Page page) => Show(modal, page);
        public Task<Page> PopAsync() => Hide(stack, Math.Max(1, stack.Count - 1));
        public Task<Page> PopModalAsync() => Hide(modal, Math.Max(0, modal.Count - 1));
        public Task PopToRootAsync() => Hide(stack, 1);
    }

    // The console is the phone's dialog layer: a question is printed and the user's answer read as one line.
    static class Dialog
    {
        internal static string Ask(string question)
        {
            Console.WriteLine(question);
            return Console.ReadLine()?.Trim();
        }
    }
}

namespace Xamarin.Forms.PlatformConfiguration
{
    public sealed class Android { }
}

namespace Xamarin.Forms.PlatformConfiguration.AndroidSpecific
{
    public enum WindowSoftInputModeAdjust { Pan, Resize, Unspecified }
}
