/*
 * Renders CustomListView on Android with the native list's selector replaced by the empty_selector
 * layout resource, applied once the native control exists.
 */
using Android.Content;
using _TALLEMEX.Droid.Renderers;
using Android.Views;
using Xamarin.Forms;
using Xamarin.Forms.Platform.Android;

[assembly: ExportRenderer(typeof(_TALLEMEX.UI.Controls.CustomListView), typeof(CustomListViewRenderer))]

namespace _TALLEMEX.Droid.Renderers
{
	public class CustomListViewRenderer : ListViewRenderer
	{
		public CustomListViewRenderer(Context context) : base(context)
		{
		}

		protected override void OnElementChanged(ElementChangedEventArgs<ListView> e)
		{
			base.OnElementChanged(e);

			// Control can still be null at this point, so the selector is only set when it exists.
			if (Control != null)
			{
                Control.SetSelector(_TALLEMEX.Droid.Resource.Layout.empty_selector);
            }
		}
	}
}
