// Stands in for the phone's screen and touch: prints the page on top (popups, modals, navigation)
// as numbered lines and turns the input lines into taps, typing, the back key and camera reads.
using System;
using System.Collections.Generic;
using Stopwatch = System.Diagnostics.Stopwatch;
using System.Globalization;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading;
using System.Threading.Tasks;
using Rg.Plugins.Popup.Services;
using Xamarin.Forms;
using ZXing;
using ZXing.Net.Mobile.Forms;

namespace Headless
{
    /// <summary>
    /// Runs until "quit" or the end of the input. After each command it waits until the app is
    /// quiet (no UI work, no pool work, no loading box), then prints the screen; an open dialog is
    /// printed first and takes the next line as its answer.
    /// </summary>
    public sealed class TextScreen
    {
        private const string Help = "commands: tap N | type N text | swipe N left|right|up|down | back | menu | scan TEXT [QR_CODE|CODE_128] | offline | online | quit";

        private readonly Terminal _terminal;

        // Set by Render on the UI thread; read by the commands.
        private List<ScreenItem> _items = new List<ScreenItem>();
        private ZXingScannerView _scanner;
        private MasterDetailPage _menu;
        private List<Page> _shown = new List<Page>();
        private bool _moved;

        public TextScreen(Terminal terminal)
        {
            _terminal = terminal;
        }

        /// <summary>
        /// How long nothing must happen before the screen is printed.
        /// </summary>
        public int QuietMilliseconds { get; set; } = 400;

        /// <summary>
        /// Longest wait for quiet; while a loading box is shown, LoadingMilliseconds.
        /// </summary>
        public int MaxWaitMilliseconds { get; set; } = 15000;

        public int LoadingMilliseconds { get; set; } = 120000;

        public void Run()
        {
            string printed = null;
            var mustPrint = true;
            while (true)
            {
                Settle();

                Exception error;
                while (HeadlessForms.Errors.TryDequeue(out error))
                {
                    _terminal.WriteLine("error: " + Describe(error));
                }

                var dialog = _terminal.NextDialog();
                if (dialog != null)
                {
                    if (!dialog.Shown)
                    {
                        _terminal.WriteLine(dialog.Text);
                        dialog.Shown = true;
                    }

                    var answer = _terminal.ReadLine();
                    if (answer == null)
                    {
                        return;
                    }

                    if (dialog.Answer(answer))
                    {
                        _terminal.Close(dialog);
                    }
                    else if (answer.Trim() == "quit")
                    {
                        return;
                    }
                    else
                    {
                        _terminal.WriteLine("? " + dialog.Text.Split('\n').Last());
                    }

                    mustPrint = true;
                    continue;
                }

                var screen = OnUi(Render) ?? "(the app is busy)";
                // Pages that appeared or disappeared in Render may still be loading what they
                // show: settle and look again.
                if (_terminal.NextDialog() != null || _moved)
                {
                    continue;
                }

                if (mustPrint || screen != printed)
                {
                    _terminal.WriteLine(screen);
                    printed = screen;
                }

                mustPrint = false;

                // Waits for a line; something happening in the meantime prints the screen again
                // when it has changed.
                var mark = ActivityMark();
                string line;
                var got = false;
                while (!(got = _terminal.TryReadLine(100, out line)))
                {
                    if (ActivityMark() != mark || _terminal.NextDialog() != null || !HeadlessForms.Errors.IsEmpty)
                    {
                        break;
                    }
                }

                if (!got)
                {
                    continue;
                }

                if (line == null || !Execute(line))
                {
                    return;
                }

                mustPrint = true;
            }
        }

