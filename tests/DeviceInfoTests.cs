/*
 * Walks a device's detailed pages starting from the connection screen. Open selects the model on
 * the amplifier or transceiver side, starts polling on the Redundancy screen and follows that
 * side's A link to a DeviceInfo; Page then follows a named link to the DeviceInfo's frmDetailed1.
 * Apply, Refresh and the CLC button can rebuild frmDetailed1 as a new object, so tests reread
 * info.frmDetailed1 afterwards and check that the selected tab survives. Each test starts its own
 * StandIn and checks the values its device holds, what is written back, and what the save buttons
 * put in a file named through Ui's queue.
 */
using System.Drawing;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using MINEFEN;
using Xunit;

namespace VALNEVIO.Tests
{
    // A device's pages, opened by its link on the system summary.
    public class DeviceInfoTests
    {
        static DeviceInfo Open(Ui ui, StandIn standIn, string model, string address)
        {
            // A model counts as an amplifier when its name occurs in this string; the other side's
            // combo box is set to None and its address cleared.
            bool amp = "SPOD HPOD LPOD ISSPA".Contains(model);
            ConnInfo conn = ui.ConnInfo(standIn.Port);
            conn.cBoxAmp.SelectedItem = amp ? model : "None";
            conn.txtAmpAdd.Text = amp ? address : "";
            conn.cBoxTrans.SelectedItem = amp ? "None" : model;
            conn.txtTransAdd.Text = amp ? "" : address;
            // btnNext leads to the Redundancy screen, and polling is started before the A link is
            // followed; Follow fails if the link is still disabled.
            Ui.Click(conn, "btnNext");
            Redundancy red = ui.Screen<Redundancy>();
            Ui.Click(red, "btnStartPoll");
            Ui.Follow(amp ? red.linkAmpA : red.linkTransA);
            return ui.Screen<DeviceInfo>();
        }

        /// <summary>
        /// Follows a link on DeviceInfo and returns its detailed page, checking that page is the
        /// one screen now visible.
        /// </summary>
        static frmDetailed Page(Ui ui, DeviceInfo info, string link)
        {
            Ui.Follow(Ui.Find<LinkLabel>(info, link));
            Assert.Same(info.frmDetailed1, ui.Shown);
            return info.frmDetailed1;
        }

        /// <summary>
        /// Every detailed page holds its tabs in a control named TabControl1.
        /// </summary>
        static TabControl Tabs(frmDetailed page)
        {
            return Ui.Find<TabControl>(page, "TabControl1");
        }

        /// <summary>
        /// Each case names the Label that holds one item and the text it shows, caption and value
        /// together; LPOD's firmware answer keeps its lines separated by CRLF.
        /// </summary>
        [Theory]
        [InlineData("SPOD:001", "RSN", "Serial #:   SP104522")]
        [InlineData("HPOD:002", "FWR", "Firmware:   V4.10")]
        [InlineData("LPOD:003", "FRW", "Firmware Information:   \r\nBOOT 1.00\r\nAPP 2.10\r\nFPGA 3.02\r\n")]
        [InlineData("ISSPA:004", "AID", "Application Identification String:   \r\nISSPA UNIT 1")]
        [InlineData("CSAT:005", "RET", "Model:   CSAT-5000")]
        [InlineData("XSAT:006", "FWR", "Firmware:   6.5.1")]
        [InlineData("MBT:007", "RSN", "Serial #:   MB5000-789")]
        [InlineData("KST:008", "SNUM4", "HPA Serial Number:   4004")]
        public void GeneralInformationShowsWhatTheDeviceHolds(string device, string item, string text)
        {
            string[] spec = device.Split(':');
            using (StandIn standIn = new StandIn(device))
            using (Ui ui = new Ui())
            {
                DeviceInfo info = Open(ui, standIn, spec[0], spec[1]);
                Assert.Equal(text, Ui.Find<Label>(Page(ui, info, "linkGenInfo"), item).Text);
                // At a scale height of 13 the button is 20 pixels high; at 26 it is 40.
                Button back = Ui.Find<Button>(info.frmDetailed1, "btnGenBack");
                // scaled as the designer's screens are, so that its text shows
                Assert.Equal((int)System.Math.Round(20 * ui.Main.CurrentAutoScaleDimensions.Height / 13), back.Height);
                // Refresh rereads the items but keeps the same page object shown, with the same
                // text.
                Ui.Click(info.frmDetailed1, "btnGenInfoRefresh");
                Assert.Equal(text, Ui.Find<Label>(info.frmDetailed1, item).Text);
                Assert.Same(info.frmDetailed1, ui.Shown);
                Ui.Click(info.frmDetailed1, "btnGenBack");
                Assert.Same(info, ui.Shown);
                // Among the models tested here, the Events link is hidden only for KST and the
                // Statistics link shown only for LPOD.
                Assert.Equal(spec[0] == "KST", !Ui.Find<LinkLabel>(info, "linkEvents").Visible);
                Assert.Equal(spec[0] != "LPOD", !Ui.Find<LinkLabel>(info, "linkStatistics").Visible);
            }
        }

