/*
 * Asks the device whether it is online before a call to the servers.
 */
using System.Threading.Tasks;
using Plugin.Connectivity;

namespace _TALLEMEX.UI.Controls
{
    public class ControlConnect
    {
        public Task<bool> VerifyConnect()
        {
            return Task.FromResult(CrossConnectivity.Current.IsConnected);
        }
    }
}
