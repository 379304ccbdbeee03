using System.Collections.Generic;


namespace drameNia.SequenceControl
{
    /// <summary>
    /// Paused is a separate state from Stopped, so Pause(false) can resume.
    /// </summary>
    public enum SequenceControllerStates { Stopped, Running, Paused }

    public delegate void SequenceControllerStateChangeHandler(ISequenceControllerStatus status);

    
    public interface ISequenceController
    {
        IList<IItemControl> ItemList { get; set; }
        void Start();
        void Stop();
        void Pause(bool enable);
        void Next();
        /// <summary>
        /// Jumps to the given item rather than the following one.
        /// </summary>
        void Next(IItemControl item);
        void Previous();

        /// <summary>
        /// Reset the sequence, as if it was not started
        /// </summary>
        void Reset();

        ISequenceControllerStatus Status { get; }
        event SequenceControllerStateChangeHandler OnStatusChange;

        /// <summary>
        /// Timestep is unsigned, so it cannot be negative.
        /// </summary>
        uint Timestep { get; set; }
    }

    public interface ISequenceControllerStatus
    {
        SequenceControllerStates Flag { get; }
        string Message { get; }

        /// <summary>
        /// Time sleeping since last Update()
        /// </summary>
        long IdleTime { get; }

        /// <summary>
        /// Current active item
        /// </summary>
        IItemControl CurrentItem { get; }

        /// <summary>
        /// Next item
        /// </summary>
        IItemControl NextItem { get; }
    }
}