        [Fact]
        public void ApplySendsTheChangedFieldsAndReadsThemBack()
        {
            using (StandIn standIn = new StandIn("SPOD:001"))
            using (Ui ui = new Ui())
            {
                DeviceInfo info = Open(ui, standIn, "SPOD", "001");
                frmDetailed page = Page(ui, info, "linkConfig");
                // The device starts with ATT 05.00; 6.5 typed below comes back as 06.50, in the
                // device's own format, which shows the value was sent and reread.
                Assert.Equal("05.00", Ui.Find<TextBox>(page, "ATT").Text);
                Assert.Equal("SPOD UNIT A", Ui.Find<TextBox>(page, "CID").Text);
                Ui.Find<TextBox>(page, "ATT").Text = "6.5";
                Ui.Find<ComboBox>(page, "AMP").SelectedIndex = 0;
                Ui.Click(page, "btnConApply");
                // Apply replaced frmDetailed1 with a new page, so the old reference is stale and
                // the test switches to the new one.
                Assert.NotSame(page, info.frmDetailed1);
                page = info.frmDetailed1;
                Assert.Equal("06.50", Ui.Find<TextBox>(page, "ATT").Text);
                Assert.Equal(0, Ui.Find<ComboBox>(page, "AMP").SelectedIndex);
                Assert.Empty(ui.Messages);

                // the summary shows the amplifier off
                Ui.Click(page, "btnConBack");
                // Back on the summary, polling picks up the changed AMP setting; the status box
                // must turn yellow within 10 seconds, and polling is stopped before the Ui is
                // disposed.
                Ui.Click(info, "btnBack");
                Redundancy red = ui.Screen<Redundancy>();
                Ui.WaitFor(() => Ui.Find<TextBox>(red, "txtAmpAStatus").BackColor == Color.Yellow, 10);
                Ui.Click(red, "btnStopPoll");
            }
        }

        [Fact]
        public void NotANumberIsNotSent()
        {
            using (StandIn standIn = new StandIn("CSAT:005"))
            using (Ui ui = new Ui())
            {
                DeviceInfo info = Open(ui, standIn, "CSAT", "005");
                frmDetailed page = Page(ui, info, "linkConfig");
                // A letter inside the number is caught before sending and reported by message box.
                Ui.Find<TextBox>(page, "UFQ").Text = "61x5";
                Ui.Click(page, "btnConApply");
                Assert.Equal("\"61x5\" is not a valid numerical input.", ui.LastMessage);
                // Refresh after choosing tab 2 builds a new page on the same tab, and UFQ shows
                // 6175.0, the value reread from the device, so 61x5 never reached it.
                Tabs(page).SelectedIndex = 2;
                Ui.Click(page, "btnConRefresh");
                Assert.NotSame(page, info.frmDetailed1);
                Assert.Equal(2, Tabs(info.frmDetailed1).SelectedIndex);
                Assert.Equal("6175.0", Ui.Find<TextBox>(info.frmDetailed1, "UFQ").Text);
            }
        }

        [Fact]
        public void LpodMasksAndCalibrateReachTheDevice()
        {
            using (StandIn standIn = new StandIn("LPOD:003"))
            using (Ui ui = new Ui())
            {
                DeviceInfo info = Open(ui, standIn, "LPOD", "003");
                frmDetailed page = Page(ui, info, "linkConfig");
                // MSK3 starts at index 1; Apply with nothing changed leaves the same page object,
                // so nothing is sent and no rebuild happens.
                Assert.Equal(1, Ui.Find<ComboBox>(page, "MSK3").SelectedIndex);
                Ui.Click(page, "btnConApply");
                Assert.Same(page, info.frmDetailed1);
                // Changing MSK2 sends the mask, rebuilds the page and reads index 2 back.
                Ui.Find<ComboBox>(page, "MSK2").SelectedIndex = 2;
                Ui.Click(page, "btnConApply");
                page = info.frmDetailed1;
                Assert.Equal(2, Ui.Find<ComboBox>(page, "MSK2").SelectedIndex);
                Assert.Equal("192.0.2.10", Ui.Find<TextBox>(page, "IPA").Text);

                // The CLC button on tab 3 is clicked directly and messages pumped; the page is
                // then rebuilt on tab 3 with no message raised.
                Tabs(page).SelectedIndex = 3;
                page.Controls.Find("CLC", true).OfType<Button>().Single().PerformClick();
                Application.DoEvents();
                Assert.NotSame(page, info.frmDetailed1);
                Assert.Equal(3, Tabs(info.frmDetailed1).SelectedIndex);
                Assert.Empty(ui.Messages);
            }
        }

