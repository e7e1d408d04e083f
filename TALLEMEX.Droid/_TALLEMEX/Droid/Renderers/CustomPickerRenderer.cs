/*
 * Builds the Android background for a picker: a grey outlined shape with a small bitmap drawn on
 * top. OnElementChanged casts the element to CustomPickerIcon. When that element has an image
 * name, AddPickerStyles stacks the outline and the bitmap from GetDrawable into one LayerDrawable.
 */
using System;
using Android.Content;
using Android.Graphics;
using Android.Graphics.Drawables;
using Android.Views;
using Xamarin.Forms;
using Xamarin.Forms.Platform.Android;
using _TALLEMEX.Droid.Renderers;
using _TALLEMEX.UI.Controls;

[assembly: ExportRenderer(typeof(CustomPickerIcon), typeof(CustomPickerRenderer))]

namespace _TALLEMEX.Droid.Renderers
{
    public class CustomPickerRenderer : PickerRenderer
    {
        private CustomPickerIcon element;

        public CustomPickerRenderer(Context context) : base(context)
        {
        }

        protected override void OnElementChanged(ElementChangedEventArgs<Picker> e)
        {
            base.OnElementChanged(e);

            element = (CustomPickerIcon)Element;

            // The background is replaced only when both the native control and the element exist
            // and an image name is given, otherwise the default picker background stays.
            if (Control != null && Element != null && !String.IsNullOrEmpty(element.Image))
            {
               Control.Background = AddPickerStyles(element.Image);
            }
        }

        public override void DispatchSetSelected(bool selected)
        {
            base.DispatchSetSelected(selected);
        }

        public LayerDrawable AddPickerStyles(string imagePath)
        {
            var shape = new ShapeDrawable();
            shape.Paint.Color = Android.Graphics.Color.Gray;
            shape.SetPadding(10, 10, 10, 10);
            shape.Paint.SetStyle(Paint.Style.Stroke);
            // Array order is drawing order, so the outline at index 0 is drawn first and the image
            // lies over it.
            Drawable[] layers = { shape, GetDrawable(imagePath) };

            LayerDrawable layerDrawable = new LayerDrawable(layers);
            layerDrawable.SetLayerInset(0, 0, 0, 0, 0);

            return layerDrawable;
        }

        private BitmapDrawable GetDrawable(string imagePath)
        {
            int resID = Resources.GetIdentifier(imagePath, "drawable", Context.PackageName);

            Drawable drawable = ResourceManager.GetDrawable(this.Resources, imagePath);
            Bitmap originalBitmap = ((BitmapDrawable)drawable).Bitmap;
            // Scaling with filtering keeps the icon at the source size.
            BitmapDrawable newDrawable = new BitmapDrawable(this.Resources, Bitmap.CreateScaledBitmap(originalBitmap, originalBitmap.Width, originalBitmap.Height, true));
            // Bottom gravity puts the bitmap at the bottom of the layer bounds instead of
            // stretching it to fill them.
            newDrawable.Gravity = GravityFlags.Bottom;

            return newDrawable;
        }
    }
}
