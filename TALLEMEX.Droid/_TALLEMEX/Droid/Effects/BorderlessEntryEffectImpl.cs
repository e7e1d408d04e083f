/*
 * Removes the background of an Android EditText when the effect attaches, which takes away its
 * underline and fill.
 */
using Android.Graphics.Drawables;
using Android.Widget;
using Xamarin.Forms.Platform.Android;

[assembly: Xamarin.Forms.ResolutionGroupName("Caeno")]
[assembly: Xamarin.Forms.ExportEffect(typeof(_TALLEMEX.Droid.Effects.BorderlessEntryEffectImpl), "BorderlessEntryEffect")]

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
