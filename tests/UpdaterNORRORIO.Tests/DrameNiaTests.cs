/*
 * Tests the drameNia helpers on their own, with no device or network involved. These cover
 * splitting text into lines, two senders that hold packets back until replies or time allow, the
 * set, query and response text forms of VarsEntry, and FixedTypeValue conversions. They also cover
 * log and exception text, file path checks and an XML save and load round trip. Each test builds
 * its object, drives it through public calls or events, and compares what comes out. One test
 * reads a private queue by reflection so it can wait on its state.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using drameNia.Data;
using drameNia.FormProperties;
using drameNia.Utils;
using drameNia.Xml;
using Xunit;

public class DrameNiaTests
{
    [Fact]
    public void DataParserHandsOutEachLineAndKeepsTheRest()
    {
        var parser = new DataParser();
        var lines = new List<string>();
        parser.OnDataReady += line => lines.Add(line);

        // The first chunk ends with a lone \r and the second starts with \n, so the CRLF pair
        // split across two calls must still end "b" exactly once. "c" has no line end yet and
        // stays held as the remainder.
        parser.AddData("a\r\nb\r");
        parser.AddData("\nc");

        Assert.Equal(new[] { "a", "b" }, lines);
        Assert.Equal("c", parser.GetRemainingData());
    }

    [Fact]
    public void SynchronizedSenderQueuesPastTheThresholdAndReleasesOnReply()
    {
        // With a count of 2, packets 1 and 2 go out and 3 is queued behind them. Packet 100 passes
        // the priority filter and goes out at once, ahead of the queued 3.
        var sender = new SynchronizedSender<int, int>(2, 10000);
        var sent = new List<int>();
        sender.OnPacketSend += packet => sent.Add(packet);
        sender.PriorityPacketFilter = packet => packet >= 100;

        sender.Send(1);
        sender.Send(2);
        sender.Send(3);
        sender.Send(100);
        Assert.Equal(new[] { 1, 2, 100 }, sent);

        // One reply frees one slot, which releases the queued 3.
        sender.Receive(0);
        Assert.Equal(new[] { 1, 2, 100, 3 }, sent);
    }

    [Fact]
    public void SynchronizedSenderDropsItsQueueWhenNoReplyComes()
    {
        // With a count of 1 only packet 1 goes out and 2 and 3 wait. The second argument is set
        // low here so that the queue empties quickly while no reply comes.
        var sender = new SynchronizedSender<int, int>(1, 100);
        var sent = new List<int>();
        sender.OnPacketSend += packet => sent.Add(packet);

        sender.Send(1);
        sender.Send(2);
        sender.Send(3);
        // The private fDataFifo queue is read by reflection, because the test has no other way to
        // wait until the unanswered queue has been dropped.
        var queue = (System.Collections.ICollection)typeof(SynchronizedSender<int, int>).GetField("fDataFifo", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(sender);
        Assert.True(Helpers.WaitFor(() => queue.Count == 0));
        // After the drop, the reply frees the slot and 4 goes out, so 2 and 3 are never sent.
        sender.Receive(0);
        sender.Send(4);

        Assert.Equal(new[] { 1, 4 }, sent);
    }

    [Fact]
    public void DataTransmissionSynchronizerSendsBatchesOfItsCount()
    {
        var synchronizer = new DataTransmissionSynchronizer<int, int>(3, 300);
        var sent = new List<int>();
        // Packets after the first are handed out from another thread, hence the lock around every
        // access to the list.
        synchronizer.OnPacketSend += packet => { lock (sent) sent.Add(packet); };

        for (int i = 0; i < 8; i++)
            synchronizer.Send(i);
        // Only packet 0 goes out during the eight Send calls; the rest follow later.
        Assert.Single(sent);

        Assert.True(Helpers.WaitFor(() => { lock (sent) return sent.Count >= 4; }));
        // Seeing exactly 0 to 3 once at least four are out shows that 1, 2 and 3 arrived together
        // as one batch of three.
        lock (sent) Assert.Equal(new[] { 0, 1, 2, 3 }, sent);
        Assert.True(Helpers.WaitFor(() => { lock (sent) return sent.Count == 8; }));
    }

    [Fact]
    public void VarsEntryAndGroupWriteTheirThreeForms()
    {
        // The set form is indices, value, then name, as in 3,7,12V. The query form drops the value
        // but keeps the trailing comma. The response form puts the name first and ends in CRLF. W
        // has no index list, so its forms are 5W, W and W5. A group joins its entries' forms in
        // order.
        var v = new VarsEntry("V", new uint[] { 3, 7 }, 12);
        var w = new VarsEntry("W", null, 5);
        var group = new VarsEntryGroup(v, w);

        Assert.Equal("3,7,12V", v.ToSetString());
        Assert.Equal("3,7,V", v.ToQueryString());
        Assert.Equal("V3,7,12\r\n", v.ToResponseString());
        Assert.Equal("3,7,12V5W", group.ToSetString());
        Assert.Equal("3,7,VW", group.ToQueryString());
        Assert.Equal("V3,7,12\r\nW5\r\n", group.ToResponseString());
        // A set form needs a value; with a null value the call throws.
        Assert.Throws<NullReferenceException>(() => new VarsEntry("V", null, null).ToSetString());
    }

    [Fact]
    public void VarsEntryParserReadsSetQueryAndResponseForms()
    {
        VarsEntry set = VarsEntryParser.ParseData("3,7,12V");
        VarsEntry query = VarsEntryParser.ParseData("3,7,V");
        VarsEntry response = VarsEntryParser.ParseData("V3,7,12");

        Assert.Equal(("V", 12u), (set.Name, set.Value.Value));
        Assert.Equal(new uint[] { 3, 7 }, set.IndexList);
        Assert.Null(query.Value);
        Assert.Equal(12u, response.Value);
        // Text without an index list, such as "12V" or a bare name, yields null rather than an
        // entry.
        Assert.Null(VarsEntryParser.ParseData("12V"));
        Assert.Null(VarsEntryParser.ParseData("V"));
    }

    [Fact]
    public void FixedTypeValueConvertsWithinItsType()
    {
        var value = new FixedTypeValue(typeof(uint)) { DataString = "12" };
        Assert.Equal(12u, value.Data);

        // After DataType changes to string, the value reads back as the text "12" and still
        // converts to uint. Conversion to int fails, and assigning an int throws a plain
        // Exception.
        value.DataType = typeof(string);
        Assert.Equal("12", value.Data);
        Assert.Equal(12u, value.ToUint());

        object result;
        Assert.False(value.TryConvertTo(typeof(int), out result));
        Assert.Throws<Exception>(() => value.Data = 5);
    }

    [Fact]
    public void DataLogFileWritesTextAndCsv()
    {
        var log = new DataLog();
        log.AddContent("ping", LOG_ENTRY_TYPE.TX);
        log.AddContent("pong", LOG_ENTRY_TYPE.RX);
        // The file takes the log's entry list itself rather than copying entries.
        var file = new DataLogFile { EntryList = log.Content };

        string[] text = file.ToText().Split(new[] { "\r\n" }, StringSplitOptions.RemoveEmptyEntries);
        string[] csv = file.ToCsv().Split(new[] { "\r\n" }, StringSplitOptions.RemoveEmptyEntries);

        Assert.EndsWith("TX: ping", text[0]);
        Assert.EndsWith("RX: pong", text[1]);
        // The CSV form has one column for sent text and one for received text, TX before RX, with
        // the other column left empty. The leading time field is not checked.
        Assert.EndsWith("\",\"ping\",\"\"", csv[0]);
        Assert.EndsWith("\",\"\",\"pong\"", csv[1]);
    }

    [Fact]
    public void EventLogFileWritesTextAndCsv()
    {
        var entry = new EventLogEntry("disk full", EventLogEntry.EntryLevel.Error);
        var next = new EventLogEntry("retry", EventLogEntry.EntryLevel.Information);
        var file = new EventLogFile();
        file.EntryList.Add(entry);
        file.EntryList.Add(next);

        // The text form is "[time] Level: message" per line. The CSV form quotes the time, the
        // level name and the message, and each line ends in CRLF.
        Assert.Equal("[" + entry.Time + "] Error: disk full\r\n[" + next.Time + "] Information: retry\r\n", file.ToText());
        Assert.Equal("\"" + entry.Time + "\",\"Error\",\"disk full\"\r\n\"" + next.Time + "\",\"Information\",\"retry\"\r\n", file.ToCsv());
    }

    [Fact]
    public void MultipleExceptionListMessageListsEveryInnerException()
    {
        var list = new MultipleExceptionList("failed", new List<Exception> { new Exception("first") });
        list.AddInnerException(new Exception("second", new Exception("cause")));
        // A null inner exception adds nothing to the message.
        list.AddInnerException(null);

        // The message is the text plus a colon, then one line per inner exception. A nested cause
        // follows on its own line, prefixed by ">".
        Assert.Equal("failed:\r\nfirst\r\nsecond\r\n>cause\r\n", list.Message);
    }

    [Fact]
    public void FileUtilsTellsFilePaths()
    {
        Assert.True(FileUtils.IsFilePath("dir/settings.xml", ".xml"));
        Assert.False(FileUtils.IsFilePath("dir/settings.txt", ".xml"));
        // A path ending in a separator is not a file path, and neither is an empty string.
        Assert.False(FileUtils.IsFilePath("dir/"));
        Assert.False(FileUtils.IsFilePath(""));
    }

    [Fact]
    public void XMLSerDesWritesAndReadsBackADocument()
    {
        string file = Path.GetTempFileName();
        var settings = new WindowDisplaySettings { State = System.Windows.Forms.FormWindowState.Maximized, Displayed = true, PosX = 10, SizeV = 300 };

        XMLSerDes<WindowDisplaySettings>.Save(settings, file);
        WindowDisplaySettings loaded = XMLSerDes<WindowDisplaySettings>.Load(file, XMLFileType.Document);

        Assert.Equal((settings.State, settings.Displayed, settings.PosX, settings.SizeV), (loaded.State, loaded.Displayed, loaded.PosX, loaded.SizeV));
        // The same file loaded as the crypted type is refused with NotSupportedException.
        Assert.Throws<NotSupportedException>(() => XMLSerDes<WindowDisplaySettings>.Load(file, XMLFileType.Crypted));
        File.Delete(file);
    }
}
