/*
 * Maps a socket error to a jackpot service result. The four connection-level errors (not
 * connected, timed out, refused, aborted) become ConnectionError, and every other code becomes
 * Fail.
 */
using com.selsario.services;
using System.Net.Sockets;

namespace Assets.Scripts.Network.JcJackpotService.Extensions
{
    public static class SocketErrorExtensions
    {
        #region PUBLIC
        public static JackpotServiceResult ToJackpotServiceResult(this SocketError socketError)
        {
            switch (socketError)
            {
                case SocketError.NotConnected:
                case SocketError.TimedOut:
                case SocketError.ConnectionRefused:
                case SocketError.OperationAborted:
                    return JackpotServiceResult.ConnectionError;
                default:
                    return JackpotServiceResult.Fail;
            }
        }
        #endregion
    }
}
