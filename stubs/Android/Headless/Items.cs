/*
 * Stand-in for what a person sees and touches on the phone's screen: the visible page (or the open
 * dialog, or the top popup) read as a numbered list of items (title, toolbar items, labels,
 * entries, buttons, switches, pickers, list rows), each of which can be tapped or typed into the
 * way the Android platform passes a touch or a keyboard to Forms. The device and the tests use it.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Xamarin.Forms.Internals;

namespace Xamarin.Forms.Platform.Android
{
    public class Item
    {
        public string Kind, Text;
        public object Target;
        internal Action OnTap;
        internal Action<string> OnType;
        public bool CanTap => OnTap != null;
        public bool CanType => OnType != null;
        public override string ToString() => $"[{Kind}] {Text}";

        public void Tap()
        {
            if (OnTap == null) throw new InvalidOperationException($"{this} cannot be tapped");
            OnTap();
            Headless.RunPending();
        }

        public void Type(string text)
        {
            if (OnType == null) throw new InvalidOperationException($"{this} takes no text");
            OnType(text);
            Headless.RunPending();
        }
    }

    public static class Items
    {
        /// <summary>What is on the screen now, top first: an open dialog alone, else the top popup or the page with its title and toolbar.</summary>
        public static List<Item> OnScreen()
        {
            var list = new List<Item>();
            var dialog = Screen.Dialogs.LastOrDefault();
            if (dialog != null)
            {
                list.Add(new Item { Kind = "dialog", Text = string.Join(" | ", new[] { dialog.Title, dialog.Message }.Where(s => !string.IsNullOrEmpty(s))) });
                if (dialog.Kind == "prompt") list.Add(new Item { Kind = "entry", Text = "", OnType = s => dialog.Answer(s) });
                foreach (var b in new[] { dialog.Accept }.Concat(dialog.Buttons).Concat(new[] { dialog.Destruction, dialog.Cancel }).Where(b => b != null))
                    list.Add(new Item { Kind = "button", Text = b, OnTap = () => dialog.Answer(b) });
                return list;
            }
            var popup = Screen.TopPopup;
            if (popup != null)
            {
                list.Add(new Item { Kind = "popup", Text = popup.Title ?? popup.GetType().Name, Target = popup });
                Walk(popup, list);
                return list;
            }
            var chain = new List<Page>();
            for (var p = Screen.CurrentPage; p != null; p = p.Parent as Page) chain.Insert(0, p);
            var page = chain.LastOrDefault();
            if (page == null) return list;
            list.Add(new Item { Kind = "page", Text = $"{page.Title} ({page.GetType().Name})", Target = page });
            var flyout = chain.OfType<FlyoutPage>().LastOrDefault();
            if (flyout != null && !flyout.IsPresented)
                list.Add(new Item { Kind = "menu", Text = "≡", Target = flyout, OnTap = () => flyout.IsPresented = true });
            foreach (var t in chain.SelectMany(p => p.ToolbarItems).Distinct().OrderBy(t => t.Priority))
                if (t.IsEnabled)
                    list.Add(new Item { Kind = "toolbar", Text = (t.Text ?? t.AutomationId ?? ImageName(t.IconImageSource)) + Badge(t), Target = t, OnTap = () => ((IMenuItemController)t).Activate() });
            if (flyout != null && flyout.IsPresented)
            {
                list.Add(new Item { Kind = "menu", Text = flyout.Flyout.Title, Target = flyout.Flyout });
                Walk(flyout.Flyout, list);
            }
            Walk(page, list);
            return list;
        }

        /// <summary>The count a badge drawn over the toolbar icon shows (the layer on top with a visible Text).</summary>
        static string Badge(ToolbarItem item)
        {
            var top = (ToolbarMenu.Icon(item) as global::Android.Graphics.Drawables.LayerDrawable)?.Layers.LastOrDefault();
            var text = top?.GetType().GetProperty("Text")?.GetValue(top) as string;
            return string.IsNullOrEmpty(text) || top.GetType().GetProperty("Visible")?.GetValue(top) as bool? == false ? "" : $" ({text})";
        }

        static string ImageName(ImageSource source) => (source as FileImageSource)?.File ?? (source as UriImageSource)?.Uri?.ToString();

        static void Walk(Element element, List<Item> list)
        {
            if (element is VisualElement v && !v.IsVisible) return;
            var taps = (element as View)?.GestureRecognizers.OfType<TapGestureRecognizer>().ToList() ?? new List<TapGestureRecognizer>();
            var start = list.Count;
            switch (element)
            {
                case Label label:
                    var text = label.FormattedText != null ? string.Concat(label.FormattedText.Spans.Select(s => s.Text)) : label.Text;
                    if (!string.IsNullOrEmpty(text)) list.Add(new Item { Kind = "label", Text = text, Target = label });
                    break;
                case Entry entry:
                    list.Add(new Item { Kind = entry.IsPassword ? "password" : "entry", Text = $"{entry.Text} ({entry.Placeholder})", Target = entry,
                        OnType = s => entry.Text = s });
                    break;
                case Editor editor:
                    list.Add(new Item { Kind = "editor", Text = $"{editor.Text} ({editor.Placeholder})", Target = editor, OnType = s => editor.Text = s });
                    break;
                case SearchBar search:
                    // Typing here sets the text and fires the search in one step, while on a phone
                    // the text changes key by key and the search runs only when the search key is
                    // pressed.
                    list.Add(new Item { Kind = "search", Text = $"{search.Text} ({search.Placeholder})", Target = search,
                        OnType = s => { search.Text = s; search.OnSearchButtonPressed(); } });
                    break;
                case Button button:
                    list.Add(new Item { Kind = "button", Text = button.Text ?? ImageName(button.ImageSource), Target = button,
                        OnTap = button.IsEnabled ? ((IButtonController)button).SendClicked : null });
                    break;
                case ImageButton imageButton:
                    list.Add(new Item { Kind = "button", Text = ImageName(imageButton.Source), Target = imageButton,
                        OnTap = imageButton.IsEnabled ? ((IButtonController)imageButton).SendClicked : null });
                    break;
                case Switch sw:
                    list.Add(new Item { Kind = "switch", Text = sw.IsToggled ? "on" : "off", Target = sw, OnTap = () => sw.IsToggled = !sw.IsToggled });
                    break;
                case RadioButton radio:
                    // A tap flips IsChecked both ways here, so a checked radio button can be
                    // unchecked, unlike Forms, where a tap only checks it; the return also skips
                    // the button's tap gestures and its content.
                    list.Add(new Item { Kind = "radio", Text = $"{radio.GroupName} {(radio.IsChecked ? "(x)" : "( )")}", Target = radio, OnTap = () => radio.IsChecked = !radio.IsChecked });
                    return;
                case CheckBox box:
                    list.Add(new Item { Kind = "check", Text = box.IsChecked ? "[x]" : "[ ]", Target = box, OnTap = () => box.IsChecked = !box.IsChecked });
                    break;
                case Picker picker:
                    var options = picker.Items.Count > 0 ? picker.Items.ToList() : (picker.ItemsSource?.Cast<object>().Select(o => picker.ItemDisplayBinding == null ? o?.ToString() : Display(picker, o)).ToList() ?? new List<string>());
                    // The typed text must match an option exactly; any other text gives index -1,
                    // which in Forms clears the selection, a choice the real picker dialog does
                    // not offer.
                    list.Add(new Item { Kind = "picker", Text = $"{picker.Title}: {(picker.SelectedIndex >= 0 && picker.SelectedIndex < options.Count ? options[picker.SelectedIndex] : "")} [{string.Join(" / ", options)}]",
                        Target = picker, OnType = s => picker.SelectedIndex = options.IndexOf(s) });
                    break;
                case DatePicker date:
                    // Here the date is typed and read with DateTime.Parse in the current culture,
                    // while Android opens a calendar dialog to pick it.
                    list.Add(new Item { Kind = "date", Text = date.Date.ToString("yyyy-MM-dd"), Target = date, OnType = s => date.Date = DateTime.Parse(s) });
                    break;
                case Image image:
                    if (taps.Count > 0) list.Add(new Item { Kind = "image", Text = ImageName(image.Source), Target = image });
                    break;
                case WebView web:
                    list.Add(new Item { Kind = "web", Text = Screen.Url(web.Source), Target = web });
                    break;
                case ListView listView:
                    if (listView.Header is View header) Walk(header, list);
                    Rows(listView, list);
                    if (listView.Footer is View footer) Walk(footer, list);
                    return;
                case ItemsView items:
                    Collection(items, list);
                    return;
            }
            var own = list.Count > start;
            foreach (var child in Children(element)) Walk(child, list);
            if (taps.Count > 0)
            {
                if (!own) list.Insert(start, new Item { Kind = "tap", Text = "", Target = element });
                var first = list[start];
                if (first.OnTap == null) first.OnTap = () => taps.ForEach(t => t.SendTapped((View)element));
                if (first.Kind == "label" || first.Kind == "image") first.Kind += "*";
                if (list.Count > start + 1 && first.Kind == "tap") first.Text = string.Join(" ", list.Skip(start + 1).Select(i => i.Text));
            }
        }

        static string Display(Picker picker, object item)
        {
            var probe = new Label { BindingContext = item };
            probe.SetBinding(Label.TextProperty, picker.ItemDisplayBinding);
            return probe.Text;
        }

        static IEnumerable<Element> Children(Element element)
        {
            switch (element)
            {
                case ContentPage page when page.ControlTemplate == null: return new Element[] { page.Content };
                case ContentView view: return new Element[] { view.Content };
                case ScrollView scroll: return new Element[] { scroll.Content };
                case Layout<View> layout: return layout.Children;
                case ViewCell cell: return new Element[] { cell.View };
                default: return element == null ? new Element[0] : ((IElementController)element).LogicalChildren;
            }
        }

        static void Rows(ListView listView, List<Item> list)
        {
            var templated = ((ITemplatedItemsView<Cell>)listView).TemplatedItems;
            if (listView.IsGroupingEnabled)
            {
                for (int g = 0; g < templated.Count; g++)
                {
                    var group = templated.GetGroup(g);
                    var header = new List<Item>();
                    if (group.HeaderContent is ViewCell) Walk(group.HeaderContent, header);
                    list.Add(new Item { Kind = "group", Text = group.HeaderContent is TextCell h ? h.Text : header.Count > 0 ? string.Join(" · ", header.Select(i => i.Text)) : group.Name, Target = group.HeaderContent });
                    for (int i = 0; i < group.Count; i++) Row(listView, group[i], g, i, list);
                }
            }
            else
                for (int i = 0; i < templated.Count; i++) Row(listView, templated[i], -1, i, list);
        }

        static void Row(ListView listView, Cell cell, int group, int index, List<Item> list)
        {
            var item = new Item { Kind = "row", Target = cell.BindingContext,
                OnTap = () => { if (group < 0) listView.NotifyRowTapped(index, cell); else listView.NotifyRowTapped(group, index, cell); } };
            list.Add(item);
            if (cell is TextCell text) { item.Text = $"{text.Text} {text.Detail}".Trim(); return; }
            var inner = new List<Item>();
            Walk(cell, inner);
            item.Text = string.Join(" · ", inner.Where(i => !i.CanTap && !i.CanType).Select(i => i.Text));
            list.AddRange(inner.Where(i => i.CanTap || i.CanType));
        }

        /// <summary>A CollectionView has no rows without a renderer: each item is built from its template, as the platform would.</summary>
        static void Collection(ItemsView view, List<Item> list)
        {
            foreach (var data in view.ItemsSource?.Cast<object>() ?? Enumerable.Empty<object>())
            {
                var template = view.ItemTemplate is DataTemplateSelector selector ? selector.SelectTemplate(data, view) : view.ItemTemplate;
                var content = template?.CreateContent() as View;
                if (content == null) { list.Add(new Item { Kind = "row", Text = data?.ToString() }); continue; }
                content.BindingContext = data;
                content.Parent = view;
                var inner = new List<Item>();
                Walk(content, inner);
                list.Add(new Item { Kind = "row", Target = data, Text = string.Join(" · ", inner.Where(i => !i.CanTap && !i.CanType).Select(i => i.Text)),
                    OnTap = view is SelectableItemsView s && s.SelectionMode != SelectionMode.None ? () => s.SelectedItem = data : null });
                list.AddRange(inner.Where(i => i.CanTap || i.CanType));
            }
        }
    }
}
