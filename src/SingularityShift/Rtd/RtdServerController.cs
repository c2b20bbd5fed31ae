namespace SingularityShift.Rtd
{
    using System;
    using System.Linq;
    using System.Reflection;
    using System.Runtime.InteropServices;
    using Microsoft.Office.Interop.Excel;

    /// <summary>
    /// Controls an RTD server created from its ProgID.
    /// </summary>
    public class RtdServerController : IRtdServerController
    {
        private readonly IRtdServer _server;

        /// <summary>
        /// Initializes a new instance of the <see cref="RtdServerController"/> class.
        /// </summary>
        /// <param name="progId">The ProgID of the RTD server.</param>
        public RtdServerController(string progId)
        {
            // Without COM, the server is the loaded class that carries the ProgID.
            Type serverType = (OperatingSystem.IsWindows() ? Type.GetTypeFromProgID(progId) : null)
                ?? AppDomain.CurrentDomain.GetAssemblies().SelectMany(a => a.GetTypes()).First(t =>
                    string.Equals(t.GetCustomAttribute<ProgIdAttribute>()?.Value, progId, StringComparison.OrdinalIgnoreCase));
            _server = (IRtdServer)Activator.CreateInstance(serverType);
        }

        /// <inheritdoc/>
        public int ServerStart(IRTDUpdateEvent callback)
        {
            return _server.ServerStart(callback);
        }

        /// <inheritdoc/>
        public object ConnectData(int topicId, object[] topicStrings, bool getNewValues)
        {
            Array strings = topicStrings;
            return _server.ConnectData(topicId, ref strings, ref getNewValues);
        }

        /// <inheritdoc/>
        public object[,] RefreshData()
        {
            int topicCount = 0;
            return (object[,])_server.RefreshData(ref topicCount);
        }

        /// <inheritdoc/>
        public int Heartbeat()
        {
            return _server.Heartbeat();
        }
    }
}
