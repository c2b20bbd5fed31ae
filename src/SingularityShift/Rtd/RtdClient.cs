namespace SingularityShift.Rtd
{
    using System.Collections.Generic;
    using System.Threading;
    using Microsoft.Office.Interop.Excel;

    /// <summary>
    /// Subscribes topics on an RTD server and processes the updates it sends.
    /// </summary>
    public abstract class RtdClient : IRTDUpdateEvent
    {
        private readonly IRtdServerController _rtdServer;
        private readonly IRtdDataHandler _dataHandler;
        private readonly IDictionary<int, object[]> _topics;
        private readonly int _heartbeatInterval;
        private Timer _heartbeatTimer;

        /// <summary>
        /// Initializes a new instance of the <see cref="RtdClient"/> class.
        /// </summary>
        /// <param name="rtdServer">The RTD server to use.</param>
        /// <param name="dataHandler">The data handler to send the results to.</param>
        /// <param name="topics">The topics to subscribe to, by topic id.</param>
        /// <param name="heartbeatInterval">The interval (in ms) between heartbeats.</param>
        protected RtdClient(IRtdServerController rtdServer, IRtdDataHandler dataHandler, IDictionary<int, object[]> topics, int heartbeatInterval)
        {
            _rtdServer = rtdServer;
            _dataHandler = dataHandler;
            _topics = topics;
            _heartbeatInterval = heartbeatInterval;
        }

        /// <summary>
        /// Starts the server, subscribes every topic and starts the heartbeat.
        /// </summary>
        /// <param name="getNewValues">Whether the server should send new values at once.</param>
        public void RequestTopics(bool getNewValues)
        {
            _rtdServer.ServerStart(this);
            foreach (KeyValuePair<int, object[]> topic in _topics)
            {
                _rtdServer.ConnectData(topic.Key, topic.Value, getNewValues);
            }

            _heartbeatTimer = new Timer(state => _rtdServer.Heartbeat(), null, _heartbeatInterval, _heartbeatInterval);
        }

        /// <summary>
        /// Called by the server when new data is ready.
        /// </summary>
        public void UpdateNotify()
        {
            ProcessData(_rtdServer.RefreshData());
        }

        /// <summary>
        /// Handles the given data.
        /// </summary>
        /// <param name="data">The data, sent by RTD.</param>
        public virtual void ProcessData(object[,] data)
        {
            _dataHandler.Handle(data);
        }
    }
}
