/*
 * Tests the model classes without any device or screen. ModelAnswerTests feed answer strings to
 * EvaluateDeviceResponse and read the stored values back through GetConfig, GetStatus, GetGenInfo
 * and GetEventAlarm. ModelDrawTests call the models' static draw handlers on a fresh Panel and
 * inspect the Labels they add. Multi-line answers put a carriage return between entries, and only
 * the test that expects a message box opens a Ui, whose timer records and answers it.
 */
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using MINEFEN;
using Xunit;

namespace VALNEVIO.Tests
{
    // How each model reads the device's answers.
    public class ModelAnswerTests
    {
        [Fact]
        public void SpodReadsItsSettingsFromOneAnswer()
        {
            SPOD spod = new SPOD();
            // One RCS answer fills several settings: ON and OFF are stored as 1 and 0, and ONL=0
            // lands among the statuses as Offline.
            spod.EvaluateDeviceResponse("RCS", "ATT=05.00\rAMP=ON\rMUT=OFF\rONL=0\rAFR=1");
            Assert.Equal("1", spod.GetConfig("AMP").Value);
            Assert.Equal("0", spod.GetConfig("MUT").Value);
            Assert.Equal("Offline", spod.GetStatus("ONL").Value);
            // The question mark in the command is dropped from the key, so SBO?2 is stored as
            // SBO2.
            spod.EvaluateDeviceResponse("SBO?2", "01.50");
            Assert.Equal("01.50", spod.GetConfig("SBO2").Value);
        }

        [Fact]
        public void SummaryFaultIsRed()
        {
            HPOD hpod = new HPOD();
            // SFS 1 reads as FAULT in red; 0 turns it green.
            hpod.EvaluateDeviceResponse("SFS", "1");
            Assert.Equal("FAULT", hpod.GetStatus("SFS").Value);
            Assert.Equal(StatusColor.red, hpod.GetStatus("SFS").Color);
            hpod.EvaluateDeviceResponse("SFS", "0");
            Assert.Equal(StatusColor.green, hpod.GetStatus("SFS").Color);
        }

        [Fact]
        public void ForwardPowerIsCutFromTheMonitorAnswer()
        {
            HPOD hpod = new HPOD();
            // Only the FWPWR entry is kept, with dBm appended; a lone FWPWR=4 yields a single
            // space, and FWPWR=0.5 with a further entry raises a message box that the Ui records.
            hpod.EvaluateDeviceResponse("RMS", "P24VT=24.1\rFWPWR=43.50\rREFVT=2.50");
            Assert.Equal("43.50 dBm", hpod.GetConfig("RMS").Value);
            hpod.EvaluateDeviceResponse("RMS", "FWPWR=4");
            Assert.Equal(" ", hpod.GetConfig("RMS").Value);
            using (Ui ui = new Ui())
            {
                hpod.EvaluateDeviceResponse("RMS", "FWPWR=0.5\rREFVT=2.50");
                Assert.StartsWith("HPOD answer to RMS could not be read", ui.LastMessage);
            }
        }

        [Fact]
        public void LpodCodesAndMasksAreSplit()
        {
            LPOD lpod = new LPOD();
            // ESW=5 is stored as 3. The five-digit MSK answer is split one digit per key, MSK1 to
            // MSK5, so 01200 gives MSK2 1 and MSK3 2; FRW keeps a line count, 2 here.
            lpod.EvaluateDeviceResponse("RCS", "ESW=5\rXRF=INT");
            Assert.Equal("3", lpod.GetConfig("ESW").Value);
            lpod.EvaluateDeviceResponse("MSK", "01200");
            Assert.Equal("1", lpod.GetConfig("MSK2").Value);
            Assert.Equal("2", lpod.GetConfig("MSK3").Value);
            lpod.EvaluateDeviceResponse("FRW", "BOOT 1.00\rAPP 2.10");
            Assert.Equal(2, lpod.GetGenInfo("FRW").NumOfLines);
        }

        [Fact]
        public void LpodMaskIsSentOnlyWhenChanged()
        {
            // Handlers are called in order with the new and old value and only the fifth call's
            // result is kept; unchanged values give an empty string, while with MSK2 changed to 2
            // the fifth call returns the whole mask, 02200, so the values carry over between
            // calls.
            string[] old_val = { "0", "1", "2", "0", "0" };
            Apply_Handler_Del[] handlers = { LPOD.apply_MSK1, LPOD.apply_MSK2, LPOD.apply_MSK3, LPOD.apply_MSK4, LPOD.apply_MSK5 };
            string sent = "";
            for (int i = 0; i < 5; i++) sent = handlers[i](old_val[i], old_val[i]);
            Assert.Equal("", sent);
            for (int i = 0; i < 5; i++) sent = handlers[i](i == 1 ? "2" : old_val[i], old_val[i]);
            Assert.Equal("02200", sent);
        }

        [Fact]
        public void IsspaReadsOnOffWordsAndTheAlarmCount()
        {
            ISSPA isspa = new ISSPA();
            // The word after the underscore sets AMP and AFR, the trailing space ignored; RED
            // keeps everything after its first underscore, 1_ONLINE, and the TSA count from
            // TOTAL:3 is stored under TSA_.
            isspa.EvaluateDeviceResponse("RCS", "AMP_ON \rAFR_OFF\rRED_1_ONLINE");
            Assert.Equal("1", isspa.GetConfig("AMP").Value);
            Assert.Equal("0", isspa.GetConfig("AFR").Value);
            Assert.Equal("1_ONLINE", isspa.GetStatus("RED").Value);
            isspa.EvaluateDeviceResponse("TSA", "TOTAL:3\rSTORED");
            Assert.Equal("3", isspa.GetEventAlarm("TSA_").Value);
        }

