/*
 * The place the survey's question groups keep for a connection notice; it shows nothing by itself.
 */
using Xamarin.Forms;

namespace _TALLEMEX.View
{
    public class ConnectivityView : ContentView
    {
    }
}
