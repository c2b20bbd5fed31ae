namespace RtdStockClient
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.Net.Sockets;
    using System.Threading;
    using BitFactory.Logging;
    using SingularityShift.Rtd;
    using SingularityShift.SimpleSocket.Client;

    /// <summary>
    /// Class to handle receiving RTD data and passing it to another service via Sockets.
    /// </summary>
    public class ProquoteSocketRtdDataHandler : IRtdDataHandler
    {
        /// <summary>
        /// The client socket, used to send data.
        /// </summary>
        protected readonly ClientSocket _clientSocket;

        /// <summary>
        /// The logger writes data to the log file.
        /// </summary>
        protected readonly Logger _logger;

        /// <summary>
        /// The total number of records sent.
        /// </summary>
        protected int _total = 0;

        /// <summary>
        /// Initializes a new instance of the <see cref="ProquoteSocketRtdDataHandler"/> class.
        /// </summary>
        /// <param name="ip">The IP address of the service to which to send data.</param>
        /// <param name="port">The port of the service receiving data.</param>
        /// <param name="sendFormat">The formatting to be used when sending data.</param>
        /// <param name="sendDelay">The amount of time (in ms) to wait between sending each record.</param>
        /// <param name="logger">The logger used for writing log information.</param>
        public ProquoteSocketRtdDataHandler(string ip, int port, string sendFormat, int sendDelay, Logger logger = null)
        {
            // A null logger becomes a NullLogger so every later log call can go ahead without null
            // checks.
            if (logger == null)
            {
                logger = new NullLogger();
            }

            _logger = logger;
            SendFormat = sendFormat;
            SendDelay = sendDelay;

            _logger.LogDebug("Trying socket connection to " + ip + ":" + port + ".");

            // A failed connection ends the whole process, so a constructed handler always holds a
            // connected socket.
            try
            {
                _clientSocket = new ClientSocket(ip, port);
            }
            catch (SocketException)
            {
                _logger.LogError("Socket connection could not be made.");
                Console.WriteLine("Socket connection could not be made.");
                // Environment.Exit does not return, so the info log below is reached only after a
                // successful connection.
                Program.Exit(1225);
            }

            _logger.LogInfo("Connected to socket at " + ip + ":" + port + ".");
        }

        /// <summary>
        /// Instructs the Data Handler to shutdown.
        /// </summary>
        public void Close()
        {
            _logger.LogInfo("Closing socket connection. Total updates sent: " + _total);
            _clientSocket.Close();
        }

        /// <summary>
        /// Gets the amount of time (in ms) to wait between sending each record.
        /// </summary>
        public int SendDelay { get; protected set; }

        /// <summary>
        /// Gets the formatting to be used when sending data.
        /// </summary>
        public string SendFormat { get; protected set; }

        /// <summary>
        /// Gets or sets the topics the Rtd Server has subscribed to.
        /// </summary>
        public IDictionary<int, object[]> Topics { get; set; }

        /// <summary>
        /// Handles the given data.
        /// </summary>
        /// <param name="rtdData">The data to be handled.</param>
        public void Handle(object[,] rtdData)
        {
            // Updates that arrive before Topics is assigned are dropped and are not counted in the
            // total.
            if (Topics == null)
            {
                return;
            }

            var sentData = new List<string>();  // For logging.

            // Row 0 of each column holds the topic id and row 1 holds its new value, one column
            // per updated topic.
            for (int c = 0; c < rtdData.GetLength(1); c++)
            {
                // Columns whose id or value is null, or whose id is not a configured topic, are
                // skipped. The id must be a boxed int, or the cast throws.
                if (rtdData[0, c] != null && rtdData[1, c] != null && Topics.ContainsKey((int)rtdData[0, c]))
                {
                    var topicResult = Topics[(int)rtdData[0, c]];
                    var result = rtdData[1, c];

                    // Formatting of topics and the result.
                    string dataOut = SendFormat;

                    // With a null SendFormat nothing is sent for the column and it is not counted.
                    if (topicResult != null && result != null && dataOut != null)
                    {
                        // Placeholders are replaced in order, so a topic, stock code or function
                        // text that contains a later placeholder would be replaced again.
                        dataOut = dataOut.Replace("%Topic%", (string)topicResult[0]);
                        dataOut = dataOut.Replace("%StockCode%", (string)topicResult[1]);
                        dataOut = dataOut.Replace("%Function%", (string)topicResult[2]);
                        dataOut = dataOut.Replace("%NewValue%", result.ToString());
                        sentData.Add(dataOut);

                        // The delay applies before every record, so a batch of n records takes at
                        // least n × SendDelay ms; with 50 ms, 20 records take 1 s.
                        if (SendDelay > 0)
                        {
                            Thread.Sleep(SendDelay);
                        }

                        // A failed send is logged and the loop moves on, so one bad send does not
                        // drop the rest of the batch.
                        try
                        {
                            _clientSocket.Send(dataOut);
                        }
                        catch (Exception ex)
                        {
                            _logger.LogError("Problem sending data: " + ex);
                        }
                    }
                }
            }

            // The total counts formatted records, including any whose send threw.
            _total += sentData.Count;
            _logger.LogInfo("Sent RTD data:\n\n" + string.Join("\n", sentData.ToArray()));
        }
    }
}
