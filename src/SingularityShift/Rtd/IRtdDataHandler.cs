namespace SingularityShift.Rtd
{
    /// <summary>
    /// Handles the data an RTD client receives.
    /// </summary>
    public interface IRtdDataHandler
    {
        /// <summary>
        /// Handles a 2 x n array: row 0 the topic ids, row 1 their values.
        /// </summary>
        void Handle(object[,] rtdData);

        /// <summary>
        /// Shuts the handler down.
        /// </summary>
        void Close();
    }
}
