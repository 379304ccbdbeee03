/*
 * Tests the ixsaTra script engine and its data files without a device, on a ScriptProcessor whose
 * link is never opened. WriteScript produces scripts in the XML or INI form, and RunScript drives
 * a processor to its end and returns its fatal exception. GestProcessInstTests reuses both
 * helpers. The tests check progress values, logged lines and error messages from script runs. They
 * also check product, device, ID and version files, node selection and presence, version text and
 * hex forms, and Intel HEX records.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using ixsaTra.DevCom;
using ixsaTra.Global;
using ixsaTra.Main;
using ixsaTra.Process;
using Xunit;

public class IxsaTraTests
{
    /// <summary>
    /// Writes a script's sections as an XML or an INI file; each instruction is "code=operand".
    /// </summary>
    public static string WriteScript(string dir, string name, string format, params (string Section, string[] Lines)[] sections)
    {
        string file = Path.Combine(dir, name + "." + format);
        if (format == "ini")
        {
            // Each section gets a "; script" comment line and its [name] header ahead of its
            // lines.
            File.WriteAllLines(file, sections.SelectMany(s => new[] { "; script", "[" + s.Section + "]" }.Concat(s.Lines)));
            return file;
        }
        var script = new InstructionFile();
        foreach (var s in sections)
        {
            var section = new InstSection(s.Section);
            // An empty line becomes an Instruction built without text, which the fault test
            // expects to be reported as an invalid instruction.
            section.InstList.AddRange(s.Lines.Select(l => l == string.Empty ? new Instruction() : new Instruction(l)));
            script.Sections.Add(section);
        }
        script.SaveToXml(file);
        return file;
    }

    /// <summary>
    /// Runs a script as the program's core does: Init, then Process until finished.
    /// </summary>
    internal static Exception RunScript(ScriptProcessor processor, string file, int timeoutMs = 30000)
    {
        processor.Init(file, "MAIN");
        var watch = System.Diagnostics.Stopwatch.StartNew();
        while (!processor.IsFinished())
        {
            // A run still going after timeoutMs fails the test instead of hanging it.
            Assert.True(watch.ElapsedMilliseconds < timeoutMs, "script still running");
            processor.Process();
        }
        return processor.FatalException;
    }

    private static ScriptProcessor OfflineProcessor(List<string> log, List<int> progress)
    {
        // The link is never opened and the device and product are empty, so only scripts that do
        // not talk to a device can run on this processor.
        var processor = new ScriptProcessor(new GestProcessInst(new UpdaterComInterface(), new Device(), new GestProgParameters(new ProductInfo(), null)));
        processor.OnLogInfos += line => log.Add(line);
        processor.OnScriptProgress += percentage => progress.Add(percentage);
        return processor;
    }

    [Theory]
    [InlineData("xml")]
    [InlineData("ini")]
    public void ScriptRunsWaitsFlagsSectionsFilesAndProcesses(string format)
    {
        string dir = Helpers.TempDir();
        // other.<format> is run through Xf from the main script and adds 70 to progress.
        WriteScript(dir, "other", format, ("MAIN", new[] { "Xm=70" }));
        string main = WriteScript(dir, "main", format,
            ("MAIN", new[] { "Fs=3", "Fc=1", "Xs=CHECKS", "Xm=50", "Xf=other." + format, "Xp=true", "Xs=FAILPROC", "$=20", "Xm=100" }),
            ("CHECKS", new[] { "Fi=2", "Fn=1", "Fi=1", "Xm=99" }),
            ("FAILPROC", new[] { "Xp=false", "Xm=98" }));
        var log = new List<string>();
        var progress = new List<int>();

        Exception fatal = RunScript(OfflineProcessor(log, progress), main);

        Assert.Null(fatal);
        // Progress 50, 70, 100 leaves out 99 and 98, so CHECKS returns after Fi=1 is logged and
        // FAILPROC returns after Xp=false. MAIN keeps going both times, and $=20 adds no progress
        // entry.
        Assert.Equal(new[] { 50, 70, 100 }, progress);
        Assert.Contains("Fi=1", log);
        Assert.Contains("Xp=false", log);
        Assert.Equal("Xm=100", log.Last());
    }

    [Theory]
    [InlineData("Xs=NOPE", "Section NOPE not found in script file {0}.")]
    [InlineData("$=soon", "Invalid operand in file {0}, section MAIN, step 2.")]
    [InlineData("", "Invalid instruction in file {0}, section MAIN, step 2.")]
    public void ScriptFaultEndsTheRunWithItsMessage(string line, string message)
    {
        // The faulty line is the second instruction, hence step 2 in the message; the Xm=1 after
        // it is never reached.
        string main = WriteScript(Helpers.TempDir(), "main", "xml", ("MAIN", new[] { "Fs=1", line, "Xm=1" }));
        var progress = new List<int>();

        Exception fatal = RunScript(OfflineProcessor(new List<string>(), progress), main);

        // GetMessage turns the fatal exception into its text, with the script path filled in.
        Assert.Equal(string.Format(message, main), UpdaterException.GetMessage(fatal));
        Assert.Empty(progress);
    }

    [Fact]
    public async Task ProcessRunsInItsProgramFolderWithItsInputClosed()
    {
        string dir = Helpers.TempDir();
        Directory.CreateDirectory(Path.Combine(dir, "tools"));
        File.WriteAllText(Path.Combine(dir, "tools", "marker"), string.Empty);
        // "test -f marker" succeeds only when run in dir/tools, where marker lies, and cat ends
        // only when its input closes. A failed process returns from MAIN, so a progress of 100
        // shows that both processes succeeded.
        string main = WriteScript(dir, "main", "xml", ("MAIN", new[] { "Xp=tools/test,-f marker", "Xp=cat", "Xm=100" }));
        var progress = new List<int>();

        var run = Task.Run(() => RunScript(OfflineProcessor(new List<string>(), progress), main));

        // The 20-second race turns a hang, such as cat waiting on open input, into a failure.
        Assert.Same(run, await Task.WhenAny(run, Task.Delay(20000)));
        Assert.Null(await run);
        Assert.Equal(new[] { 100 }, progress);
    }

    [Fact]
    public void ScriptFileFaultsAreReported()
    {
        string dir = Helpers.TempDir();
        string ini = Path.Combine(dir, "bad.ini");
        File.WriteAllLines(ini, new[] { "[MAIN]", "Fs=1", "Qq=1" });
        var file = new InstructionFile();

        var invalid = Assert.Throws<InstructionFileInvalidInstructionException>(() => file.LoadFromIni(ini));
        Assert.Equal(3, invalid.Line);
        Exception missing = Record.Exception(() => OfflineProcessor(new List<string>(), new List<int>()).Init(Path.Combine(dir, "none.xml"), "MAIN"));
        Assert.Equal("The script file " + Path.Combine(dir, "none.xml") + " could not be loaded.", UpdaterException.GetMessage(missing));
        // An exception that is not one of the updater's yields an empty message.
        Assert.Equal(string.Empty, UpdaterException.GetMessage(new Exception("other")));
    }

    [Fact]
    public void ProductFilesLoadAndSaveBack()
    {
        string dir = Helpers.TempDir();
        var product = new ProductInfo();
        product.LoadFromXml(Path.Combine(Helpers.OutputDir, "product.xml"));
        var ids = new DeviceIDInfoList();
        ids.LoadFromXml(Path.Combine(Helpers.OutputDir, product.IDFile));
        var device = new Device(ids);
        device.LoadFromXml(Path.Combine(Helpers.OutputDir, product.DevFile));
        var version = new VersionInfo();
        version.LoadFromXml(Path.Combine(Helpers.OutputDir, product.VersionFile));

        // The four files are saved to a new folder and read back from there, so the checks below
        // cover the saved copies.
        product.SaveToXml(Path.Combine(dir, "product.xml"));
        device.SaveToXml(Path.Combine(dir, "Device.xml"));
        ids.SaveToXml(Path.Combine(dir, "ID.xml"));
        version.SaveToXml(Path.Combine(dir, "Version.xml"));
        var product2 = new ProductInfo();
        product2.LoadFromXml(Path.Combine(dir, "product.xml"));
        var ids2 = new DeviceIDInfoList();
        ids2.LoadFromXml(Path.Combine(dir, "ID.xml"));
        var device2 = new Device(ids2);
        device2.LoadFromXml(Path.Combine(dir, "Device.xml"));
        var version2 = new VersionInfo();
        version2.LoadFromXml(Path.Combine(dir, "Version.xml"));

        Assert.Equal(("MainScript.xml", "MAIN", 1, "127.0.0.1"), (product2.MainScriptFile, product2.MainSection, product2.DeviceComSettings[0].NodeAddr, product2.DeviceComSettings[0].RemoteIPStr));
        Assert.Equal(new[] { 16, 17 }, device2.Nodes.Select(n => n.Address));
        Assert.Equal(2, device2.Nodes.GetComponentById("IOCPU").Number);
        Assert.True(device2.IsDeviceCompatible(2));
        Assert.False(device2.IsDeviceCompatible(3));
        device2.LoadDeviceInfo(2);
        Assert.Equal("NRR-200", device2.DeviceInfo.SerialName);
        device2.DeviceID = "00DEAD00";
        // 00DEAD00 is on the ID list's black list.
        Assert.True(device2.BlackListedID);
        device2.DeviceID = "00A1B2C3";
        // 00A1B2C3 is valid and not blacklisted, with option 3, while 00FFFF00 is not valid.
        Assert.Equal((true, false, 3), (device2.ValidID, device2.BlackListedID, device2.ValidOption));
        device2.DeviceID = "00FFFF00";
        Assert.False(device2.ValidID);
        Assert.Equal("1.02.00", version2.UpdateVersion.GetVersion());
        // The component version variable holds the version as 10200, without dots.
        Assert.Equal("10200", version2.CompVersionList[0].CompVersionVarValue);
        Assert.Throws<DeviceLoadException>(() => device2.LoadFromXml(Path.Combine(dir, "none.xml")));
    }

    [Fact]
    public void NodeSelectionFollowsPresence()
    {
        var device = new Device();
        device.LoadFromXml(Path.Combine(Helpers.OutputDir, "Device.xml"));
        NodeList nodes = device.Nodes;

        nodes.SelectAllNodes();
        nodes.SelectComponent("CPU");
        Assert.True(nodes.GetComponentById("CPU").Selected);
        nodes.SelectOneNode("IO");
        // SelectOneNode leaves only the IO node selected, which clears the CPU component that was
        // selected before.
        Assert.False(nodes.GetComponentById("CPU").Selected);
        Assert.Equal(1, nodes.GetNbSelectedNode());

        nodes.SetComponentsPresence(true);
        nodes.GetNodeById("MAIN").Present = true;
        Assert.Equal(1, nodes.GetNbPresentComponent());
        nodes.SetNodesPresence(false);
        // Clearing node presence also clears the CPU component's presence.
        Assert.False(nodes.GetComponentById("CPU").Present);
    }

    [Fact]
    public void VersionTextAndHexForms()
    {
        var beta = new awVersion("1.02.03b");

        // Major, minor and patch are each written as two hex digits, followed by 01 for a beta.
        // 0A0B0C00 therefore reads back as 10.11.12 with no beta mark.
        Assert.Equal("01020301", beta.GetHexStrVersion());
        var fromHex = new awVersion();
        fromHex.SetHexStrVersion("0A0B0C00");
        Assert.Equal("10.11.12", fromHex.GetVersion());
        Assert.True(beta == new awVersion(1, 2, 3, true));
        Assert.False(beta == null);
        Assert.True(null != beta);
        // Text that is not a version yields 0.00.00.
        Assert.Equal("0.00.00", new awVersion("none").GetVersion());
    }

    [Fact]
    public void IntelHexRecordsDecodeAndEncodeTheSame()
    {
        // A standard Intel HEX data record with 0x10 bytes at address 0x0100, type 00, and
        // checksum 40.
        const string line = ":10010000214601360121470136007EFE09D2190140";
        var record = new awIntelHexCmd();

        Assert.True(awIntelHex.IntelHexStrCmdDecode(line, ref record));
        Assert.Equal((0x0100u, (byte)0x10, (byte)0x00), (record.Address, record.DataSize, record.CmdType));
        Assert.Equal(line, record.ToString());
        byte[] binary = new byte[0];
        int count = 0;
        awIntelHex.IntelHexCmdEncode(record, ref binary, ref count);
        var decoded = new awIntelHexCmd();
        Assert.True(awIntelHex.IntelHexCmdDecode(binary, count, ref decoded));
        Assert.True(decoded == record);
        // Equal records must also hash alike for the set lookup to find the decoded copy.
        Assert.Contains(record, new HashSet<awIntelHexCmd> { decoded });

        var wrong = new awIntelHexCmd();
        // With the checksum changed to 41 the text still decodes and keeps the written value,
        // which differs from what ComputeChecksum computes.
        Assert.True(awIntelHex.IntelHexStrCmdDecode(line.Substring(0, line.Length - 2) + "41", ref wrong));
        byte written = wrong.Checksum;
        wrong.ComputeChecksum();
        Assert.NotEqual(written, wrong.Checksum);
        // Flipping the low bit of the last byte makes the binary decode fail.
        binary[count - 1] ^= 1;
        Assert.False(awIntelHex.IntelHexCmdDecode(binary, count, ref decoded));
        // Text without the leading colon does not decode.
        Assert.False(awIntelHex.IntelHexStrCmdDecode("10010000", ref decoded));
    }
}
