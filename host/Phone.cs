// Stands in for the phone: the platform's part of the app (what MainActivity's LoadApplication does) and its screen,
// as text. It points the app's links at the shop server stand-in, starts App on the main thread and shows its MainPage;
// after each action it prints the page on top, then reads one command a line:
//   tap NAME | type NAME TEXT | pick NAME N | item NAME N | back
// A dialog's question is answered on the next line.
using System.Collections;
using System.Runtime.InteropServices;
using System.Text;
using CarouselView.FormsPlugin.Abstractions;
using DLToolkit.Forms.Controls;
using ECommerceApp;
using ECommerceApp.Libraries;
using Xamarin.Forms;

/// <summary>
/// Start builds the app, Do turns one command into an event on a control of the top page, and
/// Screen prints that page with each control's StyleId, the name that commands use.
/// </summary>
public static class Phone
{
    public static void Main(string[] args)
    {
        var url = args.Length > 0 ? args[0] : new ShopServer().Url;
        // 130 and 143 are 128 plus the numbers of SIGINT (2) and SIGTERM (15), the shell's exit
        // codes for a process ended by those signals.
        using var interrupt = PosixSignalRegistration.Create(PosixSignal.SIGINT, _ => Environment.Exit(130));
        using var terminate = PosixSignalRegistration.Create(PosixSignal.SIGTERM, _ => Environment.Exit(143));
        var app = Start(url);
        Console.WriteLine(Screen(Top(app)));
        for (var command = Console.ReadLine(); command != null; command = Console.ReadLine())
        {
            MainLoop.Run(() => Do(app, command));
            Console.WriteLine(Screen(Top(app)));
        }
    }

    public static App Start(string serverUrl)
    {
        // These are set before App is constructed, so whatever it builds already sees these
        // addresses; RateLink is the bare root, where the rate service's latest path is served.
        MobileConfig.AppLink = serverUrl + "mobile/";
        MobileConfig.TechLink = serverUrl + "mobile/techapi.aspx";
        MobileConfig.RateLink = serverUrl;
        App app = null;
        MainLoop.Run(() =>
        {
            app = new App();
            app.MainPage.SendAppearing();
        });
        return app;
    }

    /// <summary>
    /// A modal covers the navigation stack, so the newest modal is on top; with no modal, the last
    /// pushed page is on top.
    /// </summary>
    public static Page Top(App app) => app.MainPage.Navigation.ModalStack.LastOrDefault() ?? app.MainPage.Navigation.NavigationStack.Last();

    public static void Do(App app, string command)
    {
        // At most three parts, so TEXT keeps its spaces: 'type txtFullName Sam Okello' gives
        // words[2] = 'Sam Okello'.
        var words = command.Split(' ', 3);
        var page = Top(app);
        var target = words.Length > 1 ? page.FindByName<object>(words[1]) : null;
        switch (words[0], target)
        {
            case ("tap", Button button): button.SendClicked(); break;
            case ("tap", ToolbarItem toolbarItem): toolbarItem.Activate(); break;
            case ("tap", TapGestureRecognizer tap): tap.SendTapped((View)tap.Parent); break;
            // No control has that name, or the line has one word, so the rest of the line is taken
            // as visible text: 'tap Refresh Info' tries the toolbar items, then the Buttons in the
            // page's tree, for exactly that text.
            case ("tap", null):
                var text = command.Length > 4 ? command.Substring(4) : "";
                if (page.ToolbarItems.FirstOrDefault(t => t.Text == text) is ToolbarItem item) item.Activate();
                else if (Views(page).OfType<Button>().FirstOrDefault(b => b.Text == text) is Button labelled) labelled.SendClicked();
                else Console.WriteLine("nothing to tap: " + text);
                break;
            case ("type", InputView input): input.Text = words.Length > 2 ? words[2] : ""; break;
            case ("pick", Picker picker) when words.Length > 2: picker.SelectedIndex = int.Parse(words[2]); break;
            // The index counts FlowItemsSource the way Screen numbers its rows, and the item
            // reaches FlowItemTapped handlers such as FullMenu's.
            case ("item", FlowListView list) when words.Length > 2: list.FlowPerformTap(list, list.FlowItemsSource[int.Parse(words[2])]); break;
            case ("item", CarouselViewControl carousel) when words.Length > 2:
                // Carousel items aren't views here, so item N's view is built from ItemTemplate
                // and its first view with a gesture recognizer is tapped; that recognizer must be
                // a TapGestureRecognizer.
                var content = (View)carousel.ItemTemplate.CreateContent();
                content.BindingContext = carousel.ItemsSource.Cast<object>().ElementAt(int.Parse(words[2]));
                var photo = Views(content).OfType<View>().First(v => v.GestureRecognizers.Count > 0);
                ((TapGestureRecognizer)photo.GestureRecognizers[0]).SendTapped(photo);
                break;
            case ("back", _):
                // Pops in the order Top reads, so back removes the page that Top returns.
                if (app.MainPage.Navigation.ModalStack.Count > 0) app.MainPage.Navigation.PopModalAsync();
                else app.MainPage.Navigation.PopAsync();
                break;
            default: Console.WriteLine("unknown command: " + command); break;
        }
    }

