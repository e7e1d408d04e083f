/*
 * A card that paints a rounded, shadowed linear gradient behind a person's photo, nickname, name,
 * role and company name. Changing either colour invalidates the SkiaSharp canvas, and its paint
 * handler then redraws the gradient from StartColor, EndColor and Horizontal. Changing Img chooses
 * the loading and error placeholders for imagem. The text properties and Command are only stored
 * here for bindings to read.
 */
using System;
using System.Windows.Input;
using SkiaSharp;
using SkiaSharp.Views.Forms;
using Xamarin.Forms;
using _TALLEMEX.Helpers;


namespace _TALLEMEX.UI.Controls
{
    public partial class CardView : ContentView
    {

		/// <summary>
		/// This is a plain property, not a bindable one, so setting it does not invalidate the
		/// surface and it only takes effect on the next paint.
		/// </summary>
		public bool Horizontal { get; set; }

		public Color StartColor
		{
            set {
                SetValue(StartColorProperty, value);
            }
			get {
                return (Color)GetValue(StartColorProperty);
			}
		}

		public Color EndColor
		{
            set {
                SetValue(EndColorProperty, value);
            }
			get {
                return (Color)GetValue(EndColorProperty);
			}
		}

        public string Img
        {
            set 
            {
                SetValue(ImgProperty, value);
            }
            get 
            {
                return (string)GetValue(ImgProperty);
            }
        }

        public string ApelidoPessoa
        {
            set
            {
                SetValue(ApelidoPessoaProperty, value);
            }
            get
            {
                return (string)GetValue(ApelidoPessoaProperty);
            }
        } 

        public string NomePessoa
        {
            set
            {
                SetValue(NomePessoaProperty, value);
            }
            get
            {
                return (string)GetValue(NomePessoaProperty);
            }
        }

        public string CargoPessoa
        {
            set
            {
                SetValue(CargoPessoaProperty, value);
            }
            get
            {
                return (string)GetValue(CargoPessoaProperty);
            }
        }

        public string NomeFantasia
        {
            set
            {
                SetValue(NomeFantasiaProperty, value);
            }
            get
            {
                return (string)GetValue(NomeFantasiaProperty);
            }
        }

        /// <summary>
        /// Gets or sets the command bindable property.
        /// </summary>
        /// <value>The command.</value>
        public ICommand Command
        {
            get { return (ICommand)GetValue(CommandProperty); }
            set { SetValue(CommandProperty, value); }
        }

        /// <summary>
        /// Both colours default to Transparent, which OnPaintSurface treats as nothing to draw.
        /// </summary>
        public static readonly BindableProperty StartColorProperty =
            BindableProperty.Create (propertyName: "StartColor", returnType: typeof(Color), declaringType: typeof(CardView), defaultBindingMode: BindingMode.OneWay, defaultValue: Color.Transparent);

		public static readonly BindableProperty EndColorProperty =
			BindableProperty.Create (propertyName: "EndColor", returnType: typeof(Color), declaringType: typeof(CardView), defaultBindingMode: BindingMode.OneWay, defaultValue: Color.Transparent);

        /// <summary>
        /// The text properties default to an empty string rather than null.
        /// </summary>
        public static readonly BindableProperty ImgProperty =
            BindableProperty.Create (propertyName: "Img", returnType: typeof(string), declaringType: typeof(CardView), defaultBindingMode: BindingMode.OneWay, defaultValue: string.Empty);

        public static readonly BindableProperty ApelidoPessoaProperty =
            BindableProperty.Create (propertyName: "ApelidoPessoa", returnType: typeof(string), declaringType: typeof(CardView), defaultBindingMode: BindingMode.OneWay, defaultValue: string.Empty);

        public static readonly BindableProperty NomePessoaProperty =
			BindableProperty.Create(propertyName: "NomePessoa", returnType: typeof(string), declaringType: typeof(CardView), defaultBindingMode: BindingMode.OneWay, defaultValue: string.Empty);

