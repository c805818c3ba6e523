/*
 * Exercises the connection screen through Ui and StandIn. Each test opens ConnInfo on a StandIn's
 * port, fills its combo boxes and address fields, clicks a button and checks the message box text
 * that Ui recorded. TestConnTests share one StandIn holding eight devices at addresses 001 to 008
 * through the AllModels fixture. The Find Device and Config tests each start their own StandIn,
 * whose device the test then readdresses or reconfigures. The last Config test uses a port with no
 * StandIn behind it.
 */
using System;
using System.Windows.Forms;
using MINEFEN;
using Xunit;

namespace VALNEVIO.Tests
{
    /// <summary>
    /// Shared by every test in TestConnTests through IClassFixture: xUnit builds it once before the
    /// first test of that class and disposes it after the last, so one StandIn process serves the
    /// whole class.
    /// </summary>
    public sealed class AllModels : IDisposable
    {
        /// <summary>
        /// Eight devices, one per model, each at its own address; the tests below rely on address
        /// 009 answering none of them.
        /// </summary>
        public readonly StandIn StandIn = new StandIn("SPOD:001", "HPOD:002", "LPOD:003", "ISSPA:004",
                                                      "CSAT:005", "XSAT:006", "MBT:007", "KST:008");
        public void Dispose() { StandIn.Dispose(); }
    }

    // TestConn, and the identification it rests on.
    public class TestConnTests : IClassFixture<AllModels>
    {
        /// <summary>
        /// Pseudo-terminal path of the shared StandIn, handed in by xUnit through the fixture.
        /// </summary>
        readonly string port;
        public TestConnTests(AllModels bus) { port = bus.StandIn.Port; }

        /// <summary>
        /// Cases cover a match, a device of another model at the address (the message names what
        /// was found, e.g. SPOD chosen at 003 reports LPOD), an address with no device, and an
        /// empty address that is refused before any query.
        /// </summary>
        [Theory]
        [InlineData("SPOD", "001", "Device connected successfully!")]
        [InlineData("ISSPA", "004", "Device connected successfully!")]
        [InlineData("SPOD", "003", "Device Mismatch.\r\nDevice LPOD detected")]
        [InlineData("HPOD", "005", "Device Mismatch.\r\nDevice CSAT detected")]
        [InlineData("SPOD", "009", "Device connection failed!")]
        [InlineData("SPOD", "", "Please enter device address.")]
        public void TestConnSaysWhatAnswers(string model, string address, string message)
        {
            using (Ui ui = new Ui())
            {
                ConnInfo conn = ui.ConnInfo(port);
                conn.cBoxAmp.SelectedItem = model;
                conn.txtAmpAdd.Text = address;
                // The message box raised by btnTest is answered by Ui's timer, which keeps its
                // text as LastMessage.
                Ui.Click(conn, "btnTest");
                Assert.Equal(message, ui.LastMessage);
            }
        }

        /// <summary>
        /// Calls the identification directly, without the screens; 009 holds no device and yields
        /// an empty string.
        /// </summary>
        [Theory]
        [InlineData("001", "SPOD")]
        [InlineData("002", "HPOD")]
        [InlineData("003", "LPOD")]
        [InlineData("004", "ISSPA")]
        [InlineData("005", "CSAT")]
        [InlineData("006", "XSAT")]
        [InlineData("007", "MBT")]
        [InlineData("008", "KST")]
        [InlineData("009", "")]
        public void EachModelIsIdentified(string address, string model)
        {
            using (Ui ui = new Ui())
            {
                // The serial port is opened first and closed last, around the progress window;
                // FindModelType is given only an address and works on the connection opened here.
                VALNEVIOUtil.OpenSerialConn(9600, port, 0);
                VALNEVIOUtil.PRB_show(null);
                Assert.Equal(model, VALNEVIOUtil.FindModelType(address));
                VALNEVIOUtil.PRB_close(null);
                VALNEVIOUtil.CloseSerialConn();
            }
        }
    }

    // Find Device resets the one device on the port to address 1 at 9600 baud.
    public class FindDeviceTests
    {
        /// <summary>
        /// Each device starts at an address other than 001, two with an extra setting given to the
        /// StandIn; after Find the screen must show the model and 9600 baud, and Test must pass.
        /// </summary>
        [Theory]
        [InlineData("SPOD:005:SBR?=19200", "SPOD", "None", "SPOD")]
        [InlineData("KST:008:BR_=4800", "None", "KST", "KST")]
        [InlineData("MBT:007", "None", "MBT", "MBT")]
        public void FoundDeviceIsSelectedAtAddressOne(string device, string amp, string trans, string model)
        {
            using (StandIn standIn = new StandIn(device))
            using (Ui ui = new Ui())
            {
                ConnInfo conn = ui.ConnInfo(standIn.Port);
                conn.cBoxAmp.SelectedItem = amp;
                conn.cBoxTrans.SelectedItem = trans;
                // 009 answers no device, so the later successful Test shows that Find replaced the
                // address fields rather than using this one.
                conn.txtTransAdd.Text = "009";
                Ui.Click(conn, "btnFind");
                Assert.Equal("Found device " + model, ui.LastMessage);
                // The found model appears in whichever combo box was not left at None.
                Assert.Equal(model, amp == "None" ? conn.cBoxTrans.Text : conn.cBoxAmp.Text);
                Assert.Equal("9600", conn.cBoxBR.Text);
                Ui.Click(conn, "btnTest");
                Assert.Equal("Device connected successfully!", ui.LastMessage);
            }
        }

