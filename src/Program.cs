namespace RtdStockClient
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using BitFactory.Logging;
    using Nini.Config;
    using SingularityShift.Rtd;

    /// <summary>
    /// Entry-point class for the application.
    /// </summary>
    public static class Program
    {
        /// <summary>
        /// The RTD Client that holds the topics and calls RTD.
        /// </summary>
        public static ProquoteRtdClient RtdClient;

        /// <summary>
        /// The source of the configuration file.
        /// </summary>
        private static IConfigSource _configSource;

        /// <summary>
        /// The local logger.
        /// </summary>
        private static Logger _logger;

        /// <summary>
        /// Entry-point for the application.
        /// </summary>
        /// <param name="args">Application arguments.</param>
        public static void Main(string[] args)
        {
            // The first command-line argument, when present, overrides the default config file
            // path.
            _configSource = new XmlConfigSource(args.Length > 0 ? args[0] : "Config.xml");
            IConfig config = _configSource.Configs["Stocks"];
            IConfig socketConfig = _configSource.Configs["Socket"];
            IConfig rtdServerConfig = _configSource.Configs["RtdServer"];
            _logger = ConfigLogger.Instance;

            _logger.LogDebug("Reading config file.");

            // Create the RTD server controller.
            var rtdServerController = new RtdServerController(rtdServerConfig.Get("ProgID", "mlrtd.rtdfunctions"));

            // Get the list of topics to use.
            IDictionary<int, object[]> topics = GetTopics(config);

            // Create the data handler that forwards updates over the socket.
            IRtdDataHandler dataHandler = new ProquoteSocketRtdDataHandler(
                socketConfig.Get("IPAddress", "127.0.0.1"),
                socketConfig.GetInt("Port", 1743),
                socketConfig.Get("SendFormat", "%StockCode%,%Function%,%NewValue%"),
                socketConfig.GetInt("SendDelay", 0),
                _logger)
            {
                Topics = topics
            };

            // Create the RTD Client.
            int heartbeatInterval = rtdServerConfig.GetInt("HeartbeatInterval", 2000);
            // The handler and the client share one topics dictionary, so the ids used to subscribe
            // match the ids the handler looks up.
            RtdClient = new ProquoteRtdClient(rtdServerController, topics, dataHandler, heartbeatInterval);

            // Start it up.
            RtdClient.RequestTopics(true);

            Console.WriteLine("RTD Client started. Listening for updates.");

            string command;

            // Wait until we want to stop.
            do
            {
                Console.Write("Enter a command: ");

                // ReadLine returns null at end of input, which also ends the loop, so redirected
                // input cannot spin forever.
                command = Console.ReadLine();
            }
            while (command != null && command != "exit");

            // Only the socket is closed here; the process then ends as Main returns.
            dataHandler.Close();
        }

        /// <summary>
        /// Gets a list of topics from the given config node.
        /// </summary>
        /// <param name="configNode">The config node containing the topics.</param>
        /// <returns>A dictionary of the topics.</returns>
        private static IDictionary<int, object[]> GetTopics(IConfig configNode)
        {
            var topics = new Dictionary<int, object[]>();

            // Ids start at 1000 and rise by one per topic in enumeration order.
            int topicId = 1000;

            // Every combination of topic, stock code and function becomes its own topic. Two
            // topics, three codes and two functions give 12 ids, 1000 to 1011. An empty StockCodes
            // or RtdFunctions still splits into one empty entry.
            foreach (var topic in
                from mainTopic in configNode.Get("Topics", "Price").Split(',') 
                from stock in configNode.Get("StockCodes", string.Empty).Split(',') 
                from function in configNode.Get("RtdFunctions", string.Empty).Split(',')
                select new object[]
                {
                    mainTopic, stock, function
                })
            {
                // Assignment by index cannot throw on a repeated key, and each id is used once.
                topics[topicId] = topic;
                topicId++;
            }

            return topics;
        }

        /// <summary>
        /// Exits the application with the given code.
        /// </summary>
        /// <param name="exitCode">The exit code.</param>
        public static void Exit(int exitCode)
        {
            Environment.Exit(exitCode);
        }
    }
}