        /// <summary>
        /// One command; false ends the run.
        /// </summary>
        private bool Execute(string line)
        {
            var words = line.Trim().Split(new[] { ' ' }, 3, StringSplitOptions.RemoveEmptyEntries);
            var command = words.Length > 0 ? words[0].ToLowerInvariant() : "";
            switch (command)
            {
                case "":
                    return true;
                case "quit":
                    return false;
                case "offline":
                case "online":
                    AirplaneMode.Set(command == "offline");
                    return true;
                case "back":
                    Do(Back);
                    return true;
                case "menu":
                    if (_menu == null)
                    {
                        _terminal.WriteLine("no menu on this page");
                    }
                    else
                    {
                        var menu = _menu;
                        Do(() => menu.IsPresented = !menu.IsPresented);
                    }

                    return true;
                case "tap":
                case "type":
                    var item = Item(words);
                    if (item == null)
                    {
                        return true;
                    }

                    if (command == "type")
                    {
                        if (item.Type == null)
                        {
                            _terminal.WriteLine("nothing to type in at " + words[1]);
                        }
                        else
                        {
                            // The text is all after the number and one space, spaces kept.
                            var typed = Regex.Match(line, @"^\s*\S+\s+\S+ ?(.*)$").Groups[1].Value;
                            Do(() => item.Type(typed));
                        }
                    }
                    else if (item.Question != null)
                    {
                        Ask(item);
                    }
                    else if (item.Tap != null)
                    {
                        Do(item.Tap);
                    }
                    else
                    {
                        _terminal.WriteLine("nothing to tap at " + words[1]);
                    }

                    return true;
                case "scan":
                    Scan(words.Skip(1).ToArray());
                    return true;
                case "swipe":
                    var swiped = Item(words);
                    SwipeDirection direction;
                    if (swiped == null)
                    {
                        return true;
                    }

                    if (swiped.Swipe == null || words.Length < 3 || !Enum.TryParse(words[2].Trim(), true, out direction))
                    {
                        _terminal.WriteLine("nothing to swipe at " + words[1] + " (swipe N left|right|up|down)");
                    }
                    else
                    {
                        Do(() => swiped.Swipe(direction));
                    }

                    return true;
                default:
                    _terminal.WriteLine(Help);
                    return true;
            }
        }

        private ScreenItem Item(string[] words)
        {
            int number;
            var items = _items;
            if (words.Length < 2 || !int.TryParse(words[1], out number) || number < 1 || number > items.Count)
            {
                _terminal.WriteLine("no item " + (words.Length > 1 ? words[1] : "") + " (1 to " + items.Count + ")");
                return null;
            }

            return items[number - 1];
        }

        /// <summary>
        /// A tab chosen: as the phone's tab fragments do, the tab left disappears and the tab
        /// shown appears.
        /// </summary>
        private static void SelectTab(TabbedPage tabbed, Page tab)
        {
            var left = tabbed.CurrentPage;
            if (left == tab)
            {
                return;
            }

            ((IPageController)left)?.SendDisappearing();
            tabbed.CurrentPage = tab;
            ((IPageController)tab).SendAppearing();
        }

        /// <summary>
        /// A picker or date: prints the choices, the next line is the answer; an empty line
        /// cancels, as the phone's picker dialog can be, and leaves the selection as it was.
        /// </summary>
        private void Ask(ScreenItem item)
        {
            _terminal.WriteLine(item.Question);
            while (true)
            {
                var answer = _terminal.ReadLine();
                if (answer == null || answer.Trim().Length == 0)
                {
                    return;
                }

                var valid = false;
                Do(() => valid = item.Answer(answer));
                if (valid)
                {
                    return;
                }

                _terminal.WriteLine("? " + item.Question.Split('\n').Last());
            }
        }

