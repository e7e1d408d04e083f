/*
 * Contract that raises a local notification built from one Contato.
 */
using TALLEMEX.Models;

namespace TALLEMEX.Abstractions
{
    public interface ILocalPush
    {
        void SendLocalNotificationFromMessage(Contato contato );

    }
}