    static IEnumerable<Element> Views(Element element) => element.LogicalChildren.SelectMany(Views).Prepend(element);

    public static string Screen(Page page)
    {
        var screen = new StringBuilder($"== {page.Title} ==\n");
        if (page.ToolbarItems.Count > 0)
            screen.AppendLine("toolbar: " + string.Join(" | ", page.ToolbarItems.Select(t => $"{t.Text ?? t.IconImageSource?.ToString()} ({t.StyleId})")));
        foreach (var child in page.LogicalChildren) Show(child, screen);
        return screen.ToString();
    }

    /// <summary>
    /// Hidden elements are skipped along with their subtrees; a matched case prints its line and
    /// still visits the children, except FlowListView, which returns after its rows.
    /// </summary>
    static void Show(Element element, StringBuilder screen)
    {
        if (element is VisualElement { IsVisible: false }) return;
        var name = element.StyleId == null ? "" : element.StyleId + ": ";
        switch (element)
        {
            case Label label when !string.IsNullOrEmpty(label.Text): screen.AppendLine(label.Text); break;
            case Button button: screen.AppendLine($"{name}[{button.Text}]{(button.IsEnabled ? "" : " (disabled)")}"); break;
            case Image image when element.StyleId != null: screen.AppendLine(name + image.Source); break;
            // Only null text shows the placeholder in parentheses; empty text prints just the
            // name.
            case InputView input: screen.AppendLine($"{name}{input.Text ?? "(" + input.Placeholder + ")"}"); break;
            case Picker picker:
                screen.AppendLine($"{name}{picker.Title} {string.Join(" | ", picker.Items.Select((text, i) => $"{i}. {text}"))}; chosen: {(picker.SelectedIndex < 0 ? "none" : picker.Items[picker.SelectedIndex])}");
                break;
            case FlowListView list:
                if (list.Header is Element header) Show(header, screen);
                // The list builds no row views of its own here, so each item's row is made from
                // FlowColumnTemplate and its non-empty labels are joined, e.g. 'lv_menuList 0.
                // Change Password'; a null source prints no rows.
                var rows = list.FlowItemsSource ?? new ArrayList();
                for (int i = 0; i < rows.Count; i++)
                {
                    var row = (Element)list.FlowColumnTemplate.CreateContent();
                    row.BindingContext = rows[i];
                    var texts = Views(row).OfType<Label>().Where(l => !string.IsNullOrEmpty(l.Text)).Select(l => l.Text);
                    screen.AppendLine($"{list.StyleId} {i}. {string.Join(" | ", texts)}");
                }
                if (list.Footer is Element footer) Show(footer, screen);
                return;
        }
        foreach (var child in element.LogicalChildren) Show(child, screen);
    }
}
