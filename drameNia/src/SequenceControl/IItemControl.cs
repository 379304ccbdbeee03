namespace drameNia.SequenceControl
{
    /// <summary>
    /// Sequenced items must all complete before Next advances; FreeRun items are not checked for
    /// that.
    /// </summary>
    public enum ItemExecutionMode { Sequenced, FreeRun }  // Sequenced: all must complete before next. FreeRun: does not CheckFlags for Next.


    public interface IItemControl
    {
        string ItemName { get;  }
        ItemExecutionMode ExecutionMode { get; }
        bool Enabled { get; set; }
        /// <summary>
        /// Select marks the item as current; Initialize, ExecuteActions and Complete run in that
        /// order.
        /// </summary>
        void Select(bool enable);
        void Initialize();
        void ExecuteActions();
        void Complete();
    }
}