		public static readonly BindableProperty CargoPessoaProperty =
			BindableProperty.Create(propertyName: "CargoPessoa", returnType: typeof(string), declaringType: typeof(CardView), defaultBindingMode: BindingMode.OneWay, defaultValue: string.Empty);

		public static readonly BindableProperty NomeFantasiaProperty =
			BindableProperty.Create(propertyName: "NomeFantasia", returnType: typeof(string), declaringType: typeof(CardView), defaultBindingMode: BindingMode.OneWay, defaultValue: string.Empty);

        public static readonly BindableProperty CommandProperty =
			BindableProperty.Create("Command", typeof(ICommand), typeof(CardView), null, BindingMode.OneWay);

        public CardView()
        {
            InitializeComponent();
        }

        protected override void OnPropertyChanged([System.Runtime.CompilerServices.CallerMemberName] string propertyName = null)
        {
            base.OnPropertyChanged(propertyName);

			// Only the two gradient colours trigger a repaint, and other property changes leave
			// the canvas as it is.
			if (propertyName == StartColorProperty.PropertyName ||
				propertyName == EndColorProperty.PropertyName)
			{
				SKCanvasView.InvalidateSurface();
			}

            if (propertyName == ImgProperty.PropertyName)
            {
                // An Img value containing "cxo" gets CIO.png as both its loading and its error
                // placeholder, and any other value gets Pat.png. This runs only when Img changes,
                // so this code sets no placeholder while Img keeps its default.
                if (this.Img != null && this.Img.Contains("cxo"))
                {
                    imagem.LoadingPlaceholder = "CIO.png";
                    imagem.ErrorPlaceholder = "CIO.png";
                }

                else
                {
                    imagem.LoadingPlaceholder = "Pat.png";
                    imagem.ErrorPlaceholder = "Pat.png";
                }
            }
        }

        void OnPaintSurface(object sender, SKPaintSurfaceEventArgs args)
		{
			// If either colour is still Transparent, nothing is drawn and the canvas is not
			// cleared.
			if (StartColor != Color.Transparent && EndColor != Color.Transparent)
			{
				SKImageInfo info = args.Info;
				SKSurface surface = args.Surface;
				SKCanvas canvas = surface.Canvas;

				SKRect rect = SKRect.Create(info.Size);

				// ratio converts view units to canvas pixels. A 1080-pixel canvas on a 360-unit
				// view gives 3, so a left margin of 10 becomes 30 pixels and the corner radius
				// becomes 15 pixels.
				float ratio = (float)(rect.Width / SKCanvasView.Width);
				float margin = (float)(SKCanvasView.Margin.Left * ratio);
				float radius = 5 * ratio;

				canvas.Clear();

				SKColor[] colors = {
					StartColor.ToSKColor(),
					EndColor.ToSKColor()
				};

				// The gradient points come from the canvas before it is enlarged. Horizontally the
				// blend runs from the centre to the right edge, so Clamp fills the left half with
				// StartColor. Vertically it runs from the middle to the bottom, which leaves the
				// top half in StartColor.
				SKPoint start = Horizontal ? new SKPoint(rect.MidX, 0) : new SKPoint(0, rect.MidY);
				SKPoint end = Horizontal ? new SKPoint(rect.Width, 0) : new SKPoint(0, rect.Height);

				// Inflate grows the rectangle by margin on every side, so it reaches past the
				// canvas edges by that amount.
				rect.Inflate(margin, margin);

				using (SKPaint fillPaint = new SKPaint())
				{
					fillPaint.Style = SKPaintStyle.Fill;
					fillPaint.Shader = SKShader.CreateLinearGradient(start, end, colors, null, SKShaderTileMode.Clamp);

					fillPaint.IsAntialias = true;
					// The shadow is offset 2 by 2 pixels with a blur sigma of 5, in black at alpha
					// 128 of 255, which is about half opacity.
					fillPaint.ImageFilter = SKImageFilter.CreateDropShadow(2, 2, 5, 5, SKColors.Black.WithAlpha(128));

					canvas.DrawRoundRect(rect, radius, radius, fillPaint);
				}
			}
		}
	}
}
