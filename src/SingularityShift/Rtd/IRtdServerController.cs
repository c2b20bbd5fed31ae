namespace SingularityShift.Rtd
{
    using Microsoft.Office.Interop.Excel;

    /// <summary>
    /// What an RTD client needs of an RTD server.
    /// </summary>
    public interface IRtdServerController
    {
        /// <summary>
        /// Starts the server with the callback to notify of updates.
        /// </summary>
        int ServerStart(IRTDUpdateEvent callback);

        /// <summary>
        /// Subscribes one topic and returns its first value.
        /// </summary>
        object ConnectData(int topicId, object[] topicStrings, bool getNewValues);

        /// <summary>
        /// Returns the changed topics: row 0 the topic ids, row 1 their values.
        /// </summary>
        object[,] RefreshData();

        /// <summary>
        /// Tells whether the server is still alive.
        /// </summary>
        int Heartbeat();
    }
}
