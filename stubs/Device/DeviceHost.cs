/*
 * The headless phone. It starts the server stand-in (unless given another server), starts the app
 * as Android does, and then acts as the person holding the phone: it types, taps, picks, answers
 * alerts, scans and speaks, and prints the screen as text after each command.
 */
using System.Collections;
using System.Reflection;
using System.Text;
using System.Text.RegularExpressions;
using Android.Runtime;
using Microsoft.AspNetCore.Builder;
using Microsoft.Maui.Controls.Internals;
using Microsoft.Maui.Dispatching;
using SOLDETRO.Server;

namespace SOLDETRO.Device;

public class DeviceHost : IDisposable
{
    public string Home { get; }
    public string ServerUrl { get; private set; }
    /// <summary>The server stand-in started in-process, when no other server was named.</summary>
    public WebApplication Server { get; private set; }
    /// <summary>Every alert, action sheet and prompt shown, with the answer given.</summary>
    public List<string> Dialogs { get; } = new();

    readonly string dataFile;
    readonly Queue<string> answers = new();
    readonly List<string> dialogsSinceLastScreen = new();
    readonly List<string> earlierScreens = new();
    Page lastShown, appeared;
    MainThread main;
    SynchronizationContext previousContext;
    IMauiContext mauiContext;
    Window window;

    public DeviceHost(string home = null, string serverUrl = null, string dataFile = null)
    {
        Home = Directory.CreateDirectory(home ?? Path.Combine(Path.GetTempPath(), "soldetro-device-" + Guid.NewGuid().ToString("N"))).FullName;
        ServerUrl = serverUrl;
        this.dataFile = dataFile;
    }

    public static TimeSpan Patience { get; set; } = TimeSpan.FromSeconds(90);

    /// <summary>Starts the server if needed, then the app as Android does; returns the first screen.</summary>
    public string Start()
    {
        // The app and the in-process server both wait on pool threads (the app's calls are synchronous):
        // enough of them from the start, so that neither waits for the pool to grow.
        ThreadPool.SetMinThreads(Math.Max(32, Environment.ProcessorCount), 32);
        if (ServerUrl == null)
        {
            Server = ServerHost.Start(dataFile);
            ServerUrl = Server.Urls.First();
        }
        main = new MainThread();
        previousContext = SynchronizationContext.Current;
        SynchronizationContext.SetSynchronizationContext(main);
        DispatcherProvider.SetCurrent(new DeviceDispatcher(main));
        Essentials.Plug(Home);
        Patches.Apply();
        DependencyService.Register<IFontNamedSizeService, FontSizes>();
        Patches.PageAppearing = AttachPage;
        Patches.MainPageLeaving = page => { if (page != lastShown) earlierScreens.Add(Render(Unwrap(page))); };
        if (!ServerUrl.EndsWith("/")) ServerUrl += "/";
        Preferences.Set("server", ServerUrl);
        return Do(() =>
        {
            NewProcess();
            var application = new MainApplication(IntPtr.Zero, JniHandleOwnership.DoNotTransfer);
            application.OnCreate();
            var activity = new MainActivity();
            typeof(MainActivity).GetMethod("OnCreate", BindingFlags.Instance | BindingFlags.NonPublic, new[] { typeof(Android.OS.Bundle) })
                .Invoke(activity, new object[] { null });
            mauiContext = new MauiContext(new DeviceServices(application.Services, this));
            window = (Window)((IApplication)application.Application).CreateWindow(new ActivationState(mauiContext));
            var handler = new WindowHandler();
            handler.SetMauiContext(mauiContext);
            window.Handler = handler;
            window.PropertyChanged += (s, e) => { if (e.PropertyName == nameof(Window.Page)) AttachPage(); };
            AttachPage();
        });
    }

    static List<(FieldInfo field, object value)> firstStatics;

