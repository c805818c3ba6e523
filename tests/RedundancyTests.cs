/*
 * Exercises firmware upload and the redundancy summary screen through the Ui helper, against
 * StandIn ports built from device descriptions. Each test walks from ConnInfo through a button
 * click to the screen under test. It then checks control colors and texts, the last message shown
 * and the poll timer. Summary and Light are shared helpers: Summary fills the connection form and
 * returns the Redundancy screen, and Light reads a status box's background color. The using blocks
 * dispose the Ui and the StandIn when each test ends.
 */
using System.Drawing;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using MINEFEN;
using Xunit;

namespace VALNEVIO.Tests
{
    // Upload Firmware on a device in boot mode.
    public class FirmwareTests
    {
        /// <summary>
        /// Passes only if the received file holds every byte of the image in order and the
        /// completion message comes first in the last message.
        /// </summary>
        [Fact]
        public void FirmwareIsSentBlockByBlock()
        {
            // Appending .bin to a fresh temp name gives a path apart from the file GetTempFileName
            // itself creates.
            string image = Path.GetTempFileName(), received = Path.GetTempFileName() + ".bin";
            // The image is written under a .ccc extension, and this path, not image, is the one
            // queued for the upload.
            string file = Path.ChangeExtension(image, ".ccc");
            // This is 455 bytes, or 135 × 3 + 50, so a transfer in 135-byte pieces ends on a short
            // 50-byte piece and that tail is checked too.
            byte[] data = new byte[135 * 3 + 50];
            // A fixed seed gives the same bytes on every run, so a failure can be repeated.
            new System.Random(7).NextBytes(data);
            File.WriteAllBytes(file, data);
            // The final assertion relies on the booting StandIn writing what it receives to the
            // received path.
            using (StandIn standIn = StandIn.Booting(received, "SPOD:001"))
            using (Ui ui = new Ui())
            {
                ConnInfo conn = ui.ConnInfo(standIn.Port);
                // The path is queued before the click so it is there for the upload the click
                // starts.
                ui.FileNames.Enqueue(file);
                Ui.Click(conn, "btnFirmware");
                Assert.StartsWith("Upload complete. Please recycle power.\r\n", ui.LastMessage);
                Assert.Equal(data, File.ReadAllBytes(received));
            }
        }

        /// <summary>
        /// This StandIn is not booting, so no boot prompt arrives, and the test expects cancelling
        /// the progress to end the wait with a failure message.
        /// </summary>
        [Fact]
        public void CancelStopsTheWaitForTheBootPrompt()
        {
            string file = Path.ChangeExtension(Path.GetTempFileName(), ".ccc");
            File.WriteAllBytes(file, new byte[135]);
            using (StandIn standIn = new StandIn("SPOD:001"))
            using (Ui ui = new Ui())
            {
                ConnInfo conn = ui.ConnInfo(standIn.Port);
                ui.FileNames.Enqueue(file);
                // This is set before the click, because the wait for the boot prompt happens
                // inside it.
                ui.CancelProgress = true;
                Ui.Click(conn, "btnFirmware");
                Assert.StartsWith("Firmware upload failed.\r\nError unable to open device boot process for uploading firmware.\r\n", ui.LastMessage);
            }
        }
    }

    // The system summary.
    public class RedundancyTests
    {
        /// <summary>
        /// Fills in the port and unit A's amplifier and transceiver, presses Next, and checks that
        /// the Redundancy screen is the one shown before returning it.
        /// </summary>
        static Redundancy Summary(Ui ui, string port, string amp, string ampAddress, string trans, string transAddress)
        {
            ConnInfo conn = ui.ConnInfo(port);
            conn.cBoxAmp.SelectedItem = amp;
            conn.txtAmpAdd.Text = ampAddress;
            conn.cBoxTrans.SelectedItem = trans;
            conn.txtTransAdd.Text = transAddress;
            Ui.Click(conn, "btnNext");
            Redundancy red = ui.Screen<Redundancy>();
            Assert.Same(red, ui.Shown);
            return red;
        }

        /// <summary>
        /// The box is found by name and its BackColor is the light.
        /// </summary>
        static Color Light(Redundancy red, string name)
        {
            return Ui.Find<TextBox>(red, name).BackColor;
        }

