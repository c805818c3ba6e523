/*
 * Checks the helpers under every serial exchange: decoding a device answer into a value or an
 * error text, padding addresses, and trimming command names. It also checks choosing a device
 * class by model and Device's formatting and color rules. Most cases need no window, and
 * NotANumberIsRefused opens a Ui only to read the message that a bad number raises.
 */
using MINEFEN;
using Xunit;

namespace VALNEVIO.Tests
{
    // The rules that every serial exchange rests on.
    public class DecodeResponseTests
    {
        [Fact]
        public void NoAnswerMeansDeviceNotResponding()
        {
            Assert.Equal("Error: Device not responding.\r\n", VALNEVIOUtil.DecodeResponse("RET?", "Error: The operation has timed out.", "001"));
        }

        /// <summary>
        /// RET? loses the &gt;001/RET= prefix and the trailing carriage return, leaving SPA-25
        /// V3.02. The mark after the command name picks the outcome: ! unknown, ? bad argument, #
        /// not remote, ~ far-end timeout. * is the value for LNA? but means not allowed for AMP?,
        /// and nothing after the name is the wrong format. Replies from 008 and 002 decode although
        /// 001 is passed.
        /// </summary>
        [Theory]
        [InlineData("RET?", ">001/RET=SPA-25 V3.02\r", "SPA-25 V3.02")]
        [InlineData("AMP=1", ">001/AMP=", "")]
        [InlineData("RET?", ">001/RET+DATA", "DATA")]
        [InlineData("ET_", ">008/ET_KST-2000B\r", "KST-2000B")]
        [InlineData("HCL2_", ">008/HCL2_J5 REAR", "J5 REAR")]
        [InlineData("SWR?", ">002/SWR!", "Error: Device did not recognize the instruction.\r\n")]
        [InlineData("LNA?", ">001/LNA*", "*")]
        [InlineData("AMP?", ">001/AMP*", "Error: This instruction is not allowed at this time.\r\n")]
        [InlineData("ATT=X", ">001/ATT?", "Error: Instruction has bad argument.\r\n")]
        [InlineData("ATT=1", ">001/?BAD", "Error: BAD")]
        [InlineData("AMP=1", ">001/AMP#", "Error: Device is not in remote mode.\r\n")]
        [InlineData("UFQ?", ">001/UFQ~", "Error: Instruction is timed out. Distant end device/ODU not responsive.\r\n")]
        [InlineData("RET?", ">001/RET", "Error: Device responding with the wrong format.\r\n")]
        public void EachAnswerKindIsDecoded(string request, string response, string decoded)
        {
            Assert.Equal(decoded, VALNEVIOUtil.DecodeResponse(request, response, "001"));
        }

        [Fact]
        public void AddressIsPaddedWithZeros()
        {
            // A short address is padded on the left to width 3, and a longer one is kept whole,
            // not cut.
            Assert.Equal("007", VALNEVIOUtil.FormatAddress("7", 3, '0'));
            Assert.Equal("0012", VALNEVIOUtil.FormatAddress("0012", 3, '0'));
        }

        /// <summary>
        /// The trailing identifier (_, ? or =) and any argument after it are dropped, and a bare
        /// name comes back unchanged.
        /// </summary>
        [Theory]
        [InlineData("CLNAB_", "CLNAB")]
        [InlineData("SBO?1", "SBO")]
        [InlineData("FBU=1", "FBU")]
        [InlineData("RET", "RET")]
        public void CommandIdentifierIsRemoved(string command, string name)
        {
            Assert.Equal(name, VALNEVIOUtil.remove_cmd_identify(command));
        }

        [Fact]
        public void EachModelHasItsDeviceClass()
        {
            Assert.IsType<KST2000>(VALNEVIOUtil.create_device("KST", false));
            Assert.IsType<ISSPA>(VALNEVIOUtil.create_device("ISSPA", false));
            Assert.IsType<MBT>(VALNEVIOUtil.create_device("MBT", false));
            // XSAT and BUC both map to the CSAT class, and 001 with true gives null.
            Assert.IsType<CSAT>(VALNEVIOUtil.create_device("XSAT", false));
            Assert.Null(VALNEVIOUtil.create_device("001", true));
            Assert.IsType<CSAT>(VALNEVIOUtil.create_device("BUC", false));
        }
    }

    public class DeviceRulesTests
    {
        /// <summary>
        /// xUnit builds a new instance for each test, so every test gets its own Device.
        /// </summary>
        readonly Device device = new Device();

        [Fact]
        public void TextIsPaddedOrCutToItsLength()
        {
            // TEXT,6 pads with spaces or cuts to six characters, but empty input stays empty.
            Assert.Equal("AB    ", device.FormatConfig("AB", "TEXT,6"));
            Assert.Equal("ABCDEF", device.FormatConfig("ABCDEFGH", "TEXT,6"));
            Assert.Equal("", device.FormatConfig("", "TEXT,6"));
        }

        [Fact]
        public void NumberIsFormatted()
        {
            // The pattern 00.00 gives 5.5 two integer and two decimal places, making 05.50.
            Assert.Equal("05.50", device.FormatConfig("5.5", "00.00"));
        }

        [Fact]
        public void NotANumberIsRefused()
        {
            using (Ui ui = new Ui())
            {
                // A non-number gives empty output and a message that quotes the input.
                Assert.Equal("", device.FormatConfig("5x", "00.00"));
                Assert.Equal("\"5x\" is not a valid numerical input.", ui.LastMessage);
            }
        }

        /// <summary>
        /// ON and WRM both mean 1 and OFF means 0, digits 1 and 0 pass through, and anything else,
        /// such as 10, gives empty.
        /// </summary>
        [Theory]
        [InlineData("ON", "1")]
        [InlineData("WRM", "1")]
        [InlineData("OFF", "0")]
        [InlineData("1", "1")]
        [InlineData("0", "0")]
        [InlineData("10", "")]
        public void OnOffIsDecoded(string text, string decoded)
        {
            Assert.Equal(decoded, device.DecodeONOFFstr(text));
        }

        /// <summary>
        /// Importance 0 to 3 gives green, red, yellow and white, and 5 gives none, while 4 and a
        /// non-number both give blue.
        /// </summary>
        [Theory]
        [InlineData("0", StatusColor.green)]
        [InlineData("1", StatusColor.red)]
        [InlineData("2", StatusColor.yellow)]
        [InlineData("3", StatusColor.white)]
        [InlineData("5", StatusColor.none)]
        [InlineData("4", StatusColor.blue)]
        [InlineData("X", StatusColor.blue)]
        public void ImportanceIsAColor(string importance, StatusColor color)
        {
            Assert.Equal(color, device.DecodeColor(importance));
        }

        /// <summary>
        /// FLT and FT both mean red, and MUTED shows no color.
        /// </summary>
        [Theory]
        [InlineData("OK", StatusColor.green)]
        [InlineData("FLT", StatusColor.red)]
        [InlineData("FT", StatusColor.red)]
        [InlineData("MUTED", StatusColor.none)]
        public void StatusWordIsAColor(string status, StatusColor color)
        {
            Assert.Equal(color, device.DecodeColorStr(status));
        }
    }
}