    /// <summary>Android starts the app in a new process: the app's static fields get back the values
    /// they had at the first start (a list gets a new copy of what it held then).</summary>
    static void NewProcess()
    {
        var fields = typeof(MainApplication).Assembly.GetTypes()
            .Where(t => !t.Name.Contains('<') && !t.IsGenericTypeDefinition)
            .SelectMany(t => t.GetFields(BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
            .Where(f => !f.IsLiteral && !f.IsInitOnly);
        static object Fresh(object value) => value is IList list && !list.GetType().IsArray
            ? Activator.CreateInstance(list.GetType(), list) : value;
        if (firstStatics == null)
        {
            firstStatics = fields.Select(f => (f, Fresh(f.GetValue(null)))).ToList();
            return;
        }
        foreach (var (field, value) in firstStatics)
            field.SetValue(null, Fresh(value));
    }

    void AttachPage() => AttachPage(window.Page);

    /// <summary>Gives a page a handler, as the platform does when it shows it (alerts wait for one), once
    /// the window has its own (the window's page hands the window's context to the alerts then).</summary>
    void AttachPage(Page page)
    {
        if (page == null || page.Handler != null || window?.Handler == null) return;
        var handler = new PageHandler();
        handler.SetMauiContext(mauiContext);
        page.Handler = handler;
    }

    /// <summary>Runs an action on the phone's main thread, waits until the app is idle (the page now
    /// shown has had its Appearing, the one it replaced its Disappearing), returns the screen.</summary>
    public string Do(Action action)
    {
        main.Enqueue(action);
        main.RunUntilIdle(Patience);
        // Appearing and Disappearing come from this loop, not from a platform. When the page now
        // shown differs from the one that last appeared, it attaches a handler, sends Disappearing
        // to the old page and Appearing to the new one, then drains the queue again. It does this
        // up to five times, since an Appearing handler may navigate again.
        for (int i = 0; i < 5 && CurrentPage() is Page page && page != appeared; i++)
        {
            var gone = appeared;
            appeared = page;
            main.Enqueue(() => { AttachPage(page); gone?.SendDisappearing(); page.SendAppearing(); });
            main.RunUntilIdle(Patience);
        }
        return Screen();
    }

    #region Dialogs
    /// <summary>
    /// Unlike a MAUI alert, whose task completes only when the person taps a button, this one
    /// completes at once with the next queued answer. It accepts when there is no answer, when the
    /// alert has no Cancel button, when the answer is "yes" or when it equals the Accept text; any
    /// other answer picks Cancel. Example: Accept "Delete", Cancel "Keep" and answer "Keep" give
    /// false.
    /// </summary>
    internal Task<bool> ShowAlert(Page page, AlertArguments a)
    {
        string answer = answers.Count > 0 ? answers.Dequeue() : null;
        bool accept = a.Cancel == null || answer == null || answer.Equals("yes", StringComparison.OrdinalIgnoreCase) || answer == a.Accept;
        Log($"[alert] {a.Title}: {a.Message} -> {(accept ? a.Accept ?? "OK" : a.Cancel)}");
        return Task.FromResult(accept);
    }

    /// <summary>
    /// Completes at once instead of waiting for a tap. With no queued answer it picks the first
    /// button, or Cancel when there are none. "no" gives Cancel, and an answer matching a button
    /// case-insensitively gives that button. An answer matching no button is returned as typed,
    /// which a real action sheet could not return.
    /// </summary>
    internal Task<string> ShowActionSheet(Page page, ActionSheetArguments a)
    {
        string answer = answers.Count > 0 ? answers.Dequeue() : null;
        var buttons = a.Buttons?.ToList() ?? new List<string>();
        string choice = answer == null ? buttons.FirstOrDefault() ?? a.Cancel
            : answer.Equals("no", StringComparison.OrdinalIgnoreCase) ? a.Cancel
            : buttons.FirstOrDefault(b => b.Equals(answer, StringComparison.OrdinalIgnoreCase)) ?? answer;
        Log($"[choice] {a.Title}: {string.Join(" / ", buttons)} -> {choice}");
        return Task.FromResult(choice);
    }

    /// <summary>
    /// Completes at once instead of waiting for input. With no queued answer it returns the initial
    /// value, or an empty string when there is none. The answer "no" gives null, as a cancelled
    /// MAUI prompt does.
    /// </summary>
    internal Task<string> ShowPrompt(Page page, PromptArguments a)
    {
        string answer = answers.Count > 0 ? answers.Dequeue() : a.InitialValue ?? "";
        Log($"[prompt] {a.Title}: {a.Message} -> {answer}");
        return Task.FromResult(answer.Equals("no", StringComparison.OrdinalIgnoreCase) ? null : answer);
    }

    void Log(string line)
    {
        Dialogs.Add(line);
        dialogsSinceLastScreen.Add(line);
    }
    #endregion

    #region Commands
    public string Type(string name, string text) => Do(() => Find<InputView>(name).Text = text);

    public string Tap(string nameOrText) => Do(() => TapElement(nameOrText));

    public string Pick(string name, string choice) => Do(() =>
    {
        switch (Find<View>(name))
        {
            case Picker picker:
                int i = picker.Items.IndexOf(choice);
                if (i < 0) i = picker.Items.ToList().FindIndex(x => x.Contains(choice, StringComparison.OrdinalIgnoreCase));
                if (i < 0) throw new ArgumentException($"{name} has no choice {choice}");
                picker.SelectedIndex = i;
                break;
            case DatePicker date:
                date.Date = DateTime.Parse(choice);
                break;
            case TimePicker time:
                time.Time = TimeSpan.Parse(choice);
                break;
            default:
                throw new ArgumentException($"{name} is not a picker");
        }
    });

    public string Select(string name, string item) => Do(() =>
    {
        var list = Find<ItemsView>(name, required: false) as View ?? Find<ListView>(name);
        var found = Items(list).FirstOrDefault(x => x.text.Contains(item, StringComparison.OrdinalIgnoreCase));
        if (found.view == null) throw new ArgumentException($"{name} has no item {item}");
        Choose(list, found.item, found.view);
    });

    public string Check(string name) => Do(() =>
    {
        switch (Find<View>(name))
        {
            case CheckBox box: box.IsChecked = !box.IsChecked; break;
            case Switch sw: sw.IsToggled = !sw.IsToggled; break;
            case RadioButton radio: radio.IsChecked = true; break;
            default: throw new ArgumentException($"{name} can't be checked");
        }
    });

    public string Menu(string title) => Do(() =>
    {
        var shell = window.Page as Shell ?? throw new InvalidOperationException("no menu on this screen");
        var item = shell.Items.FirstOrDefault(i => i.Title == title) ?? throw new ArgumentException($"no menu entry {title}");
        if (item.GetType().GetProperty("MenuItem", BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public)?.GetValue(item) is MenuItem menuItem)
            ((IMenuItemController)menuItem).Activate();
        else
            shell.CurrentItem = item;
    });

    public string Back() => Do(() =>
    {
        var root = window.Page;
        if (root.Navigation.ModalStack.Count > 0)
            _ = root.Navigation.PopModalAsync();
        else if (!CurrentPage().SendBackButtonPressed())
            root.SendBackButtonPressed();
    });

    /// <summary>The answer for the next alert, action sheet or prompt.</summary>
    public void Answer(string answer) => answers.Enqueue(answer);

    /// <summary>The camera sees a code.</summary>
    public string Scan(string text) => Do(() =>
    {
        var camera = Visible(CurrentPage()).FirstOrDefault(v => v.GetType().Name == "CameraView") ?? throw new InvalidOperationException("no camera on this screen");
        camera.GetType().GetMethod("Detect").Invoke(camera, new object[] { text });
    });

    /// <summary>The microphone hears what the person says.</summary>
    public string Say(string text) => Do(() =>
    {
        var speech = AppDomain.CurrentDomain.GetAssemblies().Select(a => a.GetType("CommunityToolkit.Maui.Media.SpeechToText")).First(t => t != null);
        speech.GetMethod("Hear", BindingFlags.Static | BindingFlags.Public).Invoke(null, new object[] { text });
    });

    /// <summary>The next file that the file picker hands over.</summary>
    public void File(string path) => DeviceFilePicker.Next = path;

    public string Swipe(string name, string direction) => Do(() =>
    {
        var view = Find<View>(name);
        var dir = Enum.Parse<SwipeDirection>(direction, ignoreCase: true);
        foreach (var swipe in view.GestureRecognizers.OfType<SwipeGestureRecognizer>().Where(g => g.Direction.HasFlag(dir)))
            swipe.SendSwiped(view, dir);
        // A pan on the view or on a view holding it follows the finger; a scroll view holding it scrolls
        // to its end (up) or its start (down): with no layout here, an upward swipe always moves it on.
        double dx = dir == SwipeDirection.Left ? -100 : dir == SwipeDirection.Right ? 100 : 0, dy = dir == SwipeDirection.Up ? -100 : dir == SwipeDirection.Down ? 100 : 0;
        for (Element e = view; e != null && e is not Page; e = e.Parent)
        {
            foreach (IPanGestureController pan in (e as View)?.GestureRecognizers.OfType<PanGestureRecognizer>() ?? Enumerable.Empty<PanGestureRecognizer>())
            {
                pan.SendPanStarted(e, 1);
                pan.SendPan(e, dx, dy, 1);
                pan.SendPanCompleted(e, 1);
            }
            if (e is ScrollView scroll && dy != 0)
            {
                ((IScrollViewController)scroll).SetScrolledPosition(scroll.ScrollX, dy < 0 ? Math.Max(scroll.ScrollY + 1, scroll.ContentSize.Height - scroll.Height) : 0);
                break;
            }
        }
    });

    public string Show() => Do(() => { });

    /// <summary>Runs one typed command line; returns the screen.</summary>
    public string Command(string line)
    {
        var parts = line.Trim().Split(' ', 2);
        string verb = parts[0].ToLowerInvariant(), rest = parts.Length > 1 ? parts[1] : "";
        string Arg(int i) => rest.Split(' ', 2).ElementAtOrDefault(i) ?? "";
        switch (verb)
        {
            case "type": return Type(Arg(0), Arg(1));
            case "tap": return Tap(rest);
            case "pick": return Pick(Arg(0), Arg(1));
            case "select": return Select(Arg(0), Arg(1));
            case "check": return Check(rest);
            case "menu": return Menu(rest);
            case "back": return Back();
            case "answer": Answer(rest); return Show();
            case "scan": return Scan(rest);
            case "say": return Say(rest);
            case "file": File(rest); return Show();
            case "swipe": return Swipe(Arg(0), Arg(1));
            case "show": return Show();
            default: throw new ArgumentException($"unknown command {verb}");
        }
    }
    #endregion

    #region Finding and acting
    /// <summary>The page the person sees: the top modal, else the shell's or navigation's current page.</summary>
    public Page CurrentPage()
    {
        Page page = window.Page;
        if (page.Navigation.ModalStack.Count > 0) page = page.Navigation.ModalStack.Last();
        return Unwrap(page);
    }

    static Page Unwrap(Page page)
    {
        while (true)
        {
            if (page is Shell shell)
            {
                if (shell.CurrentPage == null && shell.CurrentItem?.CurrentItem?.CurrentItem is IShellContentController content)
                    content.GetOrCreateContent();
                page = shell.CurrentPage;
            }
            else if (page is NavigationPage nav) page = nav.CurrentPage;
            else if (page is FlyoutPage flyout) page = flyout.Detail;
            else return page;
        }
    }

    /// <summary>The elements of the page that carry an x:Name, by the page's fields.</summary>
    static Dictionary<Element, string> Names(Page page)
    {
        var names = new Dictionary<Element, string>();
        for (var t = page.GetType(); t != null && t.Assembly != typeof(Page).Assembly; t = t.BaseType)
            foreach (var f in t.GetFields(BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public | BindingFlags.DeclaredOnly))
                if (f.GetValue(page) is Element e && !names.ContainsKey(e))
                    names[e] = f.Name;
        return names;
    }

    T Find<T>(string name, bool required = true) where T : class
    {
        var page = CurrentPage();
        var byName = Names(page).FirstOrDefault(p => p.Value == name).Key ?? page.FindByName(name) as Element;
        if (byName is T t) return t;
        var shown = Visible(page).OfType<T>().FirstOrDefault(v => v is InputView i && (i.Placeholder == name) || v is Picker p && p.Title == name);
        if (shown == null && required) throw new ArgumentException($"nothing named {name} on this screen");
        return shown;
    }

    static IEnumerable<VisualElement> Visible(Element root)
    {
        if (root is VisualElement v && !v.IsVisible) yield break;
        if (root is VisualElement ve) yield return ve;
        var children = root is ItemsView || root is ListView ? Enumerable.Empty<Element>()
            : ((IVisualTreeElement)root).GetVisualChildren().OfType<Element>();
        foreach (var child in children)
            foreach (var e in Visible(child))
                yield return e;
    }

    static IEnumerable<object> Source(View list) => list switch
    {
        ItemsView iv when iv is GroupableItemsView g && g.IsGrouped => (iv.ItemsSource as IEnumerable)?.Cast<object>().SelectMany(grp => ((IEnumerable)grp).Cast<object>()) ?? Enumerable.Empty<object>(),
        ItemsView iv => (iv.ItemsSource as IEnumerable)?.Cast<object>() ?? Enumerable.Empty<object>(),
        ListView lv when lv.IsGroupingEnabled => (lv.ItemsSource as IEnumerable)?.Cast<object>().SelectMany(grp => ((IEnumerable)grp).Cast<object>()) ?? Enumerable.Empty<object>(),
        ListView lv => (lv.ItemsSource as IEnumerable)?.Cast<object>() ?? Enumerable.Empty<object>(),
        _ => Enumerable.Empty<object>()
    };

    /// <summary>Each item of a list with its realized template and its text.</summary>
    static IEnumerable<(object item, View view, string text)> Items(View list)
    {
        var template = list is ItemsView iv ? iv.ItemTemplate : ((ListView)list).ItemTemplate;
        foreach (var item in Source(list))
        {
            var chosen = template is DataTemplateSelector selector ? selector.SelectTemplate(item, list) : template;
            var content = chosen?.CreateContent();
            var view = content is ViewCell cell ? cell.View : content as View ?? new Label { Text = item?.ToString() };
            view.BindingContext = item;
            if (content is Cell c) c.BindingContext = item;
            view.Parent = list;
            yield return (item, view, string.Join(" | ", Visible(view).Select(Describe).Where(s => s != null)));
        }
    }

    static void Choose(View list, object item, View view)
    {
        var tap = Visible(view).OfType<View>().SelectMany(v => v.GestureRecognizers.OfType<TapGestureRecognizer>().Select(g => (v, g))).FirstOrDefault();
        if (list is ListView lv)
        {
            var items = Source(lv).ToList();
            lv.NotifyRowTapped(0, items.IndexOf(item), new ViewCell { View = view, BindingContext = item });
        }
        else if (list is SelectableItemsView sel && sel.SelectionMode != SelectionMode.None)
            sel.SelectedItem = item;
        if (tap.g != null) SendTapped(tap.g, tap.v);
    }

    static void SendTapped(TapGestureRecognizer tap, View view) =>
        typeof(TapGestureRecognizer).GetMethod("SendTapped", BindingFlags.Instance | BindingFlags.NonPublic)
            .Invoke(tap, new object[] { view, null });

    void TapElement(string target)
    {
        var page = CurrentPage();
        var names = Names(page);
        var visible = Visible(page).ToList();
        var element = names.FirstOrDefault(p => p.Value == target && visible.Contains(p.Key)).Key as VisualElement
            ?? visible.FirstOrDefault(v => v is Button b && b.Text == target || v is Label l && Text(l) == target || v is ImageButton && names.GetValueOrDefault(v) == target);
        if (element != null)
        {
            switch (element)
            {
                case Button b: b.SendClicked(); return;
                case ImageButton ib: ((IButtonController)ib).SendClicked(); return;
                case CheckBox cb: cb.IsChecked = !cb.IsChecked; return;
            }
            for (Element e = element; e != null && e != page; e = e.Parent)
                if (e is View v && v.GestureRecognizers.OfType<TapGestureRecognizer>().FirstOrDefault() is TapGestureRecognizer tap)
                {
                    SendTapped(tap, v);
                    return;
                }
            throw new ArgumentException($"{target} can't be tapped");
        }
        foreach (var web in visible.OfType<WebView>())
            foreach (Match link in Links(web))
                if (link.Groups[2].Value.Trim() == target || link.Groups[1].Value == target)
                {
                    string url = link.Groups[1].Value;
                    var args = new WebNavigatingEventArgs(WebNavigationEvent.NewPage, new UrlWebViewSource { Url = url }, url);
                    ((IWebViewController)web).SendNavigating(args);
                    if (!args.Cancel) web.Source = url;
                    return;
                }
        foreach (var list in visible.Where(v => v is ItemsView || v is ListView).Cast<View>())
            foreach (var (item, view, text) in Items(list))
                if (text.Split(" | ").Contains(target) || text.Contains(target, StringComparison.OrdinalIgnoreCase))
                {
                    Choose(list, item, view);
                    return;
                }
        throw new ArgumentException($"nothing to tap named or showing {target}");
    }
    #endregion

    #region Screen
    static string Text(Label l) => l.FormattedText != null ? l.FormattedText.ToString() : l.Text;

    const string LinkPattern = "<a\\s[^>]*href\\s*=\\s*[\"']([^\"']*)[\"'][^>]*>(.*?)</a>";

    /// <summary>The links of a web view's HTML: groups 1 (address) and 2 (text).</summary>
    static MatchCollection Links(WebView web) =>
        Regex.Matches((web.Source as HtmlWebViewSource)?.Html ?? "", LinkPattern, RegexOptions.IgnoreCase | RegexOptions.Singleline);

    /// <summary>A web view's page as text: the HTML without its tags, a link as its text and address.</summary>
    static string WebText(WebView web) => web.Source switch
    {
        HtmlWebViewSource h => System.Net.WebUtility.HtmlDecode(Regex.Replace(Regex.Replace(
            Regex.Replace(h.Html ?? "", LinkPattern, "$2 ($1)", RegexOptions.IgnoreCase | RegexOptions.Singleline), "<[^>]+>", " "), "\\s+", " ")).Trim(),
        UrlWebViewSource u => $"<{u.Url}>",
        _ => null
    };

    static string Describe(VisualElement v) => v switch
    {
        WebView w => WebText(w),
        Label l when !string.IsNullOrWhiteSpace(Text(l)) => Text(l).Trim(),
        Entry e => $"[{(string.IsNullOrEmpty(e.Text) ? "<" + e.Placeholder + ">" : e.IsPassword ? new string('*', e.Text.Length) : e.Text)}]",
        Editor e => $"[{(string.IsNullOrEmpty(e.Text) ? "<" + e.Placeholder + ">" : e.Text)}]",
        Button b => $"({b.Text})",
        Picker p => $"{p.Title}: <{(p.SelectedIndex >= 0 && p.SelectedIndex < p.Items.Count ? p.Items[p.SelectedIndex] : "")}>",
        DatePicker d => $"<{d.Date:dd/MM/yyyy}>",
        TimePicker t => $"<{t.Time:hh\\:mm}>",
        CheckBox c => c.IsChecked ? "[x]" : "[ ]",
        Switch s => s.IsToggled ? "[on]" : "[off]",
        RadioButton r => $"({(r.IsChecked ? "o" : " ")}) {r.Content}",
        _ => null
    };

    /// <summary>The screen as text: title, the visible elements in order, then the dialogs shown.</summary>
    public string Screen()
    {
        var page = CurrentPage();
        lastShown = window.Page;
        var sb = new StringBuilder(string.Concat(earlierScreens));
        earlierScreens.Clear();
        sb.Append(Render(page));
        foreach (var line in dialogsSinceLastScreen)
            sb.AppendLine(line);
        dialogsSinceLastScreen.Clear();
        return sb.ToString();
    }

    string Render(Page page)
    {
        var sb = new StringBuilder();
        var names = Names(page);
        sb.AppendLine($"=== {page.Title ?? page.GetType().Name} ===");
        Element up = page;
        while (up != null && up is not Shell) up = up.Parent;
        if (up is Shell shell && shell.FlyoutHeader is View header)
            sb.AppendLine("menu: " + string.Join(" | ", Visible(header).Select(v => v is ImageButton ib ? $"<{(ib.Source as UriImageSource)?.Uri?.ToString() ?? (ib.Source as FileImageSource)?.File}>" : Describe(v)).Where(s => s != null))
                + " || " + string.Join(" | ", shell.Items.Select(i => i.Title)));
        foreach (var v in Visible(page))
        {
            string name = names.TryGetValue(v, out var n) ? n + " " : "";
            if (v is ItemsView || v is ListView)
            {
                sb.AppendLine($"{name}list:");
                foreach (var (_, _, text) in Items((View)v))
                    sb.AppendLine($"  - {text}");
            }
            else if (Describe(v) is string d)
                sb.AppendLine(v is Label ? d : name + d);
        }
        return sb.ToString();
    }
    #endregion

    public void Dispose()
    {
        SynchronizationContext.SetSynchronizationContext(previousContext);
        Server?.StopAsync().Wait();
        Server = null;
    }
}
