using System.Net.Sockets;
using System.Text;

namespace ComDriver
{
  // State object for reading client data asynchronously
  public class StateObject
  {
    // Client  socket.
    public Socket workSocket = null;
    // Size of receive buffer.
    public const int BufferSize = 1500;
    // Receive buffer.
    public byte[] buffer = new byte[BufferSize];
    // Received data string.
    public StringBuilder sb = new StringBuilder();

    /// <summary>
    /// One instance serves a whole receive chain, and each read overwrites buffer from index 0.
    /// </summary>
    public StateObject()
    {

    }
  }
}
