/*
 * A plain property bag describing one menu button: its label text, image, color, the grid column
 * and row it sits in, the command it runs and a page type.
 */
using _TALLEMEX.Service;
using System;
using System.Drawing;
using System.Windows.Input;

namespace _TALLEMEX.UI.Menu
{
    public class DetailButtons : ModelBackup
    {
        public DetailButtons()
        {
        }

        public String LabelButton { get; set; }
        public String ImageButton { get; set; }
        public Color CollorButton { get; set; }
        public Int32 GridColumnButton { get; set; }
        public Int32 GridRowButton { get; set; }
        public ICommand CommandButton { get; set; }
        public Type typePage { get; set; }

    }
}
