/*
 * Contract that raises a local notification built from one Contato.
 */
using _TALLEMEX.Models;

namespace _TALLEMEX.Abstractions
{
    public interface ILocalPush
    {
        void SendLocalNotificationFromMessage(Contato contato );

    }
}
