/*
 * Removes the background of an Android EditText when the effect attaches, which takes away its
 * underline and fill.
 */
using Android.Graphics.Drawables;
using Android.Widget;
using Xamarin.Forms.Platform.Android;

namespace _TALLEMEX.Droid.Effects
{
    public class BorderlessEntryEffectImpl : PlatformEffect
    {
		protected override void OnAttached()
		{
			if (Control is EditText)
			{
				Control.SetBackground(null);

			}

		}

		protected override void OnDetached()
		{
			
		}
	}
}
