/*
 * A list of choices, one row per item of ItemsSource showing the item's DisplayPath property.
 * Tapping a row selects it, up to SelectedItemNumber rows, or unselects it. Selected items are
 * kept in SelectedItemList (the view model's dictionary), keyed as in ItemsSource. Style is the
 * rows' label style.
 */
using System.Collections;
using Xamarin.Forms;

namespace _TALLEMEX.UI.Controls
{
    public class RadioButton : StackLayout
    {
        /// <summary>
        /// Every property except SelectedItemNumber rebuilds all rows when it changes. Changing the
        /// limit only affects later taps.
        /// </summary>
        public static readonly BindableProperty ItemsSourceProperty =
            BindableProperty.Create("ItemsSource", typeof(IEnumerable), typeof(RadioButton), null, propertyChanged: (b, o, n) => ((RadioButton)b).Build());

        public static readonly BindableProperty DisplayPathProperty =
            BindableProperty.Create("DisplayPath", typeof(string), typeof(RadioButton), null, propertyChanged: (b, o, n) => ((RadioButton)b).Build());

        public static readonly BindableProperty RadioSizeProperty =
            BindableProperty.Create("RadioSize", typeof(double), typeof(RadioButton), 25d, propertyChanged: (b, o, n) => ((RadioButton)b).Build());

        public static readonly BindableProperty SelectedItemListProperty =
            BindableProperty.Create("SelectedItemList", typeof(IDictionary), typeof(RadioButton), null, propertyChanged: (b, o, n) => ((RadioButton)b).Build());

        public static readonly BindableProperty SelectedItemNumberProperty =
            BindableProperty.Create("SelectedItemNumber", typeof(int), typeof(RadioButton), 1);

        /// <summary>
        /// Hides the layout's own Style with new: this one styles each row's label, and the
        /// StackLayout itself keeps its base style.
        /// </summary>
        public static new readonly BindableProperty StyleProperty =
            BindableProperty.Create("Style", typeof(Style), typeof(RadioButton), null, propertyChanged: (b, o, n) => ((RadioButton)b).Build());

        public new Style Style
        {
            get { return (Style)GetValue(StyleProperty); }
            set { SetValue(StyleProperty, value); }
        }

        public IEnumerable ItemsSource
        {
            get { return (IEnumerable)GetValue(ItemsSourceProperty); }
            set { SetValue(ItemsSourceProperty, value); }
        }

        public string DisplayPath
        {
            get { return (string)GetValue(DisplayPathProperty); }
            set { SetValue(DisplayPathProperty, value); }
        }

        public double RadioSize
        {
            get { return (double)GetValue(RadioSizeProperty); }
            set { SetValue(RadioSizeProperty, value); }
        }

        public IDictionary SelectedItemList
        {
            get { return (IDictionary)GetValue(SelectedItemListProperty); }
            set { SetValue(SelectedItemListProperty, value); }
        }

        public int SelectedItemNumber
        {
            get { return (int)GetValue(SelectedItemNumberProperty); }
            set { SetValue(SelectedItemNumberProperty, value); }
        }

        /// <summary>
        /// Drops all rows and creates one per item. With no ItemsSource the control is left empty.
        /// </summary>
        void Build()
        {
            Children.Clear();
            if (ItemsSource == null)
                return;
            foreach (var item in ItemsSource)
            {
                // An item with a Key property, such as a dictionary entry, is keyed by that Key,
                // otherwise by the item itself. A KeyValuePair(3, "Sim") is keyed 3.
                var key = item.GetType().GetProperty("Key")?.GetValue(item) ?? item;
                // With no DisplayPath the item itself is shown. If the named property is missing,
                // the text is null and the label is empty. For the pair above, DisplayPath "Value"
                // shows "Sim".
                var text = DisplayPath == null ? item : item.GetType().GetProperty(DisplayPath)?.GetValue(item);
                var image = new Image { WidthRequest = RadioSize, HeightRequest = RadioSize, Source = RadioImage(key) };
                var row = new StackLayout
                {
                    Orientation = StackOrientation.Horizontal,
                    Children = { image, new Label { Text = text?.ToString(), Style = Style, VerticalOptions = LayoutOptions.Center } }
                };
                var tap = new TapGestureRecognizer();
                // A selected key is removed. An unselected key is added with its text only while
                // fewer than SelectedItemNumber are selected, so at the default of 1 the user must
                // clear a choice before picking another. The dictionary is changed in place, so no
                // rebuild runs and only this row's image is refreshed.
                tap.Tapped += (s, e) =>
                {
                    if (SelectedItemList == null)
                        return;
                    if (SelectedItemList.Contains(key))
                        SelectedItemList.Remove(key);
                    else if (SelectedItemList.Count < SelectedItemNumber)
                        SelectedItemList.Add(key, text);
                    image.Source = RadioImage(key);
                };
                row.GestureRecognizers.Add(tap);
                Children.Add(row);
            }
        }

        ImageSource RadioImage(object key)
        {
            // The file name converts to an image source. Without a dictionary every row shows as
            // unselected.
            return SelectedItemList != null && SelectedItemList.Contains(key) ? "radio_on.png" : "radio_off.png";
        }
    }
}
