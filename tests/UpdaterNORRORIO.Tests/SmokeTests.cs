using Xunit;
public class SmokeTests { [Fact] public void Runs() { Assert.Equal(0xF4, awNodeMsg.Private.awCrc.CRC_8_Compute(System.Text.Encoding.ASCII.GetBytes("123456789"), 9)); } }
