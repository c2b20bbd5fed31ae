// Stand-in for the vendor's RTD price server (ProgID mlrtd.rtdfunctions), a COM program that cannot
// run here: it moves each subscribed price by a small random step about once a second.
namespace RtdStockClient.Stubs
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.Runtime.InteropServices;
    using System.Threading;
    using Microsoft.Office.Interop.Excel;

    /// <summary>
    /// A stand-in RTD server giving random-walk prices.
    /// </summary>
    [ProgId("mlrtd.rtdfunctions")]
    public class RtdPriceServer : IRtdServer
    {
        private readonly Dictionary<int, decimal> _prices = new Dictionary<int, decimal>();
        private readonly HashSet<int> _changed = new HashSet<int>();
        private readonly Random _random = new Random();
        private IRTDUpdateEvent _callback;
        private Timer _timer;

        /// <inheritdoc/>
        public int ServerStart(IRTDUpdateEvent CallbackObject)
        {
            _callback = CallbackObject;
            _timer = new Timer(Tick, null, 1000, Timeout.Infinite);
            return 1;
        }

        /// <inheritdoc/>
        public object ConnectData(int TopicID, ref Array Strings, ref bool GetNewValues)
        {
            lock (_prices)
            {
                return _prices[TopicID] = 50m + _random.Next(10000) / 100m;
            }
        }

        /// <inheritdoc/>
        public Array RefreshData(ref int TopicCount)
        {
            lock (_prices)
            {
                var data = new object[2, _changed.Count];
                TopicCount = 0;
                foreach (int id in _changed)
                {
                    data[0, TopicCount] = id;
                    data[1, TopicCount++] = _prices[id];
                }

                _changed.Clear();
                return data;
            }
        }

        /// <inheritdoc/>
        public int Heartbeat()
        {
            return 1;
        }

        /// <summary>
        /// Moves every price by up to 1% and notifies the client.
        /// </summary>
        private void Tick(object state)
        {
            lock (_prices)
            {
                foreach (int id in _prices.Keys.ToList())
                {
                    _prices[id] = Math.Max(0.01m, Math.Round(_prices[id] * (1m + (_random.Next(201) - 100) / 10000m), 2));
                    _changed.Add(id);
                }
            }

            _callback.UpdateNotify();
            _timer.Change(1000, Timeout.Infinite);
        }
    }
}