        /// <summary>
        /// "scan TEXT [FORMAT]": the code goes to the scanner view shown, from another thread, as
        /// the camera's analyser hands it.
        /// </summary>
        private void Scan(string[] words)
        {
            var scanner = _scanner;
            if (words.Length == 0)
            {
                _terminal.WriteLine("scan TEXT [QR_CODE|CODE_128]");
                return;
            }

            if (scanner == null)
            {
                _terminal.WriteLine("no scanner on this page");
                return;
            }

            var text = words.Length > 1 ? words[0] + " " + words[1] : words[0];
            var format = BarcodeFormat.QR_CODE;
            var lastSpace = text.LastIndexOf(' ');
            BarcodeFormat named;
            if (lastSpace > 0 && Enum.TryParse(text.Substring(lastSpace + 1), out named))
            {
                format = named;
                text = text.Substring(0, lastSpace);
            }

            try
            {
                if (!Task.Run(() => scanner.RaiseScanResult(new Result(text, null, null, format))).Result)
                {
                    _terminal.WriteLine("the scanner is not reading (or does not look for " + format + ")");
                }
            }
            catch (AggregateException ex)
            {
                _terminal.WriteLine("error: " + Describe(ex.InnerException));
            }
        }

        /// <summary>
        /// The back key: the top popup, an open menu, the top modal page, then the main page.
        /// </summary>
        private void Back()
        {
            var popups = PopupNavigation.Instance.PopupStack;
            if (popups.Count > 0)
            {
                if (!popups[popups.Count - 1].SendBackButtonPressed())
                {
                    PopupNavigation.Instance.PopAsync();
                }

                return;
            }

            if (_menu != null && _menu.IsPresented)
            {
                _menu.IsPresented = false;
                return;
            }

            var application = Application.Current;
            var modals = application.MainPage.Navigation.ModalStack;
            if (modals.Count > 0)
            {
                modals[modals.Count - 1].SendBackButtonPressed();
                return;
            }

            if (!application.MainPage.SendBackButtonPressed())
            {
                _terminal.WriteLine("(back would leave the app: nothing done)");
            }
        }

        /// <summary>
        /// Builds the screen text and its numbered items; on the UI thread.
        /// </summary>
        private string Render()
        {
            var view = new ScreenText();
            _menu = null;
            var application = Application.Current;
            if (application?.MainPage == null)
            {
                view.Title = "(no page)";
                Publish(view);
                return view.ToString();
            }

            HeadlessForms.Enable(application.MainPage);
            var modals = application.MainPage.Navigation.ModalStack;
            foreach (var modal in modals)
            {
                HeadlessForms.Enable(modal);
            }

            Appear(modals.Count > 0 ? modals[modals.Count - 1] : application.MainPage);
            var under = Resolve(modals.Count > 0 ? modals[modals.Count - 1] : application.MainPage, view);
            var popups = PopupNavigation.Instance.PopupStack;
            if (popups.Count > 0)
            {
                var popup = popups[popups.Count - 1];
                HeadlessForms.Enable(popup);
                view.Title = "popup " + Name(popup) + " over " + Name(under);
                view.Hints.Clear();
                view.Hints.Add("back");
                view.Clear();
                _menu = null;
                Show(popup, view);
            }
            else
            {
                view.Title = Name(under);
                Show(under, view);
            }

            Publish(view);
            return view.ToString();
        }

        /// <summary>
        /// What the device's renderers do: the pages that come on screen (the top modal or main
        /// page down to the page shown; the detail of a menu page) appear, those that left it
        /// disappear. Popups appear by themselves.
        /// </summary>
        private void Appear(Page top)
        {
            var shown = new List<Page>();
            for (var page = top; page != null && !shown.Contains(page);)
            {
                shown.Add(page);
                page = page is MasterDetailPage masterDetail ? masterDetail.Detail : (page as IPageContainer<Page>)?.CurrentPage;
            }

            foreach (var page in _shown.Except(shown).Reverse())
            {
                ((IPageController)page).SendDisappearing();
            }

            foreach (var page in shown)
            {
                ((IPageController)page).SendAppearing();
            }

            _moved = !shown.SequenceEqual(_shown);
            _shown = shown;
        }

        private void Publish(ScreenText view)
        {
            _items = view.Items;
            _scanner = view.Scanner;
        }

