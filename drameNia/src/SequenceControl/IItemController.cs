/*
 * Declares a controller that runs one IItemControl on a settable timestep, accepts start, pause,
 * stop-request and abort commands, and reports each state change through an event.
 */
using System;
using drameNia.Time;


namespace drameNia.SequenceControl
{
    /// <summary>
    /// The flag a controller state carries.
    /// </summary>
    public enum ItemControllerStates { NotStarted, Running, Closing, Done }

    public delegate void ItemControllerStateChangeHandler(IItemControllerState status);

    
    public interface IItemController : IDisposable
    {
        void Start();
        void Pause(bool enable);
        void RequestStop();
        bool IsRunning();
        void Abort();
        uint Timestep { get; set; }
        IItemControl ControlledItem { get; }
        IItemControllerState State { get; }
        event ItemControllerStateChangeHandler OnStateChange;
    }

    public interface IItemControllerState
    {
        ItemControllerStates StateFlag { get; }
        string Message { get; }
    }
}
