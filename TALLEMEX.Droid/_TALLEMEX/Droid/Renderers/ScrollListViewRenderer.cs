/*
 * When the ItemsSource of a ScrollListView changes, scrolls the native list to the element whose
 * AtividadeAtual is true. The source must be an ICollection of ListViewEnsalamento. The target row
 * counts one extra row for each element up to and including the found one, plus the Count of every
 * element before it.
 */
using System.ComponentModel;
using System.Linq;
using _TALLEMEX.Droid.Renderers;
using Android.Views;
using _TALLEMEX.UI.Controls;
using _TALLEMEX.Models;
using System.Collections;
using System.Collections.Generic;
using Xamarin.Forms;
using Xamarin.Forms.Platform.Android;

[assembly: ExportRenderer(typeof(ScrollListView), typeof(ScrollListViewRenderer))]

namespace _TALLEMEX.Droid.Renderers
{
    public class ScrollListViewRenderer : ListViewRenderer
    {
        public ScrollListViewRenderer(Android.Content.Context context) : base(context)
        {
        }

        protected override void OnElementPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            base.OnElementPropertyChanged(sender, e);

            if (Control == null || e.PropertyName != ListView.ItemsSourceProperty.PropertyName) return;

            var lv = sender as ListView;

            var source = (ICollection)lv.ItemsSource;
            var lists = source.Cast<ListViewEnsalamento>();
            var item = lists.FirstOrDefault(p => p.AtividadeAtual);

            // If no element is flagged, the list keeps its current scroll position.
            if (item == null) return;

            var posList = lists.ToList().IndexOf(item);

            // For example, if the flagged element is at index 2 and the earlier elements have
            // Counts 3 and 2, the row is 3 + 2 + 3 = 8.
            var posItem = posList + 1;

            for (int i = posList - 1; i >= 0; i--)
            {
                posItem += lists.ElementAt(i).Count;
            }

            Control?.SetSelection(posItem);
        }
    }
}
