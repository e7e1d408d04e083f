/*
 * A tile button whose height comes from the screen size, whose label is stored with one marker
 * removed and is translated on every read, and which plays a short shrink-and-restore animation
 * when tapped before it raises Clicked and then runs Command with CommandParameter. The bindable
 * properties hold the bound state, and the tap handler is the only place the event and the command
 * fire.
 */
using System;
using System.Threading.Tasks;
using System.Windows.Input;
using _TALLEMEX.Helpers;
using FFImageLoading.Svg.Forms;
using Xamarin.Forms;
#pragma warning disable IDE0060
namespace _TALLEMEX.UI.Controls
{
    public partial class ButtonsDetailPage : CustomFrame
    {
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
        /// Gets or sets the command parameter bindable property.
        /// </summary>
        /// <value>The command parameter.</value>
        public object CommandParameter
        {
            get { return GetValue(CommandParameterProperty); }
            set { SetValue(CommandParameterProperty, value); }
        }

        /// <summary>
        /// Gets or sets the text bindable property.
        /// </summary>
        /// <value>The text.</value>
        public string Text
        {
            // The stored value stays untranslated, and TranslateText runs on every get, so each
            // read returns the current translation.
            get { return translate.TranslateText((string)GetValue(TextProperty)); }
            // Every occurrence of "MÚLTIPLO" is removed before storing, so the stored text never
            // contains it.
            set { SetValue(TextProperty, value.Replace("MÚLTIPLO", "")); }
        }

        public bool TrobaIs
        {
            get { return (bool)GetValue(TextTroba); }
            set { SetValue(TextTroba, value); }
        }

        public string SourceString
        {
            get { return (string)GetValue(SourceStringProperty);  }
            set { SetValue(SourceStringProperty, value);  }
        }

        /// <summary>
        /// The command property.
        /// </summary>
        public static readonly BindableProperty CommandProperty =
            BindableProperty.Create ("Command", typeof(ICommand), typeof(Button), null,
                                     defaultBindingMode: BindingMode.OneWay);

        /// <summary>
        /// The command parameter property.
        /// </summary>
        public static readonly BindableProperty CommandParameterProperty =
            BindableProperty.Create ("CommandParameter", typeof(object), typeof(Button), default(object), defaultBindingMode: BindingMode.OneWay);

        /// <summary>
        /// The text property.
        /// </summary>
        public static readonly BindableProperty TextProperty =
            BindableProperty.Create("Text", typeof(string), typeof(Button), default(string), defaultBindingMode: BindingMode.OneWay);

        public static readonly BindableProperty TextTroba =
            BindableProperty.Create("TrobaIs", typeof(bool), typeof(Button), null, defaultBindingMode: BindingMode.OneWay);

        public static readonly BindableProperty SourceStringProperty =
            BindableProperty.Create("SourceString", typeof(string), typeof(SvgCachedImage), null, BindingMode.OneWay);

        public TranslateExtension translate = new TranslateExtension();

        public event EventHandler Clicked;

        public ButtonsDetailPage()
        {
            InitializeComponent();
            // Height starts at a fifth of the screen and drops to 80% of that when it exceeds 100:
            // a screen of 800 gives 160 and then 128, while a screen of 400 keeps 80. The result
            // can still be above 100.
            HeightRequest = App.ScreenHeight / 5;
            if (HeightRequest > 100) 
                HeightRequest = (App.ScreenHeight / 5) * 0.8;            
        }

        async void Handle_Tapped(object sender, System.EventArgs e)
        {
            // The tile shrinks to 90% in 50 ms, holds for 100 ms and returns in 50 ms, so the
            // event and the command fire only after about 200 ms.
            await this.ScaleTo(0.9, 50, Easing.Linear);
            await Task.Delay(100);
            await this.ScaleTo(1, 50, Easing.Linear);

            // Copying the delegate to a local keeps the null check and the call on the same
            // handler list, even if a subscriber detaches in between.
            EventHandler handler = this.Clicked;
            if (handler != null)
            {
                handler(this, EventArgs.Empty);
            }
            // Command runs only after all Clicked handlers have returned, and it receives
            // CommandParameter.
            if (Command != null)
            {
                Command.Execute(CommandParameter);
            }
        }
    }
}