        [Fact]
        public void StandalonePollShowsEachDeviceUntilStopped()
        {
            // Two devices answer on one port, and the CSAT description carries an extra AMP?=0
            // field.
            using (StandIn standIn = new StandIn("HPOD:001", "CSAT:005:AMP?=0"))
            using (Ui ui = new Ui())
            {
                Redundancy red = Summary(ui, standIn.Port, "HPOD", "001", "CSAT", "005");
                Ui.Click(red, "btnStartPoll");
                Assert.Equal(Color.LawnGreen, Light(red, "txtAmpAStatus"));
                Assert.Equal(Color.LawnGreen, Light(red, "txtAmpAOnline"));
                Assert.Equal("125 W", red.txtAmpPowUA.Text);
                Assert.Equal("HPOD-001", red.linkAmpA.Text);
                // Yellow rather than green rests on the AMP?=0 field in the CSAT description.
                Assert.Equal(Color.Yellow, Light(red, "txtTranAStatus"));
                Assert.Equal("CSAT-005", red.linkTransA.Text);
                // The poll keeps running on the timer after its first round.
                Assert.True(red.timer_red.Enabled);
                // the poll's progress window is closed, not left hidden
                Assert.DoesNotContain(Application.OpenForms.Cast<Form>(), form => form is ProgressVALNEVIO);

                // The status link shows a legend of the LED colors as a message.
                Ui.Follow(red.linkStatus);
                Assert.StartsWith("Online LED:\n  GREEN=Online", ui.LastMessage);

                // Stopping turns the lights black, clears the device links and switches the timer
                // off.
                Ui.Click(red, "btnStopPoll");
                Assert.Equal(Color.Black, Light(red, "txtAmpAStatus"));
                Assert.Equal("", red.linkAmpA.Text);
                Assert.False(red.timer_red.Enabled);
            }
        }

        /// <summary>
        /// Shows that the poll stops itself when its port goes away mid-poll.
        /// </summary>
        [Fact]
        public void PollStopsWhenThePortIsLost()
        {
            using (StandIn standIn = new StandIn("HPOD:001"))
            using (Ui ui = new Ui())
            {
                Redundancy red = Summary(ui, standIn.Port, "HPOD", "001", "None", "");
                Ui.Click(red, "btnStartPoll");
                // Disposing StandIn here removes the port while the timer is still polling.
                standIn.Dispose();
                // Waits, with a limit of 15, for Start to be enabled again, which marks the poll
                // as ended.
                Ui.WaitFor(() => red.btnStartPoll.Enabled, 15);
                Assert.False(red.timer_red.Enabled);
            }
        }

        /// <summary>
        /// The screen always asks for SPOD 001 and only the StandIn description changes. SFS?=1
        /// gives red with online green, and MUT?=1 with ONL?=0 gives yellow and offline black. CSAT
        /// at 005 leaves nothing at 001 and gives blue, and LPOD at 001 gives blue-violet.
        /// </summary>
        [Theory]
        [InlineData("SPOD:001:SFS?=1", "Red", "LawnGreen")]
        [InlineData("SPOD:001:MUT?=1:ONL?=0", "Yellow", "Black")]
        [InlineData("CSAT:005", "Blue", "Black")]
        [InlineData("LPOD:001", "BlueViolet", "Black")]
        public void StatusLightTellsTheDeviceState(string device, string color, string online)
        {
            using (StandIn standIn = new StandIn(device))
            using (Ui ui = new Ui())
            {
                Redundancy red = Summary(ui, standIn.Port, "SPOD", "001", "None", "");
                Ui.Click(red, "btnStartPoll");
                Assert.Equal(Color.FromName(color), Light(red, "txtAmpAStatus"));
                Assert.Equal(Color.FromName(online), Light(red, "txtAmpAOnline"));
                // In every case the power box holds three spaces instead of a reading.
                Assert.Equal("   ", red.txtAmpPowUA.Text);
                Assert.Equal("SPOD-001", red.linkAmpA.Text);
                Ui.Click(red, "btnStopPoll");
            }
        }

        /// <summary>
        /// Following a unit link leaves the summary for DeviceInfo, titles the main window with the
        /// device name and stops the poll.
        /// </summary>
        [Fact]
        public void LinkOpensTheDeviceInformation()
        {
            using (StandIn standIn = new StandIn("SPOD:001"))
            using (Ui ui = new Ui())
            {
                Redundancy red = Summary(ui, standIn.Port, "SPOD", "001", "None", "");
                Ui.Click(red, "btnStartPoll");
                Ui.Follow(red.linkAmpA);
                DeviceInfo info = ui.Screen<DeviceInfo>();
                Assert.Same(info, ui.Shown);
                Assert.Equal("SPOD-001", ui.Main.Text);
                Assert.False(red.timer_red.Enabled);
            }
        }