        [Fact]
        public void MonitorStatusIsColouredAndRefreshed()
        {
            // The StandIn's SPOD is given an answer to RAS? with two entries; the page draws each
            // as a label named RAS, with its key replaced by a caption.
            using (StandIn standIn = new StandIn("SPOD:001:RAS?=P24VT=OK\\rFAN#2=FLT"))
            using (Ui ui = new Ui())
            {
                DeviceInfo info = Open(ui, standIn, "SPOD", "001");
                frmDetailed page = Page(ui, info, "linkStatus");
                Label[] ras = page.Controls.Find("RAS", true).OfType<Label>().ToArray();
                Assert.Equal(Color.Green, ras.Single(l => l.Text == "+24V Power Supply:    OK").ForeColor);
                Assert.Equal(Color.Red, ras.Single(l => l.Text == "Fan#2 State:    FLT").ForeColor);
                Assert.Equal("Summary Fault:    OK", Ui.Find<Label>(page, "SFS").Text);
                // While the status page is shown, DeviceInfo's timer_device runs; Back stops it.
                Assert.True(info.timer_device.Enabled);

                TabControl tabs = Tabs(page);
                tabs.SelectedIndex = 1;
                // Selecting tab 1 is followed within 10 seconds by a redrawn page with a new
                // TabControl, and the new one keeps tab 1.
                Ui.WaitFor(() => Tabs(page) != tabs, 10);
                Assert.Equal(1, Tabs(page).SelectedIndex);
                Ui.Click(page, "btnStatusBack");
                Assert.False(info.timer_device.Enabled);
            }
        }

        /// <summary>
        /// Each row gives the suffix of the log's text box and read button, the suffix of its clear
        /// button, and the first stored entry; ISSPA uses its own button names.
        /// </summary>
        [Theory]
        [InlineData("SPOD:001", "LNA", "CAA", "121026 101500 AMPLIFIER FAULT")]
        [InlineData("LPOD:003", "LNA", "CAE", "101226 090000 LOW FORWARD POWER")]
        [InlineData("ISSPA:004", "LAA", "CAA_YES", "12/10/26 09:00:00 FAN1 FAULT")]
        [InlineData("MBT:007", "LNA", "CAA", "121026 080000 REFERENCE LOCK FAULT")]
        public void StoredEventsAreReadClearedAndSaved(string device, string log, string clear, string entry)
        {
            // The save dialog receives this name from Ui.FileNames, which Ui's timer types into
            // the dialog and confirms.
            string file = Path.GetTempFileName() + ".txt";
            string[] spec = device.Split(':');
            using (StandIn standIn = new StandIn(device))
            using (Ui ui = new Ui())
            {
                DeviceInfo info = Open(ui, standIn, spec[0], spec[1]);
                frmDetailed page = Page(ui, info, "linkEvents");
                Assert.StartsWith(entry, Ui.Find<TextBox>(page, "txt" + log).Text);
                ui.FileNames.Enqueue(file);
                Ui.Click(page, "btnEventsSave");
                // The saved file's first line is the first entry shown.
                Assert.Equal(entry, File.ReadAllLines(file)[0]);

                // Clearing and then reading again leaves only the placeholder text.
                Ui.Click(page, "btn" + clear);
                Ui.Click(page, "btn" + log);
                Assert.Equal("No New Events", Ui.Find<TextBox>(page, "txt" + log).Text);
                Assert.Empty(ui.Messages);
            }
        }

        [Fact]
        public void StoredStatisticsAreReadClearedAndSaved()
        {
            string file = Path.GetTempFileName() + ".txt";
            using (StandIn standIn = new StandIn("LPOD:003"))
            using (Ui ui = new Ui())
            {
                DeviceInfo info = Open(ui, standIn, "LPOD", "003");
                frmDetailed page = Page(ui, info, "linkStatistics");
                // Records are listed one per line; the saved file's second line is the second
                // record.
                Assert.StartsWith("101226 090000 FWPWR 40.1 ATEMP 40" + System.Environment.NewLine, Ui.Find<TextBox>(page, "txtRNS").Text);
                ui.FileNames.Enqueue(file);
                Ui.Click(page, "btnStatSave");
                Assert.Equal("101226 091500 FWPWR 40.2 ATEMP 41", File.ReadAllLines(file)[1]);

                Ui.Click(page, "btnCSL");
                Ui.Click(page, "btnRNS");
                Assert.Equal("No New Statistics", Ui.Find<TextBox>(page, "txtRNS").Text);
                // Back from the statistics page returns to DeviceInfo.
                Ui.Click(page, "btnStatBack");
                Assert.Same(info, ui.Shown);
            }
        }
    }
}