        /// <summary>
        /// Follows the page containers down to the page shown; tabs become items.
        /// </summary>
        private Page Resolve(Page page, ScreenText view)
        {
            while (true)
            {
                view.Pages.Add(page);
                switch (page)
                {
                    case MasterDetailPage masterDetail:
                        _menu = masterDetail;
                        view.Hints.Add(masterDetail.IsPresented ? "menu open" : "menu");
                        page = masterDetail.IsPresented ? masterDetail.Master : masterDetail.Detail;
                        break;
                    case NavigationPage navigation:
                        if (navigation.Navigation.NavigationStack.Count > 1)
                        {
                            view.Hints.Add("back");
                        }

                        page = navigation.CurrentPage;
                        break;
                    case TabbedPage tabbed:
                        foreach (var child in tabbed.Children)
                        {
                            var tab = child;
                            view.Add("tab: " + (string.IsNullOrWhiteSpace(tab.Title) ? Name(tab) : tab.Title) + (tab == tabbed.CurrentPage ? " *" : ""), () => SelectTab(tabbed, tab));
                        }

                        page = tabbed.CurrentPage;
                        break;
                    default:
                        return page;
                }

                if (page == null)
                {
                    return view.Pages.Last();
                }
            }
        }

        /// <summary>
        /// The toolbar items of the pages passed, then the content.
        /// </summary>
        private void Show(Page page, ScreenText view)
        {
            foreach (var toolbarItem in view.Pages.Concat(new[] { page }).Distinct().SelectMany(p => p.ToolbarItems))
            {
                var menuItem = toolbarItem;
                view.Add("toolbar: " + (string.IsNullOrEmpty(menuItem.Text) ? Source(menuItem.IconImageSource) : menuItem.Text),
                    () => ((IMenuItemController)menuItem).Activate());
            }

            if (page is ContentPage content && content.Content != null)
            {
                Walk(content.Content, view, false);
            }
        }

