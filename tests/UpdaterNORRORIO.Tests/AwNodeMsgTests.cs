/*
 * Tests the node message layer with pairs of interfaces wired so each one's outgoing bytes feed
 * the other's input, cut into 3-byte pieces so frames arrive split across calls. The cases check
 * delivery by event and by queue, with the sender's address. They check that an acknowledged
 * message is sent once, and that one with no ack is resent and then fails. They also check that
 * frames for other addresses are dropped, and that a frame with a damaged byte is dropped while
 * escape-like payload bytes pass unchanged.
 */
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Threading;
using awNodeMsg;
using awNodeMsg.Private;
using Xunit;

public class AwNodeMsgTests
{
    /// <summary>
    /// Two interfaces back to back: what one sends reaches the other in 3-byte chunks, unless
    /// the filter drops it.
    /// </summary>
    private static (awNodeMsgInterface, awNodeMsgInterface) Wire(System.Func<byte[], bool> keepFromB = null)
    {
        var a = new awNodeMsgInterface { MyNodeAddr = 1 };
        var b = new awNodeMsgInterface { MyNodeAddr = 2 };
        a.SendDataToComHandler += (data, count) => Feed(b, data, count);
        // The filter sees only frames going from b to a, so Wire(frame => false) lets a's messages
        // reach b but keeps b's acks and replies from ever reaching a.
        b.SendDataToComHandler += (data, count) => { if (keepFromB == null || keepFromB(data.Take(count).ToArray())) Feed(a, data, count); };
        return (a, b);
    }

    private static void Feed(awNodeMsgInterface to, byte[] data, int count)
    {
        // For count 8, i takes 0, 3 and 6, giving pieces of 3, 3 and Min(3, 2) = 2 bytes.
        for (int i = 0; i < count; i += 3)
            to.DataReceiveDevice(data.Skip(i).Take(3).ToArray(), System.Math.Min(3, count - i));
    }

    [Fact]
    public void MessageArrivesWithItsSourceByEventAndByQueue()
    {
        var (a, b) = Wire();
        var received = new List<(int, string)>();
        b.OnReceiveMsg += (src, data, count) => received.Add((src, Encoding.ASCII.GetString(data, 0, count)));

        a.SendMessage(2, Encoding.ASCII.GetBytes("hello"), 5);
        // a has no OnReceiveMsg handler, and the test expects this message to wait in a's queue,
        // read once by GetMessage; the second GetMessage then finds the queue empty.
        b.SendMessage(1, new byte[] { 7, 8 }, 2);

        Assert.Equal(new[] { (1, "hello") }, received);
        Assert.True(a.GetMessage(out int src, out byte[] payload, out int size));
        Assert.Equal(2, src);
        Assert.Equal(new byte[] { 7, 8 }, payload.Take(size).ToArray());
        Assert.False(a.GetMessage(out src, out payload, out size));
    }

    /// <summary>
    /// Both messages are sent before the worker's first pass, so the first one, already acked,
    /// still waits in the list when the second one's ack comes.
    /// </summary>
    [Fact]
    public void AckedMessagesAreSentOnceAndReportSuccess()
    {
        int sent = 0;
        var (a, b) = Wire();
        var received = new List<byte>();
        // A second handler on a counts every frame a writes, so sent equal to 2 below means
        // neither message was resent.
        a.SendDataToComHandler += (data, count) => Interlocked.Increment(ref sent);
        b.OnReceiveMsg += (src, data, count) => received.Add(data[0]);
        a.NbMsgAck = 1;
        a.MsgTimeout = 100;
        a.NbRetry = 3;
        var outcomes = new List<bool>();
        var done = new CountdownEvent(2);

        a.SendMessage(2, new byte[] { 1 }, 1, (id, ok) => { lock (outcomes) outcomes.Add(ok); done.Signal(); });
        a.SendMessage(2, new byte[] { 2 }, 1, (id, ok) => { lock (outcomes) outcomes.Add(ok); done.Signal(); });
        a.StartProcess();

        Assert.True(done.Wait(2000));
        Assert.Equal(new[] { true, true }, outcomes);
        Assert.Equal(2, sent);
        Assert.Equal(new byte[] { 1, 2 }, received);
        a.StopProcess();
    }

    [Fact]
    public void UnackedMessageIsResentNbRetryTimesThenFails()
    {
        int sent = 0;
        var (a, b) = Wire(frame => false);
        a.SendDataToComHandler += (data, count) => Interlocked.Increment(ref sent);
        a.NbMsgAck = 1;
        a.MsgTimeout = 50;
        a.NbRetry = 3;
        a.ThreadWaitTimeout = 5;
        a.StartProcess();
        var outcome = new ManualResetEventSlim();
        bool success = true;

        a.SendMessage(2, new byte[] { 1 }, 1, (id, ok) => { success = ok; outcome.Set(); });

        Assert.True(outcome.Wait(2000));
        Assert.False(success);
        // One first send plus NbRetry = 3 resends, after which the callback reports false.
        Assert.Equal(4, sent);
        a.StopProcess();
    }

    [Fact]
    public void OnlyFramesForThisNodeOrAllNodesAreDeliveredAndOnlyTheFormerAcked()
    {
        var (a, b) = Wire();
        var received = new List<int>();
        int acks = 0;
        b.OnReceiveMsg += (src, data, count) => received.Add(data[0]);
        a.OnReceiveMsg += (src, data, count) => { if (count == 1 && data[0] == awNodeControlLayer.ACK_CHAR) acks++; };

        // Address 3 is neither b's 2 nor the broadcast address, so b is expected to drop it;
        // received must hold only 40 and 50.
        a.SendMessage(3, new byte[] { 30 }, 1);
        a.SendMessage(awNodeLayer.BROADCAST_ADDRESS, new byte[] { 40 }, 1);
        a.SendMessage(2, new byte[] { 50 }, 1);

        Assert.Equal(new[] { 40, 50 }, received);
        Assert.Equal(0, acks);
        Assert.Equal(0, a.NbMessageReceived());
    }

    [Fact]
    public void CorruptFrameIsDroppedAndEscBytesSurvive()
    {
        var b = new awNodeMsgInterface { MyNodeAddr = 2 };
        var a = new awNodeMsgInterface { MyNodeAddr = 1 };
        var frames = new List<byte[]>();
        a.SendDataToComHandler += (data, count) => frames.Add(data.Take(count).ToArray());
        var received = new List<byte[]>();
        b.OnReceiveMsg += (src, data, count) => received.Add(data.Take(count).ToArray());

        a.SendMessage(2, new byte[] { 0x1B, 0x02, 0x1B }, 3);
        a.SendMessage(2, new byte[] { 9, 9 }, 2);
        // Flips every bit of byte 4 of the second frame, so b is expected to reject that frame and
        // deliver only the first.
        frames[1][4] ^= 0xFF;
        foreach (byte[] frame in frames)
            b.DataReceiveDevice(frame, frame.Length);

        Assert.Equal(new[] { new byte[] { 0x1B, 0x02, 0x1B } }, received);
        // The standard check input "123456789" gives 0xF4 under CRC-8 with polynomial 0x07, zero
        // start value and no reflection.
        Assert.Equal(0xF4, awCrc.CRC_8_Compute(Encoding.ASCII.GetBytes("123456789"), 9));
    }
}
