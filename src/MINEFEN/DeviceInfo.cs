/*
 * Presents a menu for one serial-connected device and builds detail pages from the device's
 * replies. On load, the form's Tag is split on hyphens to choose a device model and a bus address.
 * Each link takes a system-wide named mutex keyed by the COM port, opens the port with
 * frmRedundancy's settings, and sends the device's poll commands through VALNEVIOUtil. Decoded
 * replies go to device.EvaluateDeviceResponse, and a new frmDetailed is drawn from the device's
 * item queues. Buttons on those pages refresh, apply configuration or re-query single items under
 * the same mutex, or save page text to a file. While the Monitored Status page is open,
 * timer_device rebuilds it in place about every five seconds, keeping the chosen tab and scroll
 * positions.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using System.IO;
using System.Diagnostics;

namespace MINEFEN
{
    /// <summary>
    /// The handlers share state through the fields device, deviceAddress, frmDetailed1 and
    /// errorString. frmRedundancy must be assigned before any link or button is used, because every
    /// port open, every mutex name and the Back button read it.
    /// </summary>
    public class DeviceInfo : Form
    {
        private Button btnBack;
        private LinkLabel linkEvents;
        private LinkLabel linkStatus;
        private LinkLabel linkConfig;
        private LinkLabel linkGenInfo;
        private LinkLabel linkStatistics;
        /// <summary>
        /// Refresh timer for the Monitored Status page, with a 5000 ms interval. Only
        /// linkStatus_LinkClicked starts it, and the Back button on a detail page stops it.
        /// </summary>
        public System.Windows.Forms.Timer timer_device;

        private System.ComponentModel.IContainer components = null;
        /// <summary>
        /// Taken from the Tag in DeviceInfo_Load and passed with every SendSerialData and
        /// DecodeResponse call, so every command goes to this one address.
        /// </summary>
        public string deviceAddress = "";
        /// <summary>
        /// Device model chosen in DeviceInfo_Load. Its poll arrays decide what is sent, and its
        /// item queues hold the decoded values that the pages draw.
        /// </summary>
        public Device device;
        /// <summary>
        /// The current detail page. Each DrawDetailPage call and the events and statistics links
        /// replace it with a new form, so any handler that must reach the previous page keeps its
        /// own reference first.
        /// </summary>
        public frmDetailed frmDetailed1;
        /// <summary>
        /// Reset at the start of PollItems and filled with failed replies. The event and statistics
        /// paging loops also append to it, and btnConApply_Click shows it after applying.
        /// </summary>
        public string errorString;
        /// <summary>
        /// Supplies the baud rate, COM port and port format for every connection, and the port name
        /// that keys the mutex. It is also the form that the Back button returns to.
        /// </summary>
        public Redundancy frmRedundancy;

        public DeviceInfo()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Disposing components also disposes timer_device, because InitializeComponent created the
        /// timer inside that container.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Builds the fixed menu on a borderless 292x343 form with manual placement. Four links sit
        /// at 42-pixel steps from y=55, the statistics link at 219 and Back at 263. The timer gets
        /// its 5000 ms interval and Tick handler here but stays disabled until the status page is
        /// opened.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            this.btnBack = new System.Windows.Forms.Button();
            this.linkEvents = new System.Windows.Forms.LinkLabel();
            this.linkStatus = new System.Windows.Forms.LinkLabel();
            this.linkConfig = new System.Windows.Forms.LinkLabel();
            this.linkGenInfo = new System.Windows.Forms.LinkLabel();
            this.linkStatistics = new System.Windows.Forms.LinkLabel();
            this.timer_device = new System.Windows.Forms.Timer(this.components);
            this.SuspendLayout();
            // 
            // btnBack
            // 
            this.btnBack.Location = new System.Drawing.Point(109, 263);
            this.btnBack.Name = "btnBack";
            this.btnBack.Size = new System.Drawing.Size(72, 21);
            this.btnBack.TabIndex = 9;
            this.btnBack.Text = "Back";
            this.btnBack.Click += new System.EventHandler(this.btnBack_Click);
            // 
            // linkEvents
            // 
            this.linkEvents.Location = new System.Drawing.Point(81, 181);
            this.linkEvents.Name = "linkEvents";
            this.linkEvents.Size = new System.Drawing.Size(131, 20);
            this.linkEvents.TabIndex = 8;
            this.linkEvents.TabStop = true;
            this.linkEvents.Text = "Stored Events";
            this.linkEvents.LinkClicked += new System.Windows.Forms.LinkLabelLinkClickedEventHandler(this.linkEvents_LinkClicked);
            // 
            // linkStatus
            // 
            this.linkStatus.Location = new System.Drawing.Point(81, 139);
            this.linkStatus.Name = "linkStatus";
            this.linkStatus.Size = new System.Drawing.Size(119, 20);
            this.linkStatus.TabIndex = 7;
            this.linkStatus.TabStop = true;
            this.linkStatus.Text = "Monitor Status";
            this.linkStatus.LinkClicked += new System.Windows.Forms.LinkLabelLinkClickedEventHandler(this.linkStatus_LinkClicked);
            // 
            // linkConfig
            // 
            this.linkConfig.Location = new System.Drawing.Point(81, 97);
            this.linkConfig.Name = "linkConfig";
            this.linkConfig.Size = new System.Drawing.Size(100, 20);
            this.linkConfig.TabIndex = 6;
            this.linkConfig.TabStop = true;
            this.linkConfig.Text = "Configuration";
            this.linkConfig.LinkClicked += new System.Windows.Forms.LinkLabelLinkClickedEventHandler(this.linkConfig_LinkClicked);
            // 
            // linkGenInfo
            // 
            this.linkGenInfo.Location = new System.Drawing.Point(81, 55);
            this.linkGenInfo.Name = "linkGenInfo";
            this.linkGenInfo.Size = new System.Drawing.Size(119, 20);
            this.linkGenInfo.TabIndex = 5;
            this.linkGenInfo.TabStop = true;
            this.linkGenInfo.Text = "General Information";
            this.linkGenInfo.LinkClicked += new System.Windows.Forms.LinkLabelLinkClickedEventHandler(this.linkGenInfo_LinkClicked);
            // 
            // linkStatistics
            // 
            this.linkStatistics.Location = new System.Drawing.Point(81, 219);
            this.linkStatistics.Name = "linkStatistics";
            this.linkStatistics.Size = new System.Drawing.Size(131, 20);
            this.linkStatistics.TabIndex = 10;
            this.linkStatistics.TabStop = true;
            this.linkStatistics.Text = "Stored Statistics";
            this.linkStatistics.LinkClicked += new System.Windows.Forms.LinkLabelLinkClickedEventHandler(this.linkStatistics_LinkClicked);
            // 
            // timer_device
            // 
            this.timer_device.Interval = 5000;
            this.timer_device.Tick += new System.EventHandler(this.timer_device_Tick);
            // 
            // DeviceInfo
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(292, 343);
            this.Controls.Add(this.linkStatistics);
            this.Controls.Add(this.btnBack);
            this.Controls.Add(this.linkEvents);
            this.Controls.Add(this.linkStatus);
            this.Controls.Add(this.linkConfig);
            this.Controls.Add(this.linkGenInfo);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.None;
            this.Name = "DeviceInfo";
            this.StartPosition = System.Windows.Forms.FormStartPosition.Manual;
            this.Text = "Device Info";
            this.Load += new System.EventHandler(this.DeviceInfo_Load);
            this.FormClosing += new System.Windows.Forms.FormClosingEventHandler(this.DeviceInfo_FormClosing);
            this.ResumeLayout(false);

        }

        /// <summary>
        /// Derives the device model, the window title and the bus address from Tag, which the
        /// caller must set before the form loads.
        /// </summary>
        private void DeviceInfo_Load(object sender, EventArgs e)
        {
            string[] splitTag = this.Tag.ToString().Split("-".ToCharArray());
            // The full Tag becomes the title, which each detail page and the frame form copy when
            // shown.
            this.Text = this.Tag.ToString();

            // The hyphen-separated pieces are tried in order, and the first one that create_device
            // turns into a device wins; later pieces are not tried.
            foreach (string s in splitTag)
            {
                device = VALNEVIOUtil.create_device(s, true);
                if (device != null) break;
            }
            // When no piece names a known model, a CSAT is used, so device is never null after
            // loading.
            if(device == null) device = new CSAT();

            // A Tag containing KST anywhere hides and disables Stored Events. Both this test and
            // the LPOD test below are plain substring searches over the whole Tag.
            if (this.Tag.ToString().IndexOf("KST") >= 0)
            {
                linkEvents.Enabled = false;
                linkEvents.Visible = false;
            }

            // Stored Statistics is offered only when the Tag contains LPOD.
            if (this.Tag.ToString().IndexOf("LPOD") < 0)
            {
                linkStatistics.Enabled = false;
                linkStatistics.Visible = false;
            }

            // With three or more pieces the third is the address, otherwise the second: "A-B-C"
            // gives "C" and "A-B" gives "B". A Tag without a hyphen yields one piece, and reading
            // index 1 then throws.
            if (splitTag.Length > 2)
                deviceAddress = splitTag[2];
            else
                deviceAddress = splitTag[1];
        }

        /// <summary>
        /// Closing this menu ends the whole application, not just this form. This is why the link
        /// handlers hide the menu instead of closing it.
        /// </summary>
        private void DeviceInfo_FormClosing(object sender, FormClosingEventArgs e)
        {
            Application.Exit();
        }

        /// <summary>
        /// Any port left open is closed before reopening with frmRedundancy's settings, so each
        /// page starts on a fresh connection. Exceptions from the open are swallowed. The result
        /// comes only from the port's state afterwards, so false means the open failed for any
        /// reason.
        /// </summary>
        private bool open_com_port()
        {
            try
            {
                if (VALNEVIOUtil.myPort != null && VALNEVIOUtil.myPort.IsOpen)
                {
                    VALNEVIOUtil.CloseSerialConn();
                }
                VALNEVIOUtil.OpenSerialConn(frmRedundancy.BR, frmRedundancy.CommPort, frmRedundancy.PortFormat);
            }
            catch (Exception ) { }

            if (VALNEVIOUtil.myPort != null && VALNEVIOUtil.myPort.IsOpen)
                return true;
            else
                return false;
        }

        /// <summary>
        /// Opens the General Information page. The menu is disabled first so that a second click
        /// cannot start while the port is in use. It is re-enabled only when the page cannot be
        /// shown; otherwise it is hidden.
        /// </summary>
        private void linkGenInfo_LinkClicked(object sender, LinkLabelLinkClickedEventArgs e)
        {
            this.Enabled = false;

            // The mutex is named per COM port, so any process on the machine using the same port
            // name shares it. The out flag reports whether this call created the mutex. Because
            // initiallyOwned is true, a newly created mutex is owned at once, so the flag also
            // tells whether this thread holds it.
            string semName = "VALNEVIO_" + frmRedundancy.CommPort;
            bool acquiredSem=false;
            System.Threading.Mutex sem = new System.Threading.Mutex(true, semName, out acquiredSem);
            // When another holder exists, the loop runs nine times (delay 10 down to 2), each time
            // waiting up to one second, so about nine seconds pass before giving up. DoEvents
            // between waits keeps the window painting and the PRB display advancing.
            if (acquiredSem == false)
            {
                VALNEVIOUtil.PRB_show(this);
                VALNEVIOUtil.PRB_set(10);
                VALNEVIOUtil.PRB.lblDisplay.Text = "Another VALNEVIO is using the COM port. Please Wait ...";
                for (int delay = 10; delay > 1; delay--)
                {
                    VALNEVIOUtil.PRB_increase();
                    Application.DoEvents();
                    acquiredSem = sem.WaitOne(1000);
                    if (acquiredSem == true)
                    {
                        break;
                    }
                }
                VALNEVIOUtil.PRB_close(this);
            }

            // Only the mutex owner touches the port. ReleaseMutex must come before Close so the
            // next waiter can take the port; Close alone only drops this handle.
            if (acquiredSem)
            {
                if (open_com_port())
                {
                    // DrawDetailPage polls the device and then replaces frmDetailed1, so the title
                    // can only be copied after it returns.
                    DrawDetailPage(device.GeneralInfoPoll, "General Information", device.GenInfoList);
                    this.frmDetailed1.Text = this.Text;
                    VALNEVIOUtil.bg.Text = this.Text;
                    // The menu is hidden rather than closed, because closing it would exit the
                    // application.
                    this.Visible = false;
                }
                else
                    this.Enabled = true;

                sem.ReleaseMutex();
            }
            else
            {
                MessageBox.Show("COM port is busy","VALNEVIO");
                this.Enabled = true;
            }
            sem.Close();
        }

        /// <summary>
        /// Same lock, open and draw sequence as the General Information link, but for the
        /// configuration poll list and the tabbed configuration page.
        /// </summary>
        private void linkConfig_LinkClicked(object sender, LinkLabelLinkClickedEventArgs e)
        {
            this.Enabled = false;
            string semName = "VALNEVIO_" + frmRedundancy.CommPort;
            bool acquiredSem = false;
            System.Threading.Mutex sem = new System.Threading.Mutex(true, semName, out acquiredSem);
            if (acquiredSem == false)
            {
                VALNEVIOUtil.PRB_show(this);
                VALNEVIOUtil.PRB_set(10);
                VALNEVIOUtil.PRB.lblDisplay.Text = "Another VALNEVIO is using the COM port. Please Wait ...";
                for (int delay = 10; delay > 1; delay--)
                {
                    VALNEVIOUtil.PRB_increase();
                    Application.DoEvents();
                    acquiredSem = sem.WaitOne(1000);
                    if (acquiredSem == true)
                    {
                        break;
                    }
                }
                VALNEVIOUtil.PRB_close(this);
            }

            if (acquiredSem)
            {
                if (open_com_port())
                {
                    DrawDetailPage(device.ConfigPoll, "Configuration", device.ConfigList);
                    this.frmDetailed1.Text = this.Text;
                    VALNEVIOUtil.bg.Text = this.Text;
                    this.Visible = false;
                }
                else this.Enabled = true;
                sem.ReleaseMutex();
            }
            else
            {
                MessageBox.Show("COM port is busy", "VALNEVIO");
                this.Enabled = true;
            }
            sem.Close();
        }

        /// <summary>
        /// Same sequence for the Monitored Status page. On success it also starts timer_device,
        /// which then refreshes the page in place until Back stops it.
        /// </summary>
        private void linkStatus_LinkClicked(object sender, LinkLabelLinkClickedEventArgs e)
        {
            this.Enabled = false;
            string semName = "VALNEVIO_" + frmRedundancy.CommPort;
            bool acquiredSem = false;
            System.Threading.Mutex sem = new System.Threading.Mutex(true, semName, out acquiredSem);
            if (acquiredSem == false)
            {
                VALNEVIOUtil.PRB_show(this);
                VALNEVIOUtil.PRB_set(10);
                VALNEVIOUtil.PRB.lblDisplay.Text = "Another VALNEVIO is using the COM port. Please Wait ...";
                for (int delay = 10; delay > 1; delay--)
                {
                    VALNEVIOUtil.PRB_increase();
                    Application.DoEvents();
                    acquiredSem = sem.WaitOne(1000);
                    if (acquiredSem == true)
                    {
                        break;
                    }
                }
                VALNEVIOUtil.PRB_close(this);
            }

            if (acquiredSem)
            {
                if (open_com_port())
                {
                    DrawDetailPage(device.MonitorStatusPoll, "Monitored Status", device.StatusList);
                    this.frmDetailed1.Text = this.Text;
                    VALNEVIOUtil.bg.Text = this.Text;
                    this.Visible = false;
                    // The timer is started here only. btnRefreshGeneral_Click restores whatever
                    // state it found, and btnBackGeneral_Click turns it off.
                    timer_device.Enabled = true;
                }
                else this.Enabled = true;
                sem.ReleaseMutex();
            }
            else
            {
                MessageBox.Show("COM port is busy", "VALNEVIO");
                this.Enabled = true;
            }
            sem.Close();
        }

        /// <summary>
        /// Polls the given command list, then builds a fresh frmDetailed for PageName from QList.
        /// The new page is made current and brought forward only when DrawControls recognised the
        /// page name. The previous frmDetailed1 is not hidden here; callers that refresh hide it
        /// themselves.
        /// </summary>
        private void DrawDetailPage(string[] Poll, string PageName, Queue QList, bool show_msg)
        {
            PollItems(Poll, show_msg);
            frmDetailed1 = new frmDetailed();
            if (DrawControls(PageName, QList))
            {
                VALNEVIOUtil.change_form(frmDetailed1);
                frmDetailed1.BringToFront();
            }
        }

        /// <summary>
        /// Same as the overload above, with the progress display always shown while polling.
        /// </summary>
        private void DrawDetailPage(string[] Poll, string PageName, Queue QList)
        {
            PollItems(Poll, true);
            frmDetailed1 = new frmDetailed();
            if (DrawControls(PageName, QList))
            {
                VALNEVIOUtil.change_form(frmDetailed1);
                frmDetailed1.BringToFront();
            }
        }

        /// <summary>
        /// Refresh variant used by the status timer. It polls, then rebuilds the tab control on the
        /// existing frmDetailed1 instead of creating a new page. DrawControls_refresh handles only
        /// "Monitored Status", and its result is not used.
        /// </summary>
        private void DrawDetailPage_refresh(string[] Poll, string PageName, Queue QList, bool show_msg)
        {
            PollItems(Poll, show_msg);
            if (DrawControls_refresh(PageName, QList))
            {
            }
        }

        /// <summary>
        /// Reads stored events and alarms by walking device.EventsAlarmsPoll, then draws the Stored
        /// Events/Alarms page from device.EventsAlarmList. Unlike open_com_port, it opens the port
        /// without first closing an existing connection.
        /// </summary>
        private void linkEvents_LinkClicked(object sender, LinkLabelLinkClickedEventArgs e)
        {
            this.Enabled = false;
            string strResponse = "";
            string decodeResponse;
            string stAlarmsHistory = "";
            // getNextEvent and stAlarmsHistory are declared once for the whole method, so every
            // paging command in the poll list shares them.
            bool getNextEvent = true;
            string semName = "VALNEVIO_" + frmRedundancy.CommPort;
            bool acquiredSem = false;
            System.Threading.Mutex sem = new System.Threading.Mutex(true, semName, out acquiredSem);
            if (acquiredSem == false)
            {
                VALNEVIOUtil.PRB_show(this);
                VALNEVIOUtil.PRB_set(10);
                VALNEVIOUtil.PRB.lblDisplay.Text = "Another VALNEVIO is using the COM port. Please Wait ...";
                for (int delay = 10; delay > 1; delay--)
                {
                    VALNEVIOUtil.PRB_increase();
                    Application.DoEvents();
                    acquiredSem = sem.WaitOne(1000);
                    if (acquiredSem == true)
                    {
                        break;
                    }
                }
                VALNEVIOUtil.PRB_close(this);
            }

            if (acquiredSem)
            {
                try
                {
                    VALNEVIOUtil.OpenSerialConn(frmRedundancy.BR,frmRedundancy.CommPort, frmRedundancy.PortFormat);
                }
                catch (Exception ) { }
                if(VALNEVIOUtil.myPort != null && VALNEVIOUtil.myPort.IsOpen)
                {
                    VALNEVIOUtil.PRB_show(this);
                    // The progress range is one step per poll command.
                    VALNEVIOUtil.PRB_set(device.EventsAlarmsPoll.Length);

                    foreach (string poll_cmd in device.EventsAlarmsPoll)
                    {
                        switch (poll_cmd)
                        {
                            // This case casts device to KST2000, so a poll list containing CLSF_
                            // is valid only for that model; any other device type throws
                            // InvalidCastException here.
                            case "CLSF_":
                                KST2000 kst = (KST2000)device;
                                kst.event_txt = "";
                               // For each event_list entry, Value numbered requests are sent,
                               // indexed from 0. For example, ("CES", 3) sends CSF_0, CSF_1 and
                               // CSF_2, ("AGS", 2) sends ASF_0 and ASF_1, and any other key K
                               // sends KF_0 onward.
                               foreach(KeyValuePair<string,int> pair in kst.event_list)
                                {
                                    for (int i = 0; i < pair.Value; i++)
                                    {
                                        string cmd_send;
                                        if (pair.Key == "CES") cmd_send = "CSF_" + i;
                                        else if (pair.Key == "AGS") cmd_send = "ASF_" + i;
                                        else cmd_send = pair.Key + "F_" + i;
                                        
                                        strResponse = VALNEVIOUtil.SendSerialData(cmd_send, deviceAddress);
                                        decodeResponse = VALNEVIOUtil.DecodeResponse(cmd_send, strResponse, deviceAddress);
                                        // The raw reply, not the decoded one, is kept when the
                                        // decoded text contains FLT and no Error. The first
                                        // replace turns CR LF into NewLine plus LF and a bare CR
                                        // into NewLine. The second replace collapses NewLine plus
                                        // LF back to one NewLine, so both endings become a single
                                        // NewLine.
                                        if (decodeResponse.IndexOf("FLT") >= 0 && decodeResponse.IndexOf("Error") < 0)
                                        {
                                            strResponse = strResponse.Replace("\r", VALNEVIOUtil.NewLine);
                                            strResponse = strResponse.Replace(VALNEVIOUtil.NewLine + "\n", VALNEVIOUtil.NewLine);
                                            kst.event_txt += strResponse + VALNEVIOUtil.NewLine;
                                        }
                                    }
                                }
                                // All collected fault text is stored as one CLSF_ entry with no
                                // status colour. If no reply matched, the entry is an empty
                                // string.
                                kst.SetEventAlarm("CLSF_", kst.event_txt, StatusColor.none); 
                                break;

                            // These commands are sent for their effect only; the reply is neither
                            // decoded nor stored.
                            case "IAP=":
                            case "IEP=":
                            case "IAP=1":
                            case "IEP=1":
                                strResponse = VALNEVIOUtil.SendSerialData(poll_cmd, deviceAddress);
                                break;
                            // Paging commands fetch one stored entry per request. The loop ends on
                            // a "*" reply, on a reply containing NONE (for LAA_ only), or on a
                            // reply containing Error:.
                            case "LNA?":
                            case "LAA_":
                            case "RNE?":
                                while (getNextEvent)
                                {
                                    strResponse = VALNEVIOUtil.SendSerialData(poll_cmd, deviceAddress);
                                    decodeResponse = VALNEVIOUtil.DecodeResponse(poll_cmd, strResponse, deviceAddress);
                                   if (decodeResponse == "*" 
                                       || (poll_cmd=="LAA_" && decodeResponse.IndexOf("NONE")>=0) )
                                    {
                                        // At the end, an empty history becomes "No New Events";
                                        // otherwise a trailing NewLine is added. The first three
                                        // characters name the item, so LAA_ is stored as LAA and
                                        // RNE? as RNE.
                                        getNextEvent = false;
                                        if (stAlarmsHistory == "") stAlarmsHistory = "No New Events";
                                        else stAlarmsHistory += VALNEVIOUtil.NewLine;
                                        device.EvaluateDeviceResponse(poll_cmd.Substring(0, 3), stAlarmsHistory);
                                    }
                                    else if (decodeResponse.IndexOf("Error:") <= -1 && decodeResponse != "*")
                                    {
                                        // A normal entry has its zero-padded lines dropped by
                                        // removeZeros and is appended followed by NewLine.
                                        getNextEvent = true;
                                        decodeResponse = removeZeros(decodeResponse);
                                        stAlarmsHistory = stAlarmsHistory + decodeResponse + VALNEVIOUtil.NewLine;
                                    }
                                    else
                                    {
                                        // An error reply stops paging and is appended to
                                        // errorString. Nothing is evaluated for this command, so
                                        // the item keeps its previous value.
                                        getNextEvent = false;
                                        errorString += decodeResponse;
                                    }
                                }
                                break;
                            // Other commands are decoded and stored under the text before the
                            // first underscore, or else under the first three characters: ABC_5
                            // becomes ABC and NUE? becomes NUE. Commands without an underscore
                            // must therefore be at least three characters long.
                            default:
                                strResponse = VALNEVIOUtil.SendSerialData(poll_cmd, deviceAddress);
                                decodeResponse = VALNEVIOUtil.DecodeResponse(poll_cmd, strResponse, deviceAddress);
                                if (poll_cmd.IndexOf("_") >= 0)
                                    device.EvaluateDeviceResponse(poll_cmd.Remove(poll_cmd.IndexOf('_'), poll_cmd.Length - poll_cmd.IndexOf('_')), decodeResponse);
                                else device.EvaluateDeviceResponse(poll_cmd.Substring(0, 3), decodeResponse);
                                break;
                        } //switch
                    } //foreach
                    // The port is closed before drawing. The new page is created only after
                    // polling, so it shows the values just stored.
                    VALNEVIOUtil.CloseSerialConn();
                    frmDetailed1 = new frmDetailed();
                    VALNEVIOUtil.PRB_close(this);
                    if (DrawControls("Stored Events/Alarms", device.EventsAlarmList))
                    {
                        VALNEVIOUtil.change_form(frmDetailed1);
                        frmDetailed1.Text = this.Text;
                        VALNEVIOUtil.bg.Text = this.Text;
                    }
               
                    // The menu is hidden whether or not the page was drawn; DrawControls always
                    // reports success for this page name.
                    this.Visible = false;
                }
                else
                {
                    this.Enabled = true;
                }
                sem.ReleaseMutex();
            }
            else
            {
                MessageBox.Show("COM port is busy", "VALNEVIO");
                this.Enabled = true;
            }
            sem.Close();
        }

        /// <summary>
        /// Returns to frmRedundancy, hides this menu and sets frmRedundancy's timer_red running
        /// again.
        /// </summary>
        private void btnBack_Click(object sender, EventArgs e)
        {
            VALNEVIOUtil.change_form(frmRedundancy);
            this.Hide();
            frmRedundancy.BringToFront();
            frmRedundancy.timer_red.Enabled = true;
        }

        /// <summary>
        /// Sends each command in order and stores successful replies in device. It is used both to
        /// read pages and, from btnConApply_Click, to write configuration commands. The port is
        /// closed if open, reopened on entry and closed at the end, so a connection the caller
        /// opened does not survive this call.
        /// </summary>
        private void PollItems(string[] PollItems, bool show_msg)
        {
            string resp = "", dresp="";
            // With show_msg false no progress display is shown; the timer refresh and the apply
            // path use that.
            if (show_msg)
            {
                VALNEVIOUtil.PRB_show(this);
                VALNEVIOUtil.PRB_set(PollItems.Length);
            }

         // Send command to device to ask for required data
            errorString = "";
            // Open failures are swallowed. If the port is still closed afterwards, no command is
            // sent and errorString stays empty, so the caller sees no error.
            try
            {
                if (VALNEVIOUtil.myPort != null && VALNEVIOUtil.myPort.IsOpen)
                {
                    VALNEVIOUtil.CloseSerialConn();
                }
                VALNEVIOUtil.OpenSerialConn(frmRedundancy.BR, frmRedundancy.CommPort, frmRedundancy.PortFormat);
            
            }
            catch (Exception ) { }
            if (VALNEVIOUtil.myPort != null && VALNEVIOUtil.myPort.IsOpen)
            {
                string ShortString;
                foreach (string poll_cmd in PollItems)
                {
                    resp = VALNEVIOUtil.SendSerialData(poll_cmd, deviceAddress);
                    dresp = VALNEVIOUtil.DecodeResponse(poll_cmd, resp, deviceAddress);
                    // Replies that decode to an empty string are dropped without an error entry.
                    // Successful replies are stored under the key from remove_cmd_identify, except
                    // when that key is SBO, where the full command text is passed instead.
                    if (dresp != "" && dresp.IndexOf("Error") < 0)
                    {
                        ShortString= VALNEVIOUtil.remove_cmd_identify(poll_cmd);
                        if (ShortString == "SBO")
                            device.EvaluateDeviceResponse(poll_cmd, dresp);
                        else 
                            device.EvaluateDeviceResponse(ShortString, dresp);
                    }
                    else if (dresp.IndexOf("Error") >= 0)
                        errorString += poll_cmd + "  \t" + dresp;

                }
                VALNEVIOUtil.CloseSerialConn();
            }
            if(show_msg) VALNEVIOUtil.PRB_close(this);
        }
        
        /// <summary>
        /// Adds the controls for one page to the freshly created frmDetailed1. It returns true for
        /// the five known page names and false for any other. Positions are fixed pixel values for
        /// a page about 290 pixels wide, with Back and a second button at y=280 on the pages that
        /// have no tabs.
        /// </summary>
        public bool DrawControls(string pageName, Queue listofControls)
        {
            Panel panelConfig;
            bool draw_ok = false;
            int label_height = 20;
            int label_width = 250;
            int label_top = 10;
            int label_lineheight = 13;
            switch (pageName)
            {
                // Labels are stacked in an auto-scrolling 290x270 panel above the buttons.
                // label_top grows by each label's height plus a 10-pixel gap.
                case "General Information":
                    Button btnGenBack = new Button();
                    btnGenBack.Name = "btnGenBack";
                    btnGenBack.Width = 63;
                    btnGenBack.Height = 20;
                    btnGenBack.Left = 32;
                    btnGenBack.Top = 280;
                    btnGenBack.Text = "Back";
                    btnGenBack.Click += new EventHandler(this.btnBackGeneral_Click);

                    Button btnRefresh = new Button();
                    btnRefresh.Name = "btnGenInfoRefresh";
                    btnRefresh.Width = 63;
                    btnRefresh.Height = 20;
                    btnRefresh.Left = 104;
                    btnRefresh.Top = 280;
                    btnRefresh.Text = "Refresh";
                    btnRefresh.Click += new EventHandler(this.btnRefreshGeneral_Click);

                    frmDetailed1.Controls.Add(btnGenBack);
                    frmDetailed1.Controls.Add(btnRefresh);

                    panelConfig = new Panel();
                    panelConfig.Location = new Point(0, 0);
                    panelConfig.AutoScroll = true;
                    panelConfig.Size = new System.Drawing.Size(290, 270);

                    label_height = 20;
                    label_width = 247;
                    label_top = 15;
                    foreach (VALNEVIODeviceStatus status in listofControls)
                    {
                        Label lbl = new Label();
                        lbl.Name = status.Name;
                        lbl.Width = label_width;
                        lbl.Height = label_height;
                        lbl.Left = 14;
                        lbl.Text = status.Label + ":   ";
                        lbl.Top = label_top;
                        // CID and AID are shown in Courier New, a fixed-width font.
                        if (status.Name == "CID" || status.Name == "AID")
                        {
                            try
                            {
                                lbl.Font = new System.Drawing.Font("Courier New", lbl.Font.Size);
                            }
                            catch (Exception)
                            {
                                MessageBox.Show("Polling Finished.");
                            }

                        }

                        // CID, AID and FRW put the value on its own line, which adds one 13-pixel
                        // line to the label height.
                        if (status.Name == "CID" || status.Name == "AID" || status.Name == "FRW")
                        {
                            lbl.Height += label_lineheight;
                            lbl.Text += "\r\n";
                        }

                        // Multi-line values get 13 pixels per extra line and are shown as given.
                        // Single-line values over 24 characters are broken after character 24. For
                        // example, a 30-character value becomes 24 characters, CR LF, then 6; the
                        // label grows from 20 to 33 pixels, so the next label starts 43 pixels
                        // lower.
                        if (status.NumOfLines > 1)
                        {
                            lbl.Height += label_lineheight * (status.NumOfLines - 1);
                            lbl.Text += status.Value;
                        }
                        else
                        {
                            if (status.Value.Length > 24)
                            {
                                lbl.Text += status.Value.Substring(0, 24) + "\r\n" + status.Value.Substring(24);
                                lbl.Height += label_lineheight;
                            }
                            else lbl.Text += status.Value;
                        }

                        label_top += lbl.Height + 10;
                        panelConfig.Controls.Add(lbl);
                    }
                    frmDetailed1.Controls.Add(panelConfig);
                    draw_ok = true;
                   break;

                // One tab is made per entry in device.ConfigTabPages, each filled by
                // addConfigControlsOnTP. The tab control is named TabControl1, the name that the
                // refresh, apply and tab-restoring code search for.
                case "Configuration":
                    #region "Configuration"
                    TabControl tabControl1 = new TabControl();
                    tabControl1.Name = "TabControl1";
                    tabControl1.Dock = DockStyle.Fill;
                    foreach (string page in device.ConfigTabPages)
                    {
                        TabPage tabPage1 = new TabPage();
                        tabPage1.Name = "tabP" + page;
                        tabPage1.Text = page;
                        tabControl1.TabPages.Add(addConfigControlsOnTP(tabPage1, listofControls));
                    }
                    frmDetailed1.Controls.Add(tabControl1);
                    draw_ok = true;
                    // END CONFIGURATION
                    #endregion
                    break;

                // Same tab layout for status items, filled by addStatusControlsOnTP.
                // DrawControls_refresh later replaces this TabControl1 in place.
                case "Monitored Status":
                    #region "Monitored Status"
                    TabControl tabControl2 = new TabControl();
                    tabControl2.Name = "TabControl1";
                    tabControl2.Dock = DockStyle.Fill;
                    foreach (string page in device.StatusTabPages)
                    {
                        TabPage tabPage1 = new TabPage();
                        tabPage1.Name = "tabP" + page;
                        tabPage1.Text = page;
                        tabControl2.TabPages.Add(addStatusControlsOnTP(tabPage1, listofControls));
                    }
                    frmDetailed1.Controls.Add(tabControl2);
                    draw_ok = true;
                    break;
                    // END MONITORED STATUS
                    #endregion
                case "Stored Events/Alarms":
                    // Each status Label must hold a comma: the text before it labels the row and
                    // the text after it becomes the row's button caption, so a Label without a
                    // comma throws at tokens[1]. Rows are 25 pixels apart and are added straight
                    // onto frmDetailed1, not into a panel.
                    Button btnEventsBack = new Button();
                    btnEventsBack.Name = "btnEventsBack";
                    btnEventsBack.Width = 63;
                    btnEventsBack.Height = 20;
                    btnEventsBack.Left = 32;
                    btnEventsBack.Top = 280;
                    btnEventsBack.Text = "Back";
                    btnEventsBack.Click += new EventHandler(this.btnBackGeneral_Click);

                    Button btnEventsSave = new Button();
                    btnEventsSave.Name = "btnEventsSave";
                    btnEventsSave.Width = 100;
                    btnEventsSave.Height = 20;
                    btnEventsSave.Left = 104;
                    btnEventsSave.Top = 280;
                    btnEventsSave.Text = "Save Events";
                    btnEventsSave.Click += new EventHandler(this.btnEventSave_Click);

                    frmDetailed1.Controls.Add(btnEventsBack);
                    frmDetailed1.Controls.Add(btnEventsSave);
                    label_height = 20;
                    label_width = 184;
                    label_top = 15;
                    foreach (VALNEVIODeviceStatus status in listofControls)
                    {
                        string[] tokens = status.Label.Split(",".ToCharArray());
                        Label lbl = new Label();
                        lbl.Name = "lbl" + status.Name;
                        lbl.Width = label_width;
                        lbl.Height = label_height;
                        lbl.Left = 15;
                        lbl.Top = label_top;
                        lbl.Text = tokens[0] + ":";
                        Button btn = new Button();
                        // Buttons are named btn plus the item name. btn_Click strips that prefix
                        // to get the command, then finds the matching lbl or txt control among the
                        // button's siblings on this form.
                        btn.Name = "btn" + status.Name;
                        btn.Width = 54;
                        btn.Height = label_height;
                        btn.Left = 208;
                        btn.Top = label_top - 3;
                        btn.Text = tokens[1];
                        btn.Click += new EventHandler(this.btn_Click);
                        label_top += 25;

                        frmDetailed1.Controls.Add(lbl);
                        frmDetailed1.Controls.Add(btn);
                        // Count items show their value inline only when it is shorter than five
                        // characters.
                        switch (status.Name)
                        {
                            case "TNA":
                            case "TSA_":
                            case "NUE":
                                if (status.Value.Length < 5) lbl.Text = lbl.Text + "    " + status.Value;
                                break;
                            case "LNA":
                            case "LAA":
                            case "CLSF_":
                            case "RNE":
                                // Text items get a read-only box that starts just below the
                                // current row and reaches y=265. For example, after two rows
                                // label_top is 65, so the box sits at y=70 with a height of 200.
                                // These boxes are what btnEventSave_Click writes to file.
                                TextBox txt = new TextBox();
                                txt.Name = "txt" + status.Name;
                                txt.Width = 247;
                                txt.Height = 265 - label_top;
                                txt.Multiline = true;
                                txt.Left = 15;
                                txt.Top = label_top + 5;
                                txt.Text = status.Value;
                                txt.ReadOnly = true;
                                txt.ScrollBars = ScrollBars.Vertical;
                                frmDetailed1.Controls.Add(txt);
                                break;
                        }

                    }
                    draw_ok = true;
                    break;

                // The statistics page uses the same row layout as the events page, with a Save
                // Statistics button. NUS shows short values inline, and RNS gets a non-wrapping,
                // fixed-width box with both scroll bars.
                case "Stored Statistics":
                    Button btnStatBack = new Button();
                    btnStatBack.Name = "btnStatBack";
                    btnStatBack.Width = 63;
                    btnStatBack.Height = 20;
                    btnStatBack.Left = 32;
                    btnStatBack.Top = 280;
                    btnStatBack.Text = "Back";
                    btnStatBack.Click += new EventHandler(this.btnBackGeneral_Click);

                    Button btnStatSave = new Button();
                    btnStatSave.Name = "btnStatSave";
                    btnStatSave.Width = 100;
                    btnStatSave.Height = 20;
                    btnStatSave.Left = 104;
                    btnStatSave.Top = 280;
                    btnStatSave.Text = "Save Statistics";
                    btnStatSave.Click += new EventHandler(this.btnStatSave_Click);

                    frmDetailed1.Controls.Add(btnStatBack);
                    frmDetailed1.Controls.Add(btnStatSave);
                    label_height = 20;
                    label_width = 184;
                    label_top = 15;
                    foreach (VALNEVIODeviceStatus status in listofControls)
                    {
                        string[] tokens = status.Label.Split(",".ToCharArray());
                        Label lbl = new Label();
                        lbl.Name = "lbl" + status.Name;
                        lbl.Width = label_width;
                        lbl.Height = label_height;
                        lbl.Left = 15;
                        lbl.Top = label_top;
                        lbl.Text = tokens[0] + ":";
                        Button btn = new Button();
                        btn.Name = "btn" + status.Name;
                        btn.Width = 54;
                        btn.Height = label_height;
                        btn.Left = 208;
                        btn.Top = label_top - 3;
                        btn.Text = tokens[1];
                        btn.Click += new EventHandler(this.btn_Click);
                        label_top += 25;

                        frmDetailed1.Controls.Add(lbl);
                        frmDetailed1.Controls.Add(btn);
                        switch (status.Name)
                        {
                            case "NUS":
                                if (status.Value.Length < 5) lbl.Text = lbl.Text + "    " + status.Value;
                                break;

                            case "RNS":
                                TextBox txt = new TextBox();
                                txt.Name = "txt" + status.Name;
                                txt.Width = 247;
                                txt.Height = 265 - label_top;
                                txt.Multiline = true;
                                txt.Left = 15;
                                txt.Top = label_top + 5;
                                txt.Text = status.Value;
                                txt.ReadOnly = true;
                                txt.ScrollBars = ScrollBars.Both;
                                txt.WordWrap = false;
                                try { txt.Font = new System.Drawing.Font("Courier New", txt.Font.Size); }
                                catch (Exception)
                                {
                                    MessageBox.Show("Polling Finished.");
                                }

                                frmDetailed1.Controls.Add(txt);
                                break;
                        }

                    }
                    draw_ok = true;
                    break;
            }

            return draw_ok;
        }

        /// <summary>
        /// Rebuilds the Monitored Status tab control on the existing frmDetailed1 while keeping the
        /// selected tab and each panel's scroll position. Any other page name returns false and
        /// changes nothing.
        /// </summary>
        public bool DrawControls_refresh(string pageName, Queue listofControls)
        {
            bool draw_ok=false;
            int tabnumber=0;
            // One saved scroll offset per status tab, filled in StatusTabPages order.
            int[] scroll_x = new int[10];
            int[] scroll_y = new int[10];

            switch (pageName)
            {
                case "Monitored Status":
                    #region "Refresh Monitored Status"
                    // The selected tab index is read before the old tab control is disposed.
                    foreach(Control cc in frmDetailed1.Controls)
                    {
                        if(cc.Name=="TabControl1")
                        {
                            TabControl tc1 = (TabControl)cc;
                            tabnumber=tc1.SelectedIndex;
                            break;
                        }
                    }

                    int count = 0;
                    foreach (string page in device.StatusTabPages)
                    { 
                        string tabname = page;
                        string panelname = "pnl" + tabname;
                        // Each tab's panel is found by "pnl" plus the tab text, the name
                        // addStatusControlsOnTP gave it. When zero or several matches are found,
                        // error1 is shown and that tab is skipped, so count advances only on a
                        // single match.
                        Control[] c_retrieve_list=frmDetailed1.Controls.Find(panelname,true);
                        if (c_retrieve_list.Length != 1)
                            MessageBox.Show("error1");
                        else
                        {
                            Panel panelConfig=(Panel)c_retrieve_list[0];
                            // AutoScrollPosition reads back as negative offsets but is set with
                            // positive ones, hence Math.Abs.
                            scroll_x[count] = Math.Abs(panelConfig.AutoScrollPosition.X);
                            scroll_y[count] = Math.Abs(panelConfig.AutoScrollPosition.Y);
                            count++;
                        }
                    }
                    //remove tab control 1
                    foreach(Control cc in frmDetailed1.Controls)
                    {
                        if(cc.Name=="TabControl1")
                        {
                            // Disposing the old tab control removes it from the form's Controls,
                            // so the loop breaks at once because the collection has changed.
                            cc.Dispose();
                            break;
                        }
                    }
                    TabControl tabControl1 = new TabControl();
                    tabControl1.Name = "TabControl1";
                    tabControl1.Dock = DockStyle.Fill;
                    foreach (string page in device.StatusTabPages)
                    {
                        string tabname = page;
                        TabPage tabPage1 = new TabPage();
                        tabPage1.Name = "tabP" + tabname;
                        tabPage1.Text = tabname;
                        // If a tab page with this name is still present on the form, "not empty"
                        // is shown; the new page is added regardless.
                        Control[] c_del_list = frmDetailed1.Controls.Find(tabPage1.Name, true);
                        if (c_del_list.Length > 0)
                        {
                            MessageBox.Show("not empty");
                        }
                        tabControl1.TabPages.Add(addStatusControlsOnTP(tabPage1, listofControls));
                    }
                    frmDetailed1.Controls.Add(tabControl1);

                    //recover the selected index

                    foreach (Control cc in frmDetailed1.Controls)
                    {
                        if (cc.Name == "TabControl1")
                        {
                            TabControl tc1 = (TabControl)cc;
                            tc1.SelectedIndex = tabnumber;
                            break;
                        }
                    }

                    // DoEvents lets the new tab control handle pending messages before the saved
                    // scroll positions are applied.
                    Application.DoEvents();
                    count = 0;
                    foreach (string page in device.StatusTabPages)
                    {
                        string tabname = page;
                        string panelname = "pnl" + tabname;
                        Control[] c_retrieve_list = frmDetailed1.Controls.Find(panelname, true);
                        if (c_retrieve_list.Length != 1)
                            MessageBox.Show("error2");
                        else
                        {
                            Panel panelConfig = (Panel)c_retrieve_list[0];
                            // Positions are reapplied in the order they were saved, so they pair
                            // correctly as long as the same panels are found both times.
                            panelConfig.AutoScrollPosition
                      = new Point(scroll_x[count], scroll_y[count]);
                            count++;
                        }

                    }
                    draw_ok = true;
                    break;
                    #endregion

            }

            return draw_ok;
        }

        /// <summary>
        /// Drops lines that start with nine zeros from a CR-separated reply, always keeping the
        /// first line. For example, "A\r000000000x\rB" becomes "A\rB". Only CR splits the text, so
        /// a line that follows CR LF starts with LF and is kept. A reply with no run of nine zeros
        /// is returned unchanged.
        /// </summary>
        private string removeZeros(string decodeResponse)
        {
            if (decodeResponse.Contains("000000000"))
            {
                string initial = decodeResponse;
                string[] doublenewlinesplit;
                doublenewlinesplit = initial.Split('\r');
                decodeResponse = doublenewlinesplit[0];
                for (int i = 1; i < doublenewlinesplit.Length; i++)
                {
                    if (!doublenewlinesplit[i].StartsWith("000000000"))
                        decodeResponse = decodeResponse
                            + "\r"
                            + doublenewlinesplit[i];
                }
                return decodeResponse;
            }
            else
                return decodeResponse;
        }

        /// <summary>
        /// Re-reads or triggers one item named by the clicked button, then updates that item's
        /// label or text box in place. It serves the per-row buttons on the events and statistics
        /// pages and the Button-type configuration entries.
        /// </summary>
        public void btn_Click(object sender, EventArgs e)
        {
            Button btnSender = (Button)sender;
            string Response;
            string decodeResponse;
            string status = "";
            bool getNextEvent = true;
            // The detail page is disabled while this runs and re-enabled at the end on every path.
            frmDetailed1.Enabled = false;
            string command;

            string semName = "VALNEVIO_" + frmRedundancy.CommPort;
            bool acquiredSem = false;
            System.Threading.Mutex sem = new System.Threading.Mutex(true, semName, out acquiredSem);
            if (acquiredSem == false)
            {
                VALNEVIOUtil.PRB_show(this);
                VALNEVIOUtil.PRB_set(10);
                VALNEVIOUtil.PRB.lblDisplay.Text = "Another VALNEVIO is using the COM port. Please Wait ...";
                for (int delay = 10; delay > 1; delay--)
                {
                    VALNEVIOUtil.PRB_increase();
                    Application.DoEvents();
                    acquiredSem = sem.WaitOne(1000);
                    if (acquiredSem == true)
                    {
                        break;
                    }
                }
                VALNEVIOUtil.PRB_close(this);
            }

            if (acquiredSem)
            {
                VALNEVIOUtil.PRB_show(frmDetailed1);
                try
                {
                    VALNEVIOUtil.OpenSerialConn(frmRedundancy.BR, frmRedundancy.CommPort, frmRedundancy.PortFormat);
                }
                catch (Exception ) { }

                // Row buttons are named btn plus the item, so btnTNA gives TNA. Configuration
                // buttons carry the bare config name, which is used as is.
                if (btnSender.Name.IndexOf("btn") >= 0)
                    command = btnSender.Name.Substring(3);
                else
                    command = btnSender.Name;

                if (VALNEVIOUtil.myPort != null && VALNEVIOUtil.myPort.IsOpen)
                {
                    switch (command)
                    {
                        // Single queries send the item name plus ? and store the reply under the
                        // name.
                        case "TNA":
                        case "NUE":
                        case "NUS":
                            Response = VALNEVIOUtil.SendSerialData(command + "?", deviceAddress);
                            decodeResponse = VALNEVIOUtil.DecodeResponse(command + "?", Response, deviceAddress);
                            device.EvaluateDeviceResponse(command, decodeResponse);
                            break;
                        // A setup command is sent before paging: RNE sends IEP=, RNS sends ISP=,
                        // and LNA sends IAP= unless the Tag contains LPOD, in which case it sends
                        // IEP=. Paging then repeats NAME? until a "*" reply, joining entries with
                        // CR LF after removeZeros. An error reply stops the loop without storing
                        // anything, so the item keeps its earlier value.
                        case "LNA":
                        case "RNE":
                        case "RNS":
                            if (command == "RNE") Response = VALNEVIOUtil.SendSerialData("IEP=", deviceAddress);
                            else if (command == "RNS") Response = VALNEVIOUtil.SendSerialData("ISP=", deviceAddress);
                            else if (this.Tag.ToString().IndexOf("LPOD") < 0)
                                Response = VALNEVIOUtil.SendSerialData("IAP=", deviceAddress);
                            else Response = VALNEVIOUtil.SendSerialData("IEP=", deviceAddress);
                            while (getNextEvent)
                            {
                                Response = VALNEVIOUtil.SendSerialData(command + "?", deviceAddress);
                                decodeResponse = VALNEVIOUtil.DecodeResponse(command + "?", Response, deviceAddress);
                                if (decodeResponse == "*")
                                {
                                    getNextEvent = false;
                                    device.EvaluateDeviceResponse(command, status);
                                }
                                else if (decodeResponse.IndexOf("Error:") < 0)
                                {
                                    getNextEvent = true;
                                    decodeResponse = removeZeros(decodeResponse);
                                    status = status + decodeResponse + "\r\n";
                                }
                                else getNextEvent = false;
                            }
                            break;
                        // LAA pages with LAA_ and ends on a reply containing NONE. The do-while
                        // always sends at least one request.
                        case "LAA":
                            do
                            {
                                Response = VALNEVIOUtil.SendSerialData("LAA_", deviceAddress);
                                decodeResponse = VALNEVIOUtil.DecodeResponse("LAA_", Response, deviceAddress);
                                if (decodeResponse.IndexOf("NONE") >= 0)
                                {
                                    getNextEvent = false;
                                    device.EvaluateDeviceResponse("LAA", status);
                                }
                                else if (decodeResponse.IndexOf("Error:") < 0)
                                {
                                    getNextEvent = true;
                                    status = status + decodeResponse + "\r\n";
                                }
                                else getNextEvent = false;
                            } while (getNextEvent);
                            break;

                        // Other names are configuration actions. A name containing = or _ is sent
                        // as is and stored under the text before the underscore, or, when there is
                        // none, before the equals sign, so ABC=1 is stored as ABC. Any other name
                        // is sent with = appended and stored under the name.
                        default:
                            //check config items

                            bool no_need_prefix = (command.IndexOf("=") >= 0);
                            if (command.IndexOf("_") >= 0)
                                no_need_prefix = true;
                            if (no_need_prefix)
                            {
                                Response = VALNEVIOUtil.SendSerialData(command, deviceAddress);
                                decodeResponse = VALNEVIOUtil.DecodeResponse(command, Response, deviceAddress);
                                if(command.IndexOf("_")>=0)
                                    device.EvaluateDeviceResponse(command.Remove(command.IndexOf('_'), command.Length - command.IndexOf('_')), decodeResponse);
                                else
                                    device.EvaluateDeviceResponse(command.Remove(command.IndexOf('='), command.Length - command.IndexOf('=')), decodeResponse);
                            }
                            else
                            {
                                Response = VALNEVIOUtil.SendSerialData(command + "=", deviceAddress);
                                decodeResponse = VALNEVIOUtil.DecodeResponse(command + "=", Response, deviceAddress);
                                device.EvaluateDeviceResponse(command, decodeResponse);
                            }
                           
                            break;
                    }
                    VALNEVIOUtil.CloseSerialConn();
                }

                // update event
                VALNEVIODeviceStatus ctl;
                // RNS and NUS are read from the statistics items and the rest from the event
                // items. For configuration commands ctl is fetched but never read, because no case
                // below matches them. This step also runs when the port could not be opened, and
                // then shows the values already stored.
                if (command == "RNS" || command == "NUS")
                    ctl = device.GetStat(command);
                else
                    ctl = device.GetEventAlarm(command);
                // The controls to update are searched among the button's siblings; for the events
                // and statistics pages that is frmDetailed1 itself.
                foreach (Control c in btnSender.Parent.Controls)
                {
                    switch (command)
                    {
                        case "TNA":
                        case "TSA_":
                            if (c.Name == "lbl" + command)
                            {
                                // The label keeps its text up to the first colon and gets the new
                                // value only when that value is shorter than five characters.
                                if (ctl.Value.Length < 5)
                                    c.Text = c.Text.Split(":".ToCharArray())[0] + ":    " + ctl.Value;
                            }
                            break;
                        case "NUE":
                        case "NUS":
                            break;
                        case "LNA":
                        case "RNE":
                        case "LAA":
                            if (c.Name == "txt" + command)
                            {
                                // An empty stored value shows a placeholder message instead of a
                                // blank box.
                                if (ctl.Value != "")
                                {
                                    c.Text = ctl.Value;
                                }
                                else
                                    c.Text = "No New Events";
                            }
                            break;
                        case "RNS":
                            if (c.Name == "txt" + command)
                            {
                                if (ctl.Value != "")
                                {
                                    c.Text = ctl.Value;
                                }
                                else
                                    c.Text = "No New Statistics";
                            }
                            break;
                      
                    }
                }
                VALNEVIOUtil.PRB_close(frmDetailed1);
                // CLC rebuilds the whole configuration page while this method still holds the
                // mutex, since refresh_config takes no lock of its own.
                if (command == "CLC")
                    refresh_config();
                sem.ReleaseMutex();
            }
            else
            {
                MessageBox.Show("COM port is busy", "VALNEVIO");
                this.Enabled = true;
            }
            sem.Close();
            frmDetailed1.Enabled = true;
            frmDetailed1.Focus();
        }

        /// <summary>
        /// Fills one configuration tab with Back, Refresh and Apply buttons at y=260 and a
        /// 250-pixel auto-scrolling panel. The panel holds a label and an input for each config
        /// item that belongs to this tab. Inputs are named by config.Name, which btnConApply_Click
        /// uses to look the item up again.
        /// </summary>
        private TabPage addConfigControlsOnTP(TabPage tabPage, Queue listOfControls)
        {
            int ctrl_height = 20;
            int ctrl_top = 5;

            Button btnConBack = new Button();
            btnConBack.Name = "btnConBack";
            btnConBack.Width = 63;
            btnConBack.Height = ctrl_height;
            btnConBack.Left = 32;
            btnConBack.Top = 260;
            btnConBack.Text = "Back";
            btnConBack.Click += new EventHandler(this.btnBackGeneral_Click);

            Button btnRefresh = new Button();
            btnRefresh.Name = "btnConRefresh";
            btnRefresh.Width = 63;
            btnRefresh.Height = ctrl_height;
            btnRefresh.Left = 104;
            btnRefresh.Top = 260;
            btnRefresh.Text = "Refresh";
            btnRefresh.Click += new EventHandler(this.btnRefreshGeneral_Click);

            Button btnApply = new Button();
            btnApply.Name = "btnConApply";
            btnApply.Width = 63;
            btnApply.Height = ctrl_height;
            btnApply.Left = 176;
            btnApply.Top = 260;
            btnApply.Text = "Apply";
            btnApply.Click += new EventHandler(this.btnConApply_Click);

            tabPage.Controls.Add(btnConBack);
            tabPage.Controls.Add(btnRefresh);
            tabPage.Controls.Add(btnApply);

            Panel panelConfig = new Panel();
            // btnConApply_Click finds this panel as the first Panel on the tab, not by its name.
            panelConfig.Name = "pnl" + tabPage.Text;
            panelConfig.Dock = DockStyle.Top;
            panelConfig.Height = 250;
            panelConfig.AutoScroll = true;
            foreach (VALNEVIODeviceConfig config in listOfControls)
            {
                // config.TabPage is an index into device.ConfigTabPages, and an item is drawn on
                // the tab whose text equals the name at that index.
                if (device.ConfigTabPages[config.TabPage] == tabPage.Text)
                {
                    Control control = new Control();
                    Label label = new Label();
                    label.Name = "lbl" + config.Name;
                    label.Text = config.Label;
                    label.Top = ctrl_top + 3;
                    label.Left = 5;
                    label.Width = 120;
                    label.Height = ctrl_height;
                    switch (config.Selection)
                    {
                        // Button items need a comma in Label: the left part labels the row and the
                        // right part is the caption. Clicks go to btn_Click with the config name
                        // as the command.
                        case SelectionType.Button:
                            string[] buttonLabel = config.Label.Split(",".ToCharArray());
                            Button button = new Button();
                            label.Text = buttonLabel[0];
                            button.Text = buttonLabel[1];
                            button.Click += new EventHandler(this.btn_Click);
                            control = button;
                            break;
                        // ValidationData is split on |, and its first part is a comma list of
                        // choices. Value holds the selected index as text: an empty Value leaves
                        // nothing selected, and a non-numeric or out-of-range Value is dropped by
                        // the catch.
                        case SelectionType.ComboBox:
                            ComboBox combo = new ComboBox();
                            string[] combotokens = config.ValidationData.Split("|".ToCharArray());
                            string[] combofields = combotokens[0].Split(",".ToCharArray());
                            combo.DropDownStyle = ComboBoxStyle.DropDownList;
                            if (combofields.Length > 0)
                            {
                                foreach (string item in combofields)
                                    combo.Items.Add(item);
                            }
                            try
                            {
                                if (config.Value != "")
                                    combo.SelectedIndex = Convert.ToInt32(config.Value);
                            }
                            catch (Exception) { }
                            control = combo;
                            break;
                        // Same as ComboBox, but with the Simple style, whose list is always
                        // visible and whose text can be typed into.
                        case SelectionType.ComboBoxSimple:
                            ComboBox combo2 = new ComboBox();
                            string[] combotokens2 = config.ValidationData.Split("|".ToCharArray());
                            string[] combofields2 = combotokens2[0].Split(",".ToCharArray());
                            combo2.DropDownStyle = ComboBoxStyle.Simple;
                            if (combofields2.Length > 0)
                            {
                                foreach (string item in combofields2)
                                    combo2.Items.Add(item);
                            }
                            try
                            {
                                if (config.Value != "")
                                    combo2.SelectedIndex = Convert.ToInt32(config.Value);
                            }
                            catch (Exception) { }
                            control = combo2;
                            break;
                        // A SendFormat containing TEXT carries the length after a comma: TEXT,16
                        // gives a MaxLength of 16, and TEXTU also forces upper case. Any other
                        // SendFormat limits input to its own length, so a six-character format
                        // allows six characters.
                        case SelectionType.Text:
                            TextBox text = new TextBox();
                            text.Text = config.Value;
                            if (config.SendFormat.IndexOf("TEXT") >= 0)
                            {
                                string[] textlen = config.SendFormat.Split(",".ToCharArray());
                                text.MaxLength = Convert.ToInt32(textlen[1]);

                                if (config.SendFormat.IndexOf("TEXTU") >= 0)
                                    text.CharacterCasing = CharacterCasing.Upper;
                            }
                            else text.MaxLength = config.SendFormat.Length;

                            control = text;
                            break;
                    }
                    // AID and CID get a full-width input on its own line below the label. For
                    // example, with ctrl_top at 5 the label moves to 30, the input sits at 50 with
                    // a width of 255, and the next item starts at 75. Other items place a
                    // 120-pixel input beside the label at x=127 and advance 25 pixels.
                    if (config.Name == "AID" || config.Name == "CID")
                    {
                        control.Left = label.Left + 2;
                        control.Width = (262 - control.Left);
                        label.Top = ctrl_top + 25;
                        ctrl_top = label.Top + ctrl_height;
                        control.Top = ctrl_top;
                        ctrl_top = ctrl_top + ctrl_height + 5;
                    }
                    else
                    {
                        control.Width = 120;
                        control.Left = label.Left + label.Width + 2;
                        control.Top = ctrl_top;
                        ctrl_top = ctrl_top + ctrl_height + 5;
                    }
                    control.Name = config.Name;
                    control.Height = ctrl_height;
                    // Read-only items are disabled, drawn black on white and skipped by Tab.
                    // btnConApply_Click also skips read-only text inputs.
                    if (config.ConfReadOnly)
                    {
                        control.Enabled = false;
                        control.BackColor = Color.White;
                        control.ForeColor = Color.Black;
                        control.TabStop = false;
                    }
                    panelConfig.Controls.Add(label);

                    panelConfig.Controls.Add(control);
                }
            }

            tabPage.Controls.Add(panelConfig);
            return tabPage;
        }

        /// <summary>
        /// Fills one status tab with Back and Refresh buttons and a panel of status lines. An item
        /// with a draw_handler draws itself and returns the next top position. Otherwise a
        /// 200-pixel label shows the label and value in the item's status colour.
        /// </summary>
        private TabPage addStatusControlsOnTP(TabPage tabPage, Queue listOfControls)
        {
            int ctrl_height=20;
            int ctrl_top=5;

            Button btnStatusBack = new Button();
            btnStatusBack.Name = "btnStatusBack";
            btnStatusBack.Width = 63;
            btnStatusBack.Height = ctrl_height;
            btnStatusBack.Left = 32;
            btnStatusBack.Top = 260;
            btnStatusBack.Text = "Back";
            btnStatusBack.Click += new EventHandler(this.btnBackGeneral_Click);

            Button btnRefresh = new Button();
            btnRefresh.Name = "btnStatusRefresh";
            btnRefresh.Width = 63;
            btnRefresh.Height = ctrl_height;
            btnRefresh.Left = 104;
            btnRefresh.Top = 260;
            btnRefresh.Text = "Refresh";
            btnRefresh.Click += new EventHandler(this.btnRefreshGeneral_Click);

            Panel panelConfig = new Panel();
            panelConfig.Name = "pnl" + tabPage.Text;
            panelConfig.Dock = DockStyle.Top;
            panelConfig.Height = 250;
            panelConfig.AutoScroll = true;

            tabPage.Controls.Add(btnStatusBack);
            tabPage.Controls.Add(btnRefresh);
            foreach (VALNEVIODeviceStatus status in listOfControls)
            {
                // status.TabPage indexes device.StatusTabPages and is matched against this tab's
                // text.
                if (device.StatusTabPages[status.TabPage] == tabPage.Text)
                {
                    if (status.draw_handler != null)
                    {
                        ctrl_top = status.draw_handler(panelConfig, status, ctrl_top, ctrl_height);
                    }
                    else
                    {
                        Label label = new Label();
                        label.Name = status.Name;
                        label.Text = status.Label + ":    " + status.Value;
                        label.Top = ctrl_top;
                        label.Left = 5;
                        label.Width = 200;
                        label.Height = ctrl_height;
                        ctrl_top = ctrl_top + ctrl_height + 5;
                        PaintStatusColor(status.Color, label);
                        panelConfig.Controls.Add(label);
                    }
                }
            }

            tabPage.Controls.Add(panelConfig);
            return tabPage;
        }

        /// <summary>
        /// Maps a status colour to the label's text colour, with blue shown as Aqua. none, or any
        /// value not listed, leaves the current colour unchanged. Being static, it needs no form
        /// instance.
        /// </summary>
        public static void PaintStatusColor(StatusColor color1, Label lbl)
        {
            switch (color1)
            {
                case StatusColor.blue:
                    lbl.ForeColor = System.Drawing.Color.Aqua;
                    break;
                case StatusColor.green:
                    lbl.ForeColor = System.Drawing.Color.Green;
                    break;
                case StatusColor.red:
                    lbl.ForeColor = System.Drawing.Color.Red;
                    break;
                case StatusColor.white:
                    lbl.ForeColor = System.Drawing.Color.White;
                    break;
                case StatusColor.yellow:
                    lbl.ForeColor = System.Drawing.Color.Yellow;
                    break;
                default:
                    break;
            }
        }

        /// <summary>
        /// Writes the text of each events text box on frmDetailed1 to a chosen .txt file, suggested
        /// as RFEvent, with one WriteLine per box in control order. Cancelling writes nothing. Any
        /// exception is shown with its stack trace. The finally block closes the writer if one was
        /// created; a second Close on a StreamWriter has no effect.
        /// </summary>
        private void btnEventSave_Click(object sender, EventArgs e)
        {
            StreamWriter fs = null;
            SaveFileDialog sd = new SaveFileDialog();

            try
            {
                sd.FileName = "RFEvent";

                sd.Filter = "Text Format (*.txt)|*.txt";

                if (sd.ShowDialog() == DialogResult.OK)
                {
                    fs = new StreamWriter(sd.FileName);
                    foreach (Control c in frmDetailed1.Controls)
                    {
                        if (c.Name == "txtLNA"
                            || c.Name == "txtLAA"
                            || c.Name == "txtCLSF_"
                            || c.Name == "txtRNE"
                            )
                            fs.WriteLine(c.Text);
                    }

                    fs.Close();
                }
            }
            catch (Exception exx)
            {
                MessageBox.Show(exx.StackTrace + "\n" + exx.Message, "Device Info");
            }
            finally
            {
                if (fs != null)
                    fs.Close();
            }

        }

        /// <summary>
        /// Same as btnEventSave_Click, but for the single RNS statistics box, with RFStat as the
        /// suggested file name.
        /// </summary>
        private void btnStatSave_Click(object sender, EventArgs e)
        {
            StreamWriter fs = null;
            SaveFileDialog sd = new SaveFileDialog();

            try
            {
                sd.FileName = "RFStat";

                sd.Filter = "Text Format (*.txt)|*.txt";

                if (sd.ShowDialog() == DialogResult.OK)
                {
                    fs = new StreamWriter(sd.FileName);
                    foreach (Control c in frmDetailed1.Controls)
                    {
                        if (c.Name == "txtRNS")
                            fs.WriteLine(c.Text);
                    }

                    fs.Close();
                }
            }
            catch (Exception exx)
            {
                MessageBox.Show(exx.StackTrace + "\n" + exx.Message, "Device Info");
            }
            finally
            {
                if (fs != null)
                    fs.Close();
            }

        }

        /// <summary>
        /// Shared Back handler for every detail page. It stops the status timer first so no tick
        /// redraws a hidden page, then re-enables and shows this menu and hides the current detail
        /// page.
        /// </summary>
        private void btnBackGeneral_Click(object sender, EventArgs e)
        {
            timer_device.Enabled = false;
            this.Enabled = true;
            VALNEVIOUtil.change_form(this);
            this.frmDetailed1.Visible = false;
            this.BringToFront();
        }

        /// <summary>
        /// Re-polls and redraws the page that owns the clicked Refresh button, chosen by the
        /// button's name. The timer is stopped for the duration and restored to its earlier state
        /// at the end, so a status tick cannot run during the rebuild.
        /// </summary>
        private void btnRefreshGeneral_Click(object sender, EventArgs e)
        {
            bool timer_enable = this.timer_device.Enabled;
            this.timer_device.Enabled = false;
            // DrawDetailPage replaces frmDetailed1, so the page being replaced is kept here in
            // order to hide it and copy its title afterwards.
            frmDetailed old_page = frmDetailed1;
            old_page.Enabled = false;
            string semName = "VALNEVIO_" + frmRedundancy.CommPort;
            bool acquiredSem = false;
            System.Threading.Mutex sem = new System.Threading.Mutex(true, semName, out acquiredSem);
            if (acquiredSem == false)
            {
                VALNEVIOUtil.PRB_show(this);
                VALNEVIOUtil.PRB_set(10);
                VALNEVIOUtil.PRB.lblDisplay.Text = "Another VALNEVIO is using the COM port. Please Wait ...";
                for (int delay = 10; delay > 1; delay--)
                {
                    VALNEVIOUtil.PRB_increase();
                    Application.DoEvents();
                    acquiredSem = sem.WaitOne(1000);
                    if (acquiredSem == true)
                    {
                        break;
                    }
                }
                VALNEVIOUtil.PRB_close(this);
            }

            if (acquiredSem)
            {
                Button refreshBtn = (Button)sender;
                int selected_tab_index=0;
                switch (refreshBtn.Name)
                {
                    case "btnGenInfoRefresh":
                        DrawDetailPage(device.GeneralInfoPoll, "General Information", device.GenInfoList);
                        break;
                    // For tabbed pages the selected tab index is read from the old page and
                    // applied to the new one after the rebuild.
                    case "btnConRefresh":
                        foreach (Control cc in frmDetailed1.Controls)
                        {
                            if (cc.Name == "TabControl1")
                            {
                                TabControl tc1 = (TabControl)cc;
                                selected_tab_index = tc1.SelectedIndex;
                                break;
                            }
                        }
                        DrawDetailPage(device.ConfigPoll, "Configuration", device.ConfigList);
                        foreach (Control cc in frmDetailed1.Controls)
                        {
                            if (cc.Name == "TabControl1")
                            {
                                TabControl tc1 = (TabControl)cc;
                                tc1.SelectedIndex = selected_tab_index;
                                break;
                            }
                        }
                        break;
                    case "btnStatusRefresh":
                        foreach (Control cc in frmDetailed1.Controls)
                        {
                            if (cc.Name == "TabControl1")
                            {
                                TabControl tc1 = (TabControl)cc;
                                selected_tab_index = tc1.SelectedIndex;
                                break;
                            }
                        }
                        DrawDetailPage(device.MonitorStatusPoll, "Monitored Status", device.StatusList);
                        foreach (Control cc in frmDetailed1.Controls)
                        {
                            if (cc.Name == "TabControl1")
                            {
                                TabControl tc1 = (TabControl)cc;
                                tc1.SelectedIndex = selected_tab_index;
                                break;
                            }
                        }
                        break;
                }
                // The old page is hidden only after the new one exists, and the new page then
                // takes the old page's title.
                old_page.Hide();
                this.frmDetailed1.Text = old_page.Text;
                VALNEVIOUtil.bg.Text = old_page.Text;
                frmDetailed1.BringToFront();
                sem.ReleaseMutex();
            }
            else
            {
                // On the busy path no replacement was made, so the old page is re-enabled.
                MessageBox.Show("COM port is busy", "VALNEVIO");
                this.Enabled = true;
                frmDetailed1.Enabled = true;
            }
            sem.Close();
            this.timer_device.Enabled = timer_enable;
        }

        /// <summary>
        /// Collects a send command for every configuration input whose value differs from the
        /// stored one. It sends them all through PollItems, reports any errors, waits one second
        /// and redraws the page from a fresh poll.
        /// </summary>
        private void btnConApply_Click(object sender, EventArgs e)
        {
            Panel panelConfig=null;
            VALNEVIODeviceConfig configCtrl;
            string ctrlData;
            string original_config_data;
            string[] FieldsSelected;
            List<string> arrayList = new List<string>();

            TabControl tabControl1 = new TabControl();
            bool found_tab = false;
            frmDetailed1.Enabled = false;

            string semName = "VALNEVIO_" + frmRedundancy.CommPort;
            bool acquiredSem = false;
            System.Threading.Mutex sem = new System.Threading.Mutex(true, semName, out acquiredSem);
            if (acquiredSem == false)
            {
                VALNEVIOUtil.PRB_show(this);
                VALNEVIOUtil.PRB_set(10);
                VALNEVIOUtil.PRB.lblDisplay.Text = "Another VALNEVIO is using the COM port. Please Wait ...";
                for (int delay = 10; delay > 1; delay--)
                {
                    VALNEVIOUtil.PRB_increase();
                    Application.DoEvents();
                    acquiredSem = sem.WaitOne(1000);
                    if (acquiredSem == true)
                    {
                        break;
                    }
                }
                VALNEVIOUtil.PRB_close(this);
            }

            if (acquiredSem)
            {
                try
                {
                    VALNEVIOUtil.OpenSerialConn(frmRedundancy.BR, frmRedundancy.CommPort, frmRedundancy.PortFormat);
                }
                catch (Exception ) { }
                if(VALNEVIOUtil.myPort != null && VALNEVIOUtil.myPort.IsOpen)
                {
                    // The tab control is found by its TabControl1 name; without it, nothing is
                    // collected.
                    foreach (Control c in frmDetailed1.Controls)
                    {
                        if (c.Name == "TabControl1")
                        {
                            tabControl1 = ((TabControl)c);
                            found_tab = true;
                            break;
                        }
                    }

                    if (found_tab)
                    {
                        foreach (TabPage tabPage1 in tabControl1.TabPages)
                        {
                            // The first Panel on each tab holds the inputs. Labels and buttons
                            // also sit in it; they fall to the default case below and add nothing.
                            foreach (Control ctrl in tabPage1.Controls)
                            {
                                if (ctrl.GetType().Name == "Panel")
                                {
                                    panelConfig = ((Panel)ctrl);
                                    break;
                                }
                            }
                            if (panelConfig != null)
                            {
                                foreach (Control ctrl in panelConfig.Controls)
                                {
                                    ctrlData = "";
                                    // Inputs are named by their config name, so GetConfig finds
                                    // the matching item.
                                    configCtrl = device.GetConfig(ctrl.Name);
                                    switch (ctrl.GetType().Name)
                                    {
                                        // Text inputs are formatted with the item's SendFormat and
                                        // compared with the stored value, which is itself
                                        // formatted when SendFormat starts with T. An unchanged or
                                        // read-only item yields no command.
                                        case "TextBox":
                                            ctrlData = device.FormatConfig(ctrl.Text, configCtrl.SendFormat);
                                            if (configCtrl.SendFormat.StartsWith("T"))
                                            {
                                                original_config_data = device.FormatConfig(configCtrl.Value, configCtrl.SendFormat);
                                            }
                                            else
                                            {
                                                original_config_data = configCtrl.Value;
                                            }
                                            if (ctrlData == original_config_data || configCtrl.ConfReadOnly) ctrlData = "";
                                            break;

                                        case "ComboBox":
                                            // Without an apply_handler, a change is detected by
                                            // comparing the selected index, as text, with Value.
                                            // SendFormat then decides what is sent. VALUE sends
                                            // the shown choice, and CODE sends the entry at the
                                            // same index in the comma list after | in
                                            // ValidationData. "0" sends the index itself, and any
                                            // other format shows a message and sends nothing.
                                            if(configCtrl.apply_handler==null)
                                            {
                                                ComboBox ctrlCombo1 = (ComboBox)ctrl;
                                                FieldsSelected = configCtrl.ValidationData.Split("|".ToCharArray());
                                                string[] codeSelected=new string[20];
                                                if (FieldsSelected.Length > 1)
                                                    codeSelected = FieldsSelected[1].Split(",".ToCharArray());
                                                // With nothing selected, no command is made.
                                                if (ctrlCombo1.SelectedIndex >= 0)
                                                {
                                                    if (Convert.ToString(ctrlCombo1.SelectedIndex) != configCtrl.Value)
                                                    {
                                                        switch (configCtrl.SendFormat)
                                                        {
                                                            case "VALUE":
                                                                ctrlData = ctrlCombo1.Text;
                                                                break;
                                                            case "CODE":
                                                                ctrlData = codeSelected[ctrlCombo1.SelectedIndex];
                                                                break;
                                                            case "0":
                                                                ctrlData = Convert.ToString(ctrlCombo1.SelectedIndex);
                                                                break;
                                                            default:
                                                                MessageBox.Show("Invalid Combo Box Selection");
                                                                break;
                                                        }
                                                    }
                                                }
                                            }
                                            else
                                            {
                                                // The apply_handler receives the selected index and
                                                // the stored value as text and returns the data to
                                                // send, or an empty string for none.
                                                ComboBox ctrlCombo1 = (ComboBox)ctrl;
                                                ctrlData=configCtrl.apply_handler(Convert.ToString(ctrlCombo1.SelectedIndex), configCtrl.Value);
                                            }
                                            break;

                                        default:
                                            break;
                                    }
                                    if (ctrlData != "")
                                    {
                                        // A SendCode that already contains = or _ is followed
                                        // directly by the data; otherwise = is inserted between
                                        // them. For example, SendCode ABC with data 2 gives ABC=2,
                                        // and SendCode ABC_ gives ABC_2.
                                        if (configCtrl.SendCode.IndexOf("=") >= 0 || configCtrl.SendCode.IndexOf("_") >= 0)
                                            ctrlData = configCtrl.SendCode + ctrlData;
                                        else
                                            ctrlData = configCtrl.SendCode + "=" + ctrlData;
                                        arrayList.Add(ctrlData);
                                    }
                                }
                            }
                        }
                    }
                    string[] apply_cmds = arrayList.ToArray();
                    if (apply_cmds.Length > 0)
                    {
                        // PollItems closes and reopens the port itself and evaluates each reply as
                        // it would a read. The one-second pause comes before refresh_config polls
                        // the configuration again and replaces frmDetailed1.
                        PollItems(apply_cmds, false);
                        if (errorString != "")
                        {
                            MessageBox.Show(errorString, "Device Info");
                        }
                        Application.DoEvents();
                        System.Threading.Thread.Sleep(1000);
                        refresh_config();
                    }
                    // After PollItems has already closed its own connection, this close follows
                    // it. With no changes to send, it closes the connection opened above.
                    VALNEVIOUtil.CloseSerialConn();
                }
                sem.ReleaseMutex();
            }
            else
            {
                MessageBox.Show("COM port is busy", "VALNEVIO");
                this.Enabled = true;
            }
            sem.Close();
            frmDetailed1.Enabled = true;
            frmDetailed1.BringToFront();
        }

        /// <summary>
        /// Re-polls the configuration and swaps in a newly drawn page, keeping the selected tab. It
        /// takes no mutex, so callers must already hold it, as btn_Click and btnConApply_Click do.
        /// </summary>
        private void refresh_config()
        {
            frmDetailed old_page = frmDetailed1;
            old_page.Enabled = false;

            int selected_tab_index = 0;
            foreach (Control cc in frmDetailed1.Controls)
            {
                if (cc.Name == "TabControl1")
                {
                    TabControl tc1 = (TabControl)cc;
                    selected_tab_index = tc1.SelectedIndex;
                    break;
                }
            }
            DrawDetailPage(device.ConfigPoll, "Configuration", device.ConfigList);
            foreach (Control cc in frmDetailed1.Controls)
            {
                if (cc.Name == "TabControl1")
                {
                    TabControl tc1 = (TabControl)cc;
                    tc1.SelectedIndex = selected_tab_index;
                    break;
                }
            }

            old_page.Hide();
            this.frmDetailed1.Text = old_page.Text;
            VALNEVIOUtil.bg.Text = old_page.Text;

            frmDetailed1.BringToFront();
        }

        /// <summary>
        /// Reads stored statistics through device.StatPoll and draws the Stored Statistics page. A
        /// device with no statistics poll list makes the link do nothing.
        /// </summary>
        private void linkStatistics_LinkClicked(object sender, LinkLabelLinkClickedEventArgs e)
        {
            if (device.StatPoll == null) return;
            this.Enabled = false;
            string Response ="";
            string decodeResponse;
            string status = "";
            bool getNextEvent = true;

            string semName = "VALNEVIO_" + frmRedundancy.CommPort;
            bool acquiredSem = false;
            System.Threading.Mutex sem = new System.Threading.Mutex(true, semName, out acquiredSem);
            if (acquiredSem == false)
            {
                VALNEVIOUtil.PRB_show(this);
                VALNEVIOUtil.PRB_set(10);
                VALNEVIOUtil.PRB.lblDisplay.Text = "Another VALNEVIO is using the COM port. Please Wait ...";
                for (int delay = 10; delay > 1; delay--)
                {
                    VALNEVIOUtil.PRB_increase();
                    Application.DoEvents();
                    acquiredSem = sem.WaitOne(1000);
                    if (acquiredSem == true)
                    {
                        break;
                    }
                }
                VALNEVIOUtil.PRB_close(this);
            }

            if (acquiredSem)
            {
                try
                {
                    VALNEVIOUtil.OpenSerialConn(frmRedundancy.BR, frmRedundancy.CommPort, frmRedundancy.PortFormat);
                }
                catch (Exception ) { }
                if(VALNEVIOUtil.myPort != null && VALNEVIOUtil.myPort.IsOpen)
                {
                    VALNEVIOUtil.PRB_show(this);
                    VALNEVIOUtil.PRB_set(device.StatPoll.Length);

                    foreach (string poll_cmd in device.StatPoll)
                    {
                        switch (poll_cmd)
                        {
                            // ISP= is sent for its effect only; the reply is not stored.
                            case "ISP=":
                                Response = VALNEVIOUtil.SendSerialData(poll_cmd, deviceAddress);
                                break;

                            // RNS? pages until a "*" reply. An empty result becomes "No New
                            // Statistics"; otherwise a trailing NewLine is added, and the text is
                            // stored as RNS. An error reply stops paging, is appended to
                            // errorString and stores nothing.
                            case "RNS?":
                                while (getNextEvent)
                                {
                                    Response = VALNEVIOUtil.SendSerialData(poll_cmd, deviceAddress);
                                    decodeResponse = VALNEVIOUtil.DecodeResponse(poll_cmd, Response, deviceAddress);
                                    if (decodeResponse == "*")
                                    {
                                        getNextEvent = false;
                                        if (status == "") status = "No New Statistics";
                                        else status += VALNEVIOUtil.NewLine;
                                        device.EvaluateDeviceResponse(poll_cmd.Substring(0, 3), status);
                                    }
                                    else if (decodeResponse.IndexOf("Error:") <= -1 && decodeResponse != "*")
                                    {
                                        getNextEvent = true;
                                        decodeResponse = removeZeros(decodeResponse);
                                        status = status + decodeResponse + VALNEVIOUtil.NewLine;
                                    }
                                    else
                                    {
                                        getNextEvent = false;
                                        errorString += decodeResponse;
                                    }
                                }
                                break;
                            // Other commands are stored under the text before the first
                            // underscore, or else under the first three characters, as in the
                            // events reader.
                            default:
                                Response = VALNEVIOUtil.SendSerialData(poll_cmd, deviceAddress);
                                decodeResponse = VALNEVIOUtil.DecodeResponse(poll_cmd, Response, deviceAddress);
                                if (poll_cmd.IndexOf("_") >= 0)
                                    device.EvaluateDeviceResponse(poll_cmd.Remove(poll_cmd.IndexOf('_'), poll_cmd.Length - poll_cmd.IndexOf('_')), decodeResponse);
                                else device.EvaluateDeviceResponse(poll_cmd.Substring(0, 3), decodeResponse);
                                break;
                        }
                    }
                    VALNEVIOUtil.CloseSerialConn();
                    frmDetailed1 = new frmDetailed();
                    VALNEVIOUtil.PRB_close(this);
                    if (DrawControls("Stored Statistics", device.StatList))
                    {
                        VALNEVIOUtil.change_form(frmDetailed1);
                        frmDetailed1.Text = this.Text;
                        VALNEVIOUtil.bg.Text = this.Text;
                    }

                    this.Visible = false;
                }
                else
                {
                    this.Enabled = true;
                }
                sem.ReleaseMutex();
            }
            else
            {
                MessageBox.Show("COM port is busy", "VALNEVIO");
                this.Enabled = true;
            }
            sem.Close();
        }

        /// <summary>
        /// Runs on the UI thread. The timer is stopped while working, because the refresh calls
        /// DoEvents and the timer could otherwise tick again mid-rebuild. The mutex is tried once
        /// without waiting: if another holder exists, this cycle is skipped silently and the next
        /// tick, about five seconds after the restart, tries again.
        /// </summary>
        private void timer_device_Tick(object sender, EventArgs e)
        {
            timer_device.Enabled = false;
            frmDetailed1.Enabled = false;
            string semName = "VALNEVIO_" + frmRedundancy.CommPort;
            bool acquiredSem = false;
            System.Threading.Mutex sem = new System.Threading.Mutex(true, semName, out acquiredSem);
            if (acquiredSem)
            {
                // Polls without a progress display and rebuilds the status tabs in place on the
                // current page.
                DrawDetailPage_refresh(device.MonitorStatusPoll, "Monitored Status", device.StatusList,false);
                
                sem.ReleaseMutex();
            }
            sem.Close();
            frmDetailed1.Enabled = true;
            timer_device.Enabled = true;

        }
    }
}