        [Fact]
        public void DeviceAtAnotherFormatIsNotFound()
        {
            // With this extra setting on the StandIn's KST, Find gets no answer at the port format
            // ConnInfo starts with and reports failure, even though 008 is the right address.
            using (StandIn standIn = new StandIn("KST:008:PS_=EV"))
            using (Ui ui = new Ui())
            {
                ConnInfo conn = ui.ConnInfo(standIn.Port);
                conn.cBoxAmp.SelectedItem = "None";
                conn.cBoxTrans.SelectedItem = "KST";
                conn.txtTransAdd.Text = "008";
                Ui.Click(conn, "btnFind");
                Assert.Equal("Device not found.\r\nMake sure the device type is correct.\r\nTry a different port format.", ui.LastMessage);
            }
        }
    }

    // Config changes one device's address, baud rate and port format.
    public class ConnChangeTests
    {
        /// <summary>
        /// Opens the Config screen from ConnInfo and checks it is now the one visible screen, since
        /// Ui.Shown demands exactly one.
        /// </summary>
        static ConnChange OpenConfig(Ui ui, ConnInfo conn)
        {
            Ui.Click(conn, "btnSetAdd");
            ConnChange change = ui.Screen<ConnChange>();
            Assert.Same(change, ui.Shown);
            return change;
        }

        [Fact]
        public void SpodMovedToNewAddressAndBaudAnswersThere()
        {
            using (StandIn standIn = new StandIn("SPOD:001"))
            using (Ui ui = new Ui())
            {
                ConnInfo conn = ui.ConnInfo(standIn.Port);
                ConnChange change = OpenConfig(ui, conn);
                // The test never set the address, so 001 here is the value ConnInfo starts with.
                Assert.Equal("Device Address: 001", change.lblAddr.Text);
                // A two-digit address is accepted; the report echoes 12 as typed while ConnInfo
                // stores it padded to three digits, 012.
                change.txtAddr.Text = "12";
                change.cBoxBR.SelectedItem = "19200";
                Ui.Click(change, "btnApply");
                Assert.Equal("Device Address: 12\r\nBaud Rate: 19200\r\n", ui.LastMessage);
                Assert.Equal("012", conn.txtAmpAdd.Text);
                Assert.Equal("19200", conn.cBoxBR.Text);
                // Back returns to ConnInfo, and Test there uses the new address and baud rate that
                // Apply wrote into it.
                Ui.Click(change, "btnBack");
                Assert.Same(conn, ui.Shown);
                Ui.Click(conn, "btnTest");
                Assert.Equal("Device connected successfully!", ui.LastMessage);
            }
        }

        [Fact]
        public void KstPortFormatIsChangedAndReadBack()
        {
            using (StandIn standIn = new StandIn("KST:008"))
            using (Ui ui = new Ui())
            {
                ConnInfo conn = ui.ConnInfo(standIn.Port);
                conn.cBoxAmp.SelectedItem = "None";
                conn.cBoxTrans.SelectedItem = "KST";
                conn.txtTransAdd.Text = "008";
                ConnChange change = OpenConfig(ui, conn);
                // The format box is offered for KST; index 2 is reported as OD and copied to the
                // same index on ConnInfo.
                Assert.True(change.cBoxFmt.Visible);
                change.cBoxFmt.SelectedIndex = 2;
                Ui.Click(change, "btnApply");
                Assert.Equal("Port Format: OD\r\n", ui.LastMessage);
                Assert.Equal(2, conn.cBoxFmt.SelectedIndex);
                Ui.Click(change, "btnBack");
                Ui.Click(conn, "btnTest");
                Assert.Equal("Device connected successfully!", ui.LastMessage);
            }
        }

        [Fact]
        public void ApplyWithNothingGivenSendsNothing()
        {
            using (Ui ui = new Ui())
            {
                // /dev/ttyS0 has no StandIn behind it; with no field changed, Apply must neither
                // open a progress window, so PRB keeps the same object, nor raise any message.
                ConnInfo conn = ui.ConnInfo("/dev/ttyS0");
                ConnChange change = OpenConfig(ui, conn);
                // The format box stays hidden for the model ConnInfo starts with.
                Assert.False(change.cBoxFmt.Visible);
                ProgressVALNEVIO progress = VALNEVIOUtil.PRB;
                Ui.Click(change, "btnApply");
                Assert.Same(progress, VALNEVIOUtil.PRB);
                Assert.Empty(ui.Messages);
            }
        }
    }
}