        /// <summary>
        /// One element and its visible children. Inside a tappable view or a list row, only the
        /// controls are listed (their labels are in its line).
        /// </summary>
        private void Walk(Element element, ScreenText view, bool inside)
        {
            if (element is VisualElement visual && (!visual.IsVisible || (visual.Opacity <= 0 && !(element is InputView))))
            {
                return;
            }

            if (element is ZXingScannerView scanner)
            {
                view.Scanner = scanner;
                view.Line("(camera: " + (scanner.IsScanning ? "reading" : "off") + "; scan TEXT [FORMAT])");
                return;
            }

            if (element is View tappable && !(element is Button) && !(element is ImageButton) && !(element is InputView)
                && tappable.GestureRecognizers.OfType<TapGestureRecognizer>().Any())
            {
                view.Add("(tap) " + Summary(tappable) + Disabled(tappable), () => TapGestures(tappable));
                if (tappable.GestureRecognizers.OfType<SwipeGestureRecognizer>().Any())
                {
                    view.Items.Last().Swipe = direction => SwipeGestures(tappable, direction);
                }

                WalkChildren(element, view, true);
                return;
            }

            switch (element)
            {
                case Label label:
                    var text = LabelText(label);
                    if (!inside && !string.IsNullOrWhiteSpace(text))
                    {
                        view.Add(text, null);
                    }

                    return;
                case Image image:
                    // A picture the app draws (a QR code, from a stream) is content; icons are not.
                    if (!inside && image.Source is StreamImageSource)
                    {
                        view.Line("image: " + Source(image.Source));
                    }

                    return;
                case Button button:
                    // A tap here raises only Clicked, and only on an enabled button. On a device,
                    // a touch also raises the button's Pressed and Released events, which this
                    // stub never raises.
                    view.Add("button: " + (string.IsNullOrEmpty(button.Text) ? Source(button.ImageSource) : button.Text) + Disabled(button),
                        () => { if (button.IsEnabled) button.SendClicked(); });
                    return;
                case ImageButton imageButton:
                    view.Add("button: " + Source(imageButton.Source) + Disabled(imageButton),
                        () => { if (imageButton.IsEnabled) imageButton.SendClicked(); });
                    return;
                case Entry entry:
                    // The typed text replaces the whole entry at once, so TextChanged fires once
                    // with the full string. Completed then always follows. On a device,
                    // TextChanged fires for every keystroke, and Completed fires only when the
                    // user presses the keyboard's return or done key.
                    view.Add("entry " + entry.Placeholder + ": " + (entry.IsPassword ? new string('*', (entry.Text ?? "").Length) : entry.Text) + Disabled(entry), null,
                        text2 => { if (entry.IsEnabled && !entry.IsReadOnly) { entry.Text = text2; entry.SendCompleted(); } });
                    return;
                case Editor editor:
                    view.Add("editor " + editor.Placeholder + ": " + editor.Text + Disabled(editor), null,
                        text2 => { if (editor.IsEnabled && !editor.IsReadOnly) { editor.Text = text2; editor.SendCompleted(); } });
                    return;
                case SearchBar searchBar:
                    // The search bar works like the entry: the text is set in one step and the
                    // search button is pressed at once. A device raises TextChanged for each
                    // keystroke and runs the search only when the user presses the key.
                    view.Add("search " + searchBar.Placeholder + ": " + searchBar.Text + Disabled(searchBar), null,
                        text2 => { if (searchBar.IsEnabled) { searchBar.Text = text2; searchBar.OnSearchButtonPressed(); } });
                    return;
                case Switch toggle:
                    view.Add("switch: " + (toggle.IsToggled ? "on" : "off") + Disabled(toggle),
                        () => { if (toggle.IsEnabled) toggle.IsToggled = !toggle.IsToggled; });
                    return;
                case CheckBox checkBox:
                    view.Add("check: " + (checkBox.IsChecked ? "on" : "off") + Disabled(checkBox),
                        () => { if (checkBox.IsEnabled) checkBox.IsChecked = !checkBox.IsChecked; });
                    return;
                case Picker picker:
                    AddPicker(picker, view);
                    return;
                case DatePicker datePicker:
                    AddDatePicker(datePicker, view);
                    return;
                case ListView list:
                    AddList(list, view);
                    return;
                case CollectionView collection:
                    AddCollection(collection, view);
                    return;
                case ProgressBar bar:
                    view.Line("(progress " + (int)Math.Round(bar.Progress * 100) + "%)");
                    return;
                case ActivityIndicator indicator:
                    if (indicator.IsRunning)
                    {
                        view.Line("(working)");
                    }

                    return;
            }

            WalkChildren(element, view, inside);
        }

        private void WalkChildren(Element element, ScreenText view, bool inside)
        {
            foreach (var child in element.LogicalChildren.ToList())
            {
                Walk(child, view, inside);
            }
        }

        private void AddPicker(Picker picker, ScreenText view)
        {
            var choices = picker.Items.ToList();
            var question = new StringBuilder(picker.Title ?? "choice").AppendLine();
            for (var i = 0; i < choices.Count; i++)
            {
                question.AppendLine("  " + (i + 1) + ". " + choices[i]);
            }

            question.Append("(number or text; empty line: cancel)");
            view.Add("picker " + picker.Title + ": " + (picker.SelectedIndex >= 0 && picker.SelectedIndex < choices.Count ? choices[picker.SelectedIndex] : "-") + Disabled(picker),
                null, null, picker.IsEnabled ? question.ToString() : null, answer =>
                {
                    int number;
                    var index = int.TryParse(answer.Trim(), out number) ? number - 1 : choices.FindIndex(c => string.Equals(c, answer.Trim(), StringComparison.OrdinalIgnoreCase));
                    if (index < 0 || index >= choices.Count)
                    {
                        return false;
                    }

                    picker.SelectedIndex = index;
                    return true;
                });
        }

