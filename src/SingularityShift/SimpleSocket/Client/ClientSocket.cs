namespace SingularityShift.SimpleSocket.Client
{
    using System.Net.Sockets;
    using System.Text;

    /// <summary>
    /// A TCP client socket that sends text.
    /// </summary>
    public class ClientSocket
    {
        private readonly Socket _socket = new Socket(SocketType.Stream, ProtocolType.Tcp);

        /// <summary>
        /// Initializes a new instance of the <see cref="ClientSocket"/> class, connected at once.
        /// </summary>
        /// <param name="ip">The IP address to connect to.</param>
        /// <param name="port">The port to connect to.</param>
        public ClientSocket(string ip, int port)
        {
            _socket.Connect(ip, port);
        }

        /// <summary>
        /// Sends the text's UTF-8 bytes, with nothing added.
        /// </summary>
        public void Send(string data)
        {
            _socket.Send(Encoding.UTF8.GetBytes(data));
        }

        /// <summary>
        /// Closes the socket.
        /// </summary>
        public void Close()
        {
            _socket.Close();
        }
    }
}
