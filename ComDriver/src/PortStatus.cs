/*
 * Holds a fixed status message and port state given at construction; without arguments it reports
 * "Unknown" and Disabled.
 */
namespace ComDriver
{
  public class PortStatus : IPortStatus
  {
    private string fStatusMessage = "Unknown";
    public string StatusMessage
    {
      get { return fStatusMessage; }
    }

    private PortState fState = PortState.Disabled;
    public PortState State
    {
      get { return fState; }
    }

    public PortStatus()
    {
      fStatusMessage = "Unknown";
      fState = PortState.Disabled;
    }

    public PortStatus(string message, PortState state)
    {
      fStatusMessage = message;
      fState = state;
    }
  }
}