        private void AddDatePicker(DatePicker datePicker, ScreenText view)
        {
            view.Add("date: " + datePicker.Date.ToString("yyyy-MM-dd", CultureInfo.InvariantCulture) + Disabled(datePicker), null, null,
                datePicker.IsEnabled ? "(date yyyy-MM-dd; empty line: cancel)" : null, answer =>
                {
                    DateTime date;
                    if (!DateTime.TryParseExact(answer.Trim(), "yyyy-MM-dd", CultureInfo.InvariantCulture, DateTimeStyles.None, out date)
                        || date < datePicker.MinimumDate || date > datePicker.MaximumDate)
                    {
                        return false;
                    }

                    datePicker.Date = date;
                    return true;
                });
        }

        /// <summary>
        /// Each row of a ListView as one line (tap: ItemTapped and ItemSelected, as the renderer
        /// does); the controls inside a row follow it.
        /// </summary>
        private void AddList(ListView list, ScreenText view)
        {
            if (list.Header is View header)
            {
                Walk(header, view, false);
            }

            var rows = ((ITemplatedItemsView<Cell>)list).TemplatedItems;
            if (!list.IsGroupingEnabled)
            {
                for (var i = 0; i < rows.Count; i++)
                {
                    AddRow(list, rows[i], view, i, -1);
                }
            }
            else
            {
                for (var g = 0; g < rows.Count; g++)
                {
                    var group = rows.GetGroup(g);
                    var title = CellText(group.HeaderContent);
                    if (!string.IsNullOrWhiteSpace(title))
                    {
                        view.Line("-- " + title + " --");
                    }

                    for (var i = 0; i < group.Count; i++)
                    {
                        AddRow(list, group[i], view, g, i);
                    }
                }
            }

            if (list.Footer is View footer)
            {
                Walk(footer, view, false);
            }
        }

        private void AddRow(ListView list, Cell cell, ScreenText view, int index, int inGroup)
        {
            view.Add("row: " + CellText(cell) + Disabled(list), () =>
            {
                if (!list.IsEnabled)
                {
                    return;
                }

                if (inGroup < 0)
                {
                    list.NotifyRowTapped(index, cell);
                }
                else
                {
                    list.NotifyRowTapped(index, inGroup, cell);
                }
            });
            if (cell is ViewCell viewCell && viewCell.View != null)
            {
                Walk(viewCell.View, view, true);
            }
        }

        /// <summary>
        /// Each item of a CollectionView as one line, made from its template; tap selects it (or
        /// taps the item's view when the view selects nothing).
        /// </summary>
        private void AddCollection(CollectionView collection, ScreenText view)
        {
            if (collection.ItemsSource == null)
            {
                return;
            }

            foreach (var data in collection.ItemsSource.Cast<object>().ToList())
            {
                var item = data;
                // A new view is made from the template for each item on every render. Anything
                // held only in that view, and not in the bound item, is gone at the next render. A
                // device CollectionView realises item views and keeps them while they are on
                // screen.
                var template = collection.ItemTemplate is DataTemplateSelector selector ? selector.SelectTemplate(item, collection) : collection.ItemTemplate;
                var content = template?.CreateContent() as View;
                if (content == null)
                {
                    view.Add("row: " + item, () => Select(collection, item, null));
                    continue;
                }

                content.BindingContext = item;
                content.Parent = collection;
                HeadlessForms.Enable(content);
                view.Add("row: " + Summary(content), () => Select(collection, item, content));
                Walk(content, view, true);
            }
        }

        private static void Select(CollectionView collection, object item, View content)
        {
            if (collection.SelectionMode == SelectionMode.Single)
            {
                collection.SelectedItem = item;
            }
            else if (collection.SelectionMode == SelectionMode.Multiple)
            {
                // In Multiple mode a tap here only adds the item, so tapping a selected item again
                // adds it once more. On a device the same tap would remove it from the selection.
                collection.SelectedItems.Add(item);
            }
            else if (content != null)
            {
                TapGestures(content);
            }
        }

