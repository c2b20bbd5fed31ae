// Replacement for Excel's RTD interop interfaces: Excel's signatures, only the members called.
namespace Microsoft.Office.Interop.Excel
{
    using System;

    /// <summary>
    /// A real-time-data server.
    /// </summary>
    public interface IRtdServer
    {
        /// <summary>
        /// Starts the server with the callback to notify of updates.
        /// </summary>
        int ServerStart(IRTDUpdateEvent CallbackObject);

        /// <summary>
        /// Subscribes a topic and returns its first value.
        /// </summary>
        object ConnectData(int TopicID, ref Array Strings, ref bool GetNewValues);

        /// <summary>
        /// Returns the changed topics as a 2 x n array of ids and values.
        /// </summary>
        Array RefreshData(ref int TopicCount);

        /// <summary>
        /// Tells whether the server is still alive.
        /// </summary>
        int Heartbeat();
    }

    /// <summary>
    /// The callback a server notifies of updates.
    /// </summary>
    public interface IRTDUpdateEvent
    {
        /// <summary>
        /// Tells the client that new data is ready.
        /// </summary>
        void UpdateNotify();
    }
}
