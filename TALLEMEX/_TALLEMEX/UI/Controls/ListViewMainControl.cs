/*
 * A list that runs ItemTappedCommand with the tapped item.
 */
using System.Windows.Input;
using Xamarin.Forms;

namespace _TALLEMEX.UI.Controls
{
    public class ListViewMainControl : ListView
    {
        public static readonly BindableProperty ItemTappedCommandProperty =
            BindableProperty.Create("ItemTappedCommand", typeof(ICommand), typeof(ListViewMainControl), null);

        public ICommand ItemTappedCommand
        {
            get { return (ICommand)GetValue(ItemTappedCommandProperty); }
            set { SetValue(ItemTappedCommandProperty, value); }
        }

        public ListViewMainControl(ListViewCachingStrategy strategy) : base(strategy)
        {
            // The handler is attached here, and the parameterless constructor chains to this one,
            // so every instance has it. The tapped item is the command's parameter. CanExecute is
            // checked first, and with no command set a tap does nothing beyond the list's own
            // selection.
            ItemTapped += (sender, e) =>
            {
                if (ItemTappedCommand != null && ItemTappedCommand.CanExecute(e.Item))
                    ItemTappedCommand.Execute(e.Item);
            };
        }

        public ListViewMainControl() : this(ListViewCachingStrategy.RetainElement)
        {
        }
    }
}