        [Fact]
        public void CsatLnaSettingsShareOneAnswer()
        {
            CSAT csat = new CSAT();
            // One four-digit CLS answer fills both LCW, 05, and LFL, 1; the text after the model
            // name in RET gives FWR.
            csat.EvaluateDeviceResponse("CLS", "1051");
            Assert.Equal("05", csat.GetConfig("LCW").Value);
            Assert.Equal("1", csat.GetConfig("LFL").Value);
            csat.EvaluateDeviceResponse("RET", "CSAT-5000  6.4.0");
            Assert.Equal("6.4.0", csat.GetGenInfo("FWR").Value);
        }

        [Fact]
        public void KstFaultFlagsListTheStoredFaults()
        {
            KST2000 kst = new KST2000();
            // An HS answer with faults stores 2 in event_list, and an all-OK answer with SFLT_0
            // removes the key; a fault in FS turns SFS red, and ANUM entries keep the text after
            // the slash.
            kst.EvaluateDeviceResponse("HS", "BV1_FLT\rSFLT_2");
            Assert.Equal(2, kst.event_list["HS"]);
            kst.EvaluateDeviceResponse("HS", "BV1_OK\rSFLT_0");
            Assert.False(kst.event_list.ContainsKey("HS"));
            kst.EvaluateDeviceResponse("FS", "US_FLT\rHS_OK");
            Assert.Equal(StatusColor.red, kst.GetStatus("SFS").Color);
            kst.EvaluateDeviceResponse("ANUM", "M&C_AS/1234-1\rHPA_AS/4234-1");
            Assert.Equal("1234-1", kst.GetGenInfo("ANUM1").Value);
        }
    }

    // How each model draws its status pages.
    public class ModelDrawTests
    {
        /// <summary>
        /// Each handler returns the y position after its labels, 25 pixels per drawn line on from
        /// the 5 passed in, e.g. two lines give 55, so the assertion counts the lines drawn.
        /// </summary>
        static Label[] Draw(Draw_Handler_Del handler, string value, int lines)
        {
            Panel panel = new Panel();
            VALNEVIODeviceStatus status = new VALNEVIODeviceStatus("X", "", 0, handler, false);
            status.Value = value;
            Assert.Equal(5 + lines * 25, handler(panel, status, 5, 20));
            return panel.Controls.OfType<Label>().ToArray();
        }

        [Fact]
        public void FaultsAreRedAndUnknownLinesLeftOut()
        {
            // NOISE has no caption and is not drawn, leaving two labels; both models' RLA handlers
            // colour OK green and FLT red.
            Label[] labels = Draw(SPOD.show_RAS, "P24VT=OK\rFAN#2=FLT\rNOISE", 2);
            Assert.Equal(Color.Green, labels[0].ForeColor);
            Assert.Equal("Fan#2 State:    FLT", labels[1].Text);
            Assert.Equal(Color.Red, labels[1].ForeColor);
            foreach (Draw_Handler_Del rla in new Draw_Handler_Del[] { HPOD.show_RLA, SPOD.show_RLA })
            {
                labels = Draw(rla, "SMFT1=OK\r35WF1=FLT", 2);
                Assert.Equal(Color.Green, labels[0].ForeColor);
                Assert.Equal(Color.Red, labels[1].ForeColor);
            }
        }

        [Fact]
        public void UnusedReadingsAreLeftOut()
        {
            // OTEMP=XX is left out, leaving only the forward power line.
            Assert.Equal("Forward Power:    40.2 dBm", Draw(LPOD.show_RMS, "FWPWR=40.2\rOTEMP=XX", 1).Single().Text);
        }

        [Fact]
        public void RedundancyWithoutAnswerIsNotApplicable()
        {
            // An empty answer is drawn as one Not Applicable line; MBT shows ONL=YES as ONLINE.
            Assert.Equal("Redundancy Status Not Applicable", Draw(CSAT.show_RRS, "", 1).Single().Text);
            Assert.Equal("Online Status:    ONLINE", Draw(MBT.show_RCS, "ONL=YES", 1).Single().Text);
        }

        [Fact]
        public void IsspaNamesItsRedundantSupplies()
        {
            // ISSPA entries are split at underscores into a caption and a value.
            Assert.Equal("10V Power Supply 1:    OK", Draw(ISSPA.show_RAS, "10_1_OK", 1).Single().Text);
            Assert.Equal("ID1_A:    4.1 mA", Draw(ISSPA.show_RFS, "ID1_A_4.1", 1).Single().Text);
        }

        [Fact]
        public void KstStatusLeavesOutItsFaultFlags()
        {
            // The SFLT_1 entry is not drawn; only the LSSYN line appears, captioned and red for
            // FLT.
            Label label = Draw(KST2000.show_US, "LSSYN_FLT\rSFLT_1", 1).Single();
            Assert.Equal("Up Converter S-Band Lock:    FLT", label.Text);
            Assert.Equal(Color.Red, label.ForeColor);
        }
    }
}
