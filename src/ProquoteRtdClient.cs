namespace RtdStockClient
{
    using System.Collections.Generic;
    using SingularityShift.Rtd;

    /// <summary>
    /// RTD client that passes the data it receives to a data handler.
    /// </summary>
    public class ProquoteRtdClient : RtdClient
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="ProquoteRtdClient"/> class.
        /// </summary>
        /// <param name="rtdServer">The RTD server to use.</param>
        /// <param name="topics">The topics to subscribe to.</param>
        /// <param name="dataHandler">The data handler to send the results to.</param>
        /// <param name="heartbeatInterval">The interval (in ms) between heartbeats.</param>
        public ProquoteRtdClient(IRtdServerController rtdServer, IDictionary<int, object[]> topics, IRtdDataHandler dataHandler, int heartbeatInterval)
            : base(rtdServer, dataHandler, topics, heartbeatInterval)
        {
            // The handler is also stored here so ProcessData can reach it through this class's own
            // property.
            DataHandler = dataHandler;
        }

        /// <summary>
        /// Gets the data handler.
        /// </summary>
        public IRtdDataHandler DataHandler { get; protected set; }

        /// <summary>
        /// Handles the given data.
        /// </summary>
        /// <param name="data">The data, sent by RTD.</param>
        public override void ProcessData(object[,] data)
        {
            // Every update batch the base client delivers goes straight to the handler, on the
            // thread that called this method.
            DataHandler.Handle(data);
        }
    }
}
