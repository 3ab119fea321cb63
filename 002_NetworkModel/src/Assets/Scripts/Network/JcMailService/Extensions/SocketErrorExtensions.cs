/*
 * Maps a socket error to a mail service result. The four connection-level errors (not connected,
 * timed out, refused, aborted) become ConnectionError, and every other code becomes Fail.
 */
using com.selsario.services;
using System.Net.Sockets;

namespace Assets.Scripts.Network.JcMailService.Extensions
{
    public static class SocketErrorExtensions
    {
        #region PUBLIC
        public static MailServiceResult ToMailServiceResult(this SocketError socketError)
        {
            switch (socketError)
            {
                case SocketError.NotConnected:
                case SocketError.TimedOut:
                case SocketError.ConnectionRefused:
                case SocketError.OperationAborted:
                    return MailServiceResult.ConnectionError;
                default:
                    return MailServiceResult.Fail;
            }
        }
        #endregion
    }
}