        /// <summary>
        /// No StandIn is opened, so these cases pass only if the address check refuses the start
        /// and leaves Start enabled.
        /// </summary>
        [Theory]
        [InlineData("", "Please enter Amplifier address for Unit B.")]
        [InlineData("001", "Please enter an unique address for Amplifier Unit B.")]
        public void UnitBNeedsItsOwnAddress(string address, string message)
        {
            using (Ui ui = new Ui())
            {
                Redundancy red = Summary(ui, "/dev/ttyS0", "HPOD", "001", "None", "");
                // Index 1 brings unit B into the check, and both an empty address and one equal to
                // unit A's 001 are refused.
                red.listSysType.SelectedIndex = 1;
                red.txtAmpAddUB.Text = address;
                Ui.Click(red, "btnStartPoll");
                Assert.Equal(message, ui.LastMessage);
                Assert.True(red.btnStartPoll.Enabled);
            }
        }

        /// <summary>
        /// Unit B at 002 starts offline, each switchover click swaps which unit shows online, and
        /// the messages name the unit being placed online.
        /// </summary>
        [Fact]
        public void SwitchoverPutsTheOtherUnitOnline()
        {
            using (StandIn standIn = new StandIn("HPOD:001", "HPOD:002:ONL?=0"))
            using (Ui ui = new Ui())
            {
                Redundancy red = Summary(ui, standIn.Port, "HPOD", "001", "None", "");
                red.listSysType.SelectedIndex = 1;
                red.txtAmpAddUB.Text = "002";
                Ui.Click(red, "btnStartPoll");
                Assert.Equal(Color.LawnGreen, Light(red, "txtAmpAOnline"));
                Assert.Equal(Color.Black, Light(red, "txtAmpBOnline"));
                Ui.Click(red, "btnSwitchover");
                // The switchover goes on after the click returns, so the test waits, with a limit
                // of 15, for the message and then for unit A to go dark.
                Ui.WaitFor(() => ui.Messages.Contains("Placing unit B online"), 15);
                Ui.WaitFor(() => Light(red, "txtAmpAOnline") == Color.Black, 15);
                Assert.Equal(Color.Black, Light(red, "txtAmpAOnline"));
                Assert.Equal(Color.LawnGreen, Light(red, "txtAmpBOnline"));
                Ui.Click(red, "btnSwitchover");
                // The way back gets a longer limit of 20.
                Ui.WaitFor(() => Light(red, "txtAmpAOnline") == Color.LawnGreen, 20);
                Assert.Contains("Placing unit A online", ui.Messages);
                Assert.Equal(Color.LawnGreen, Light(red, "txtAmpAOnline"));
                Assert.Equal(Color.Black, Light(red, "txtAmpBOnline"));
                Ui.Click(red, "btnStopPoll");
            }
        }

        /// <summary>
        /// Only unit A answers, so unit B at 002 gets a blue status, an offline black and a blank
        /// power box, while unit A still reads 125 W.
        /// </summary>
        [Fact]
        public void UnitWithoutCommsShowsNothingOfTheOther()
        {
            using (StandIn standIn = new StandIn("HPOD:001"))
            using (Ui ui = new Ui())
            {
                Redundancy red = Summary(ui, standIn.Port, "HPOD", "001", "None", "");
                red.listSysType.SelectedIndex = 1;
                red.txtAmpAddUB.Text = "002";
                Ui.Click(red, "btnStartPoll");
                Assert.Equal("125 W", red.txtAmpPowUA.Text);
                Assert.Equal(Color.Blue, Light(red, "txtAmpBStatus"));
                Assert.Equal(Color.Black, Light(red, "txtAmpBOnline"));
                Assert.Equal("   ", red.txtAmpPowUB.Text);
                Ui.Click(red, "btnStopPoll");
            }
        }

        /// <summary>
        /// Save writes one line per setting as label:-value, joining each unit's model and address
        /// with another :-, and ends with the system type index.
        /// </summary>
        [Fact]
        public void SaveConnWritesTheSettingsOnScreen()
        {
            string file = Path.GetTempFileName() + ".txt";
            using (Ui ui = new Ui())
            {
                Redundancy red = Summary(ui, "/dev/ttyS0", "HPOD", "001", "KST", "008");
                red.listSysType.SelectedIndex = 1;
                red.txtAmpAddUB.Text = "002";
                red.txtTransAddUB.Text = "009";
                ui.FileNames.Enqueue(file);
                Ui.Click(red, "btnSave");
                // Baud rate and port format are not set by this test, so 9600 and 8 data, no
                // parity, 1 stop are what the form already holds.
                Assert.Equal(new[] {
                    "Baud Rate:-9600", "Comm Port:-/dev/ttyS0", "Port Format:-8 Data, No Parity, 1 Stop",
                    "UnitA Amp Type:-HPOD:-001", "UnitA Trans Type:-KST:-008",
                    "UnitB Amp Type:-HPOD:-002", "UnitB Trans Type:-KST:-009", "System Type:-1" }, File.ReadAllLines(file));
            }
        }
    }
}