        /// <summary>
        /// The single-tap recognisers of the view (its double-tap ones if it has no other).
        /// </summary>
        private static void TapGestures(View view)
        {
            if (!view.IsEnabled)
            {
                return;
            }

            var taps = view.GestureRecognizers.OfType<TapGestureRecognizer>().ToList();
            var single = taps.Where(t => t.NumberOfTapsRequired <= 1).ToList();
            // When a view has only double-tap recognisers, a single "tap" here fires the first of
            // them. On a device, that recogniser fires only after as many taps as it requires.
            foreach (var tap in single.Any() ? single : taps.Take(1))
            {
                tap.SendTapped(view);
            }
        }

        /// <summary>
        /// The swipe recognisers of the view for that direction, as the finger's swipe fires them.
        /// </summary>
        private static void SwipeGestures(View view, SwipeDirection direction)
        {
            if (!view.IsEnabled)
            {
                return;
            }

            foreach (var swipe in view.GestureRecognizers.OfType<SwipeGestureRecognizer>().Where(s => s.Direction.HasFlag(direction)).ToList())
            {
                swipe.SendSwiped(view, direction);
            }
        }

        /// <summary>
        /// The texts of the visible labels inside; else the images; else the type.
        /// </summary>
        private static string Summary(Element element)
        {
            var texts = new List<string>();
            var images = new List<string>();
            Collect(element, texts, images);
            if (texts.Any())
            {
                return string.Join(" | ", texts);
            }

            return images.Any() ? string.Join(" ", images) : element.GetType().Name;
        }

        private static void Collect(Element element, List<string> texts, List<string> images)
        {
            if (element is VisualElement visual && (!visual.IsVisible || visual.Opacity <= 0))
            {
                return;
            }

            switch (element)
            {
                case Label label:
                    var text = LabelText(label);
                    if (!string.IsNullOrWhiteSpace(text))
                    {
                        texts.Add(text.Trim());
                    }

                    return;
                case Image image:
                    images.Add("image " + Source(image.Source));
                    return;
                case Button button:
                case InputView _:
                    return;
            }

            foreach (var child in element.LogicalChildren)
            {
                Collect(child, texts, images);
            }
        }

        private static string CellText(Cell cell)
        {
            switch (cell)
            {
                case null:
                    return "";
                case TextCell textCell:
                    return textCell.Text + (string.IsNullOrEmpty(textCell.Detail) ? "" : " | " + textCell.Detail);
                case SwitchCell switchCell:
                    return switchCell.Text + ": " + (switchCell.On ? "on" : "off");
                case EntryCell entryCell:
                    return entryCell.Label + ": " + entryCell.Text;
                case ViewCell viewCell:
                    return viewCell.View == null ? "" : Summary(viewCell.View);
                default:
                    return cell.GetType().Name;
            }
        }

        private static string LabelText(Label label)
        {
            return label.FormattedText != null ? label.FormattedText.ToString() : label.Text;
        }

        private static string Source(ImageSource source)
        {
            return source is FileImageSource file ? file.File : source?.GetType().Name ?? "";
        }

        private static string Disabled(VisualElement element)
        {
            return element.IsEnabled ? "" : " (disabled)";
        }

        private static string Name(Page page)
        {
            var type = page.GetType().Name;
            return string.IsNullOrWhiteSpace(page.Title) ? "[" + type + "]" : page.Title + " [" + type + "]";
        }

        private static string Describe(Exception error)
        {
            while (error is AggregateException aggregate && aggregate.InnerException != null)
            {
                error = aggregate.InnerException;
            }

            return error.GetType().Name + ": " + error.Message;
        }

