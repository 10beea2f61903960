namespace ProLink.Core
{
    /// <summary>
    /// Holds the Run Batcher Settings.
    /// </summary>
    public class RunBatcherCloseSettings
    {
       /// <summary>
       /// Starts false until a caller assigns the result.
       /// </summary>
       private  bool _IsSuccessFull;

        /// <summary>
       /// IsSuccess Full
       /// </summary>
        public bool IsSuccessFull
        {
            get { return _IsSuccessFull; }
            set { _IsSuccessFull = value; }
        }
    }
}
