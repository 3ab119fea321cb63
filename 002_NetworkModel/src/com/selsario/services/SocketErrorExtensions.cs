using System.Net.Sockets;

namespace com.selsario.services
{
    /// <summary>
    /// Maps a socket failure of the login and save services to their result codes, as the jackpot
    /// and mail services do: timeouts, refusals, aborts and missing connections are ConnectionError,
    /// every other code is Fail.
    /// </summary>
    public static class SocketErrorExtensions
    {
        public static LoginServiceResult ToLoginServiceResult(this SocketError socketError)
        {
            return IsConnectionError(socketError) ? LoginServiceResult.ConnectionError : LoginServiceResult.Fail;
        }

        public static SaveServiceResult ToSaveServiceResult(this SocketError socketError)
        {
            return IsConnectionError(socketError) ? SaveServiceResult.ConnectionError : SaveServiceResult.Fail;
        }

        private static bool IsConnectionError(SocketError socketError)
        {
            switch (socketError)
            {
                case SocketError.NotConnected:
                case SocketError.TimedOut:
                case SocketError.ConnectionRefused:
                case SocketError.OperationAborted:
                    return true;
                default:
                    return false;
            }
        }
    }
}