        /// <summary>
        /// Waits until the app is quiet or a dialog opens.
        /// </summary>
        private void Settle()
        {
            var watch = Stopwatch.StartNew();
            var mark = ActivityMark();
            var quietSince = watch.ElapsedMilliseconds;
            while (_terminal.NextDialog() == null)
            {
                Thread.Sleep(25);
                var now = ActivityMark();
                if (now != mark || HeadlessForms.Platform.Loop.IsBusy)
                {
                    mark = now;
                    quietSince = watch.ElapsedMilliseconds;
                }
                else if (watch.ElapsedMilliseconds - quietSince >= QuietMilliseconds && !_terminal.IsLoading)
                {
                    return;
                }

                if (watch.ElapsedMilliseconds >= (_terminal.IsLoading ? LoadingMilliseconds : MaxWaitMilliseconds))
                {
                    return;
                }
            }
        }

        /// <summary>
        /// Moves with UI work, pool work items and dialog or loading changes.
        /// </summary>
        private long ActivityMark()
        {
            return HeadlessForms.Platform.Loop.Activity + ThreadPool.CompletedWorkItemCount + _terminal.Changes;
        }

        /// <summary>
        /// Runs a command on the UI thread; what it throws is printed as an error.
        /// </summary>
        private void Do(Action action)
        {
            OnUi<object>(() =>
            {
                action();
                return null;
            });
        }

        /// <summary>
        /// Runs on the UI thread without counting as app activity; null (after printing why) when
        /// it throws or the UI thread stays busy for 30 s.
        /// </summary>
        private T OnUi<T>(Func<T> function) where T : class
        {
            T result = null;
            Exception error = null;
            using (var done = new ManualResetEventSlim())
            {
                HeadlessForms.Platform.Loop.PostQuiet(() =>
                {
                    try
                    {
                        result = function();
                    }
                    catch (Exception ex)
                    {
                        error = ex;
                    }
                    finally
                    {
                        done.Set();
                    }
                });
                if (!done.Wait(30000))
                {
                    _terminal.WriteLine("(the UI thread is busy)");
                    return null;
                }
            }

            if (error != null)
            {
                _terminal.WriteLine("error: " + Describe(error));
            }

            return result;
        }
    }

    /// <summary>
    /// The screen being built: title, hints, lines and numbered items.
    /// </summary>
    internal sealed class ScreenText
    {
        private readonly List<string> _lines = new List<string>();

        public string Title { get; set; }

        public List<string> Hints { get; } = new List<string>();

        public List<Page> Pages { get; } = new List<Page>();

        public List<ScreenItem> Items { get; private set; } = new List<ScreenItem>();

        public ZXingScannerView Scanner { get; set; }

        public void Line(string text)
        {
            _lines.Add(OneLine(text));
        }

        public void Add(string text, Action tap, Action<string> type = null, string question = null, Func<string, bool> answer = null)
        {
            Items.Add(new ScreenItem { Text = text, Tap = tap, Type = type, Question = question, Answer = answer });
            _lines.Add("[" + Items.Count + "] " + OneLine(text));
        }

        /// <summary>
        /// A text of several lines is printed on one, its lines joined by " / ".
        /// </summary>
        private static string OneLine(string text)
        {
            return string.Join(" / ", (text ?? "").Split(new[] { "\r\n", "\n", "\r" }, StringSplitOptions.None).Select(l => l.Trim()).Where(l => l.Length > 0));
        }

        /// <summary>
        /// Forgets the lines, items and pages passed (a popup covers them).
        /// </summary>
        public void Clear()
        {
            _lines.Clear();
            Items = new List<ScreenItem>();
            Pages.Clear();
        }

        public override string ToString()
        {
            var text = new StringBuilder();
            text.Append("== " + Title + " ==");
            if (Hints.Any())
            {
                text.Append(" (" + string.Join(", ", Hints) + ")");
            }

            foreach (var line in _lines)
            {
                text.AppendLine();
                text.Append(line);
            }

            return text.ToString();
        }
    }
}
