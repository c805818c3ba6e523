/*
 * Shows a borderless screen for a standalone unit A or a 1:1 pair of units A and B, each with an
 * amplifier and a transceiver address, and polls those devices over a serial port. Start Poll
 * validates the address boxes into deviceAddColl through ProcessPollItems, then StartSummaryPoll
 * queries each address through VALNEVIOUtil and paints the indicator boxes, power boxes and links
 * through SetSummaryStatus. timer_red repeats the same path every 4.1 seconds until StopPoll
 * resets the screen. Each poll first takes a named mutex built from the COM port name, so code
 * using that name polls the port one at a time. A Switchover click clears that button's TabStop,
 * and the next poll that finds an HPOD reads that flag to send a switch command.
 */
using System;

namespace MINEFEN
{
public class Redundancy : System.Windows.Forms.Form
{
	public System.Windows.Forms.LinkLabel linkTransB;
	public System.Windows.Forms.LinkLabel linkTransA;
	public System.Windows.Forms.LinkLabel linkAmpB;
	public System.Windows.Forms.LinkLabel linkAmpA;
	public System.Windows.Forms.Button btnStopPoll;
	public System.Windows.Forms.Button btnSave;
	public System.Windows.Forms.Button btnBack;
	public System.Windows.Forms.Button btnSwitchover;
	private System.Windows.Forms.TextBox txtAmpAStatus;
	private System.Windows.Forms.TextBox txtAmpAOnline;
	private System.Windows.Forms.TextBox txtTranAStatus;
	private System.Windows.Forms.TextBox txtTranAOnline;
	private System.Windows.Forms.TextBox txtAmpBStatus;
	private System.Windows.Forms.TextBox txtAmpBOnline;
	private System.Windows.Forms.TextBox txtTranBStatus;
	private System.Windows.Forms.TextBox txtTranBOnline;
	private System.Windows.Forms.Label lblAddress;
	private System.Windows.Forms.Label lblPower;
	public System.Windows.Forms.LinkLabel linkOnline;
	public System.Windows.Forms.LinkLabel linkStatus;
	public System.Windows.Forms.Button btnStartPoll;
	public System.Windows.Forms.TextBox txtTransPowUA;
	public System.Windows.Forms.TextBox txtAmpPowUA;
	public System.Windows.Forms.TextBox txtTransPowUB;
	public System.Windows.Forms.TextBox txtAmpPowUB;
	public System.Windows.Forms.TextBox txtTransAddUB;
	public System.Windows.Forms.TextBox txtAmpAddUB;
	public System.Windows.Forms.Label lblTransUB;
	public System.Windows.Forms.Label lblAmpUB;
	private System.Windows.Forms.Label lblUnitB;
	public System.Windows.Forms.TextBox txtTransAddUA;
	public System.Windows.Forms.TextBox txtAmpAddUA;
	public System.Windows.Forms.Label lblTransUA;
	public System.Windows.Forms.Label lblAmpUA;
	private System.Windows.Forms.Label lblUnitA;
	public System.Windows.Forms.ListBox listSysType;
	private System.Windows.Forms.Label lblSysType;
	public System.Windows.Forms.Timer timer_red;

	private System.ComponentModel.IContainer components = null;

	/// <summary>
	/// components holds timer_red, so disposing it here also releases the timer.
	/// </summary>
	protected override void Dispose(bool disposing)
	{
		if (disposing && components != null)
		{
			components.Dispose();
		}
		base.Dispose(disposing);
	}

	/// <summary>
	/// The single-character online and status boxes are black indicator lights driven by BackColor,
	/// painted by SetSummaryStatus and reset by StopPoll. Unit A address boxes start as 0001 and
	/// 0002, and the unit B boxes start empty.
	/// </summary>
	private void InitializeComponent()
	{
		components = new System.ComponentModel.Container();
		linkTransB = new System.Windows.Forms.LinkLabel();
		linkTransA = new System.Windows.Forms.LinkLabel();
		linkAmpB = new System.Windows.Forms.LinkLabel();
		linkAmpA = new System.Windows.Forms.LinkLabel();
		btnStopPoll = new System.Windows.Forms.Button();
		btnSave = new System.Windows.Forms.Button();
		btnBack = new System.Windows.Forms.Button();
		btnSwitchover = new System.Windows.Forms.Button();
		txtAmpAStatus = new System.Windows.Forms.TextBox();
		txtAmpAOnline = new System.Windows.Forms.TextBox();
		txtTranAStatus = new System.Windows.Forms.TextBox();
		txtTranAOnline = new System.Windows.Forms.TextBox();
		txtAmpBStatus = new System.Windows.Forms.TextBox();
		txtAmpBOnline = new System.Windows.Forms.TextBox();
		txtTranBStatus = new System.Windows.Forms.TextBox();
		txtTranBOnline = new System.Windows.Forms.TextBox();
		lblAddress = new System.Windows.Forms.Label();
		linkOnline = new System.Windows.Forms.LinkLabel();
		lblPower = new System.Windows.Forms.Label();
		linkStatus = new System.Windows.Forms.LinkLabel();
		btnStartPoll = new System.Windows.Forms.Button();
		txtTransPowUB = new System.Windows.Forms.TextBox();
		txtAmpPowUB = new System.Windows.Forms.TextBox();
		txtTransAddUB = new System.Windows.Forms.TextBox();
		txtAmpAddUB = new System.Windows.Forms.TextBox();
		lblTransUB = new System.Windows.Forms.Label();
		lblAmpUB = new System.Windows.Forms.Label();
		lblUnitB = new System.Windows.Forms.Label();
		txtTransPowUA = new System.Windows.Forms.TextBox();
		txtAmpPowUA = new System.Windows.Forms.TextBox();
		txtTransAddUA = new System.Windows.Forms.TextBox();
		txtAmpAddUA = new System.Windows.Forms.TextBox();
		lblTransUA = new System.Windows.Forms.Label();
		lblAmpUA = new System.Windows.Forms.Label();
		lblUnitA = new System.Windows.Forms.Label();
		listSysType = new System.Windows.Forms.ListBox();
		lblSysType = new System.Windows.Forms.Label();
		timer_red = new System.Windows.Forms.Timer(components);
		this.SuspendLayout();
		//
		// linkTransB
		//
		linkTransB.Location = new System.Drawing.Point(100, 250);
		linkTransB.Name = "linkTransB";
		linkTransB.Size = new System.Drawing.Size(90, 20);
		linkTransB.TabIndex = 50;
		linkTransB.LinkClicked += new System.Windows.Forms.LinkLabelLinkClickedEventHandler(linkTransB_LinkClicked);
		//
		// linkTransA
		//
		linkTransA.Location = new System.Drawing.Point(100, 225);
		linkTransA.Name = "linkTransA";
		linkTransA.Size = new System.Drawing.Size(90, 20);
		linkTransA.TabIndex = 49;
		linkTransA.LinkClicked += new System.Windows.Forms.LinkLabelLinkClickedEventHandler(linkTransA_LinkClicked);
		//
		// linkAmpB
		//
		linkAmpB.Location = new System.Drawing.Point(30, 250);
		linkAmpB.Name = "linkAmpB";
		linkAmpB.Size = new System.Drawing.Size(90, 20);
		linkAmpB.TabIndex = 48;
		linkAmpB.LinkClicked += new System.Windows.Forms.LinkLabelLinkClickedEventHandler(linkAmpB_LinkClicked);
		//
		// linkAmpA
		//
		linkAmpA.Location = new System.Drawing.Point(30, 225);
		linkAmpA.Name = "linkAmpA";
		linkAmpA.Size = new System.Drawing.Size(90, 20);
		linkAmpA.TabIndex = 47;
		linkAmpA.LinkClicked += new System.Windows.Forms.LinkLabelLinkClickedEventHandler(linkAmpA_LinkClicked);
		//
		// btnStopPoll
		//
		btnStopPoll.Location = new System.Drawing.Point(199, 280);
		btnStopPoll.Name = "btnStopPoll";
		btnStopPoll.Size = new System.Drawing.Size(63, 21);
		btnStopPoll.TabIndex = 46;
		btnStopPoll.Text = "StopPoll";
		btnStopPoll.Click += new System.EventHandler(btnStopPoll_Click);
		//
		// btnSave
		//
		btnSave.Location = new System.Drawing.Point(104, 280);
		btnSave.Name = "btnSave";
		btnSave.Size = new System.Drawing.Size(86, 21);
		btnSave.TabIndex = 45;
		btnSave.Text = "SaveConn";
		btnSave.Click += new System.EventHandler(btnSave_Click);
		//
		// btnBack
		//
		btnBack.Location = new System.Drawing.Point(32, 280);
		btnBack.Name = "btnBack";
		btnBack.Size = new System.Drawing.Size(63, 21);
		btnBack.TabIndex = 44;
		btnBack.Text = "Back";
		btnBack.Click += new System.EventHandler(btnBack_Click);
		//
		// btnSwitchover
		//
		btnSwitchover.Location = new System.Drawing.Point(186, 140);
		btnSwitchover.Name = "btnSwitchover";
		btnSwitchover.Size = new System.Drawing.Size(70, 21);
		btnSwitchover.TabIndex = 75;
		btnSwitchover.TabStop = true;
		btnSwitchover.Text = "Switchover";
		btnSwitchover.Click += new System.EventHandler(btnSwitchover_Click);
		btnSwitchover.Enabled = false;
		//
		// txtAmpAStatus
		//
		txtAmpAStatus.BackColor = System.Drawing.Color.Black;
		txtAmpAStatus.CharacterCasing = System.Windows.Forms.CharacterCasing.Upper;
		txtAmpAStatus.Location = new System.Drawing.Point(258, 87);
		txtAmpAStatus.MaxLength = 1;
		txtAmpAStatus.Name = "txtAmpAStatus";
		txtAmpAStatus.Size = new System.Drawing.Size(12, 20);
		txtAmpAStatus.TabIndex = 60;
		txtAmpAStatus.TabStop = false;
		txtAmpAStatus.Leave += new System.EventHandler(txtTransAddUB_Leave);
		txtAmpAStatus.KeyPress += new System.Windows.Forms.KeyPressEventHandler(textbox_num_only);
		//
		// txtAmpAOnline
		//
		txtAmpAOnline.BackColor = System.Drawing.Color.Black;
		txtAmpAOnline.CharacterCasing = System.Windows.Forms.CharacterCasing.Upper;
		txtAmpAOnline.Location = new System.Drawing.Point(216, 87);
		txtAmpAOnline.MaxLength = 1;
		txtAmpAOnline.Name = "txtAmpAOnline";
		txtAmpAOnline.Size = new System.Drawing.Size(12, 20);
		txtAmpAOnline.TabIndex = 61;
		txtAmpAOnline.TabStop = false;
		txtAmpAOnline.Leave += new System.EventHandler(txtTransAddUB_Leave);
		txtAmpAOnline.KeyPress += new System.Windows.Forms.KeyPressEventHandler(textbox_num_only);
		//
		// txtTranAStatus
		//
		txtTranAStatus.BackColor = System.Drawing.Color.Black;
		txtTranAStatus.CharacterCasing = System.Windows.Forms.CharacterCasing.Upper;
		txtTranAStatus.Location = new System.Drawing.Point(258, 112);
		txtTranAStatus.MaxLength = 1;
		txtTranAStatus.Name = "txtTranAStatus";
		txtTranAStatus.Size = new System.Drawing.Size(12, 20);
		txtTranAStatus.TabIndex = 62;
		txtTranAStatus.TabStop = false;
		txtTranAStatus.Leave += new System.EventHandler(txtTransAddUB_Leave);
		txtTranAStatus.KeyPress += new System.Windows.Forms.KeyPressEventHandler(textbox_num_only);
		//
		// txtTranAOnline
		//
		txtTranAOnline.BackColor = System.Drawing.Color.Black;
		txtTranAOnline.CharacterCasing = System.Windows.Forms.CharacterCasing.Upper;
		txtTranAOnline.Location = new System.Drawing.Point(216, 112);
		txtTranAOnline.MaxLength = 1;
		txtTranAOnline.Name = "txtTranAOnline";
		txtTranAOnline.Size = new System.Drawing.Size(12, 20);
		txtTranAOnline.TabIndex = 63;
		txtTranAOnline.TabStop = false;
		txtTranAOnline.Leave += new System.EventHandler(txtTransAddUB_Leave);
		txtTranAOnline.KeyPress += new System.Windows.Forms.KeyPressEventHandler(textbox_num_only);
		//
		// txtAmpBStatus
		//
		txtAmpBStatus.BackColor = System.Drawing.Color.Black;
		txtAmpBStatus.CharacterCasing = System.Windows.Forms.CharacterCasing.Upper;
		txtAmpBStatus.Location = new System.Drawing.Point(258, 167);
		txtAmpBStatus.MaxLength = 1;
		txtAmpBStatus.Name = "txtAmpBStatus";
		txtAmpBStatus.Size = new System.Drawing.Size(12, 20);
		txtAmpBStatus.TabIndex = 64;
		txtAmpBStatus.TabStop = false;
		txtAmpBStatus.Leave += new System.EventHandler(txtTransAddUB_Leave);
		txtAmpBStatus.KeyPress += new System.Windows.Forms.KeyPressEventHandler(textbox_num_only);
		//
		// txtAmpBOnline
		//
		txtAmpBOnline.BackColor = System.Drawing.Color.Black;
		txtAmpBOnline.CharacterCasing = System.Windows.Forms.CharacterCasing.Upper;
		txtAmpBOnline.Location = new System.Drawing.Point(216, 167);
		txtAmpBOnline.MaxLength = 1;
		txtAmpBOnline.Name = "txtAmpBOnline";
		txtAmpBOnline.Size = new System.Drawing.Size(12, 20);
		txtAmpBOnline.TabIndex = 65;
		txtAmpBOnline.TabStop = false;
		txtAmpBOnline.Leave += new System.EventHandler(txtTransAddUB_Leave);
		txtAmpBOnline.KeyPress += new System.Windows.Forms.KeyPressEventHandler(textbox_num_only);
		//
		// txtTranBStatus
		//
		txtTranBStatus.BackColor = System.Drawing.Color.Black;
		txtTranBStatus.CharacterCasing = System.Windows.Forms.CharacterCasing.Upper;
		txtTranBStatus.Location = new System.Drawing.Point(258, 192);
		txtTranBStatus.MaxLength = 1;
		txtTranBStatus.Name = "txtTranBStatus";
		txtTranBStatus.Size = new System.Drawing.Size(12, 20);
		txtTranBStatus.TabIndex = 66;
		txtTranBStatus.TabStop = false;
		txtTranBStatus.Leave += new System.EventHandler(txtTransAddUB_Leave);
		txtTranBStatus.KeyPress += new System.Windows.Forms.KeyPressEventHandler(textbox_num_only);
		//
		// txtTranBOnline
		//
		txtTranBOnline.BackColor = System.Drawing.Color.Black;
		txtTranBOnline.CharacterCasing = System.Windows.Forms.CharacterCasing.Upper;
		txtTranBOnline.Location = new System.Drawing.Point(216, 192);
		txtTranBOnline.MaxLength = 1;
		txtTranBOnline.Name = "txtTranBOnline";
		txtTranBOnline.Size = new System.Drawing.Size(12, 20);
		txtTranBOnline.TabIndex = 67;
		txtTranBOnline.TabStop = false;
		txtTranBOnline.Leave += new System.EventHandler(txtTransAddUB_Leave);
		txtTranBOnline.KeyPress += new System.Windows.Forms.KeyPressEventHandler(textbox_num_only);
		//
		// lblAddress
		//
		lblAddress.Location = new System.Drawing.Point(100, 65);
		lblAddress.Name = "lblAddress";
		lblAddress.Size = new System.Drawing.Size(54, 15);
		lblAddress.TabIndex = 72;
		lblAddress.Text = "Address";
		//
		// linkOnline
		//
		linkOnline.Location = new System.Drawing.Point(202, 65);
		linkOnline.Name = "linkOnline";
		linkOnline.Size = new System.Drawing.Size(46, 15);
		linkOnline.TabIndex = 70;
		linkOnline.Text = "Online";
		linkOnline.LinkClicked += new System.Windows.Forms.LinkLabelLinkClickedEventHandler(linkOnlineStatus_LinkClicked);
		//
		// lblPower
		//
		lblPower.Location = new System.Drawing.Point(160, 65);
		lblPower.Name = "lblPower";
		lblPower.Size = new System.Drawing.Size(40, 15);
		lblPower.TabIndex = 73;
		lblPower.Text = "Power";
		//
		// linkStatus
		//
		linkStatus.Location = new System.Drawing.Point(246, 65);
		linkStatus.Name = "linkStatus";
		linkStatus.Size = new System.Drawing.Size(54, 15);
		linkStatus.TabIndex = 71;
		linkStatus.Text = "Status";
		linkStatus.LinkClicked += new System.Windows.Forms.LinkLabelLinkClickedEventHandler(linkOnlineStatus_LinkClicked);
		//
		// btnStartPoll
		//
		btnStartPoll.Location = new System.Drawing.Point(199, 242);
		btnStartPoll.Name = "btnStartPoll";
		btnStartPoll.Size = new System.Drawing.Size(63, 21);
		btnStartPoll.TabIndex = 43;
		btnStartPoll.Text = "StartPoll";
		btnStartPoll.Click += new System.EventHandler(btnStartPoll_Click);
		//
		// txtTransPowUB
		//
		txtTransPowUB.CharacterCasing = System.Windows.Forms.CharacterCasing.Upper;
		txtTransPowUB.Location = new System.Drawing.Point(154, 192);
		txtTransPowUB.MaxLength = 9;
		txtTransPowUB.Name = "txtTransPowUB";
		txtTransPowUB.Size = new System.Drawing.Size(48, 20);
		txtTransPowUB.TabIndex = 29;
		txtTransPowUB.TabStop = false;
		txtTransPowUB.Enabled = false;
		txtTransPowUB.Text = " ";
		//
		// txtAmpPowUB
		//
		txtAmpPowUB.CharacterCasing = System.Windows.Forms.CharacterCasing.Upper;
		txtAmpPowUB.Location = new System.Drawing.Point(154, 167);
		txtAmpPowUB.MaxLength = 9;
		txtAmpPowUB.Name = "txtAmpPowUB";
		txtAmpPowUB.Size = new System.Drawing.Size(48, 20);
		txtAmpPowUB.TabIndex = 28;
		txtAmpPowUB.TabStop = false;
		txtAmpPowUB.Enabled = false;
		txtAmpPowUB.Text = " ";
		//
		// txtTransPowUA
		//
		txtTransPowUA.Location = new System.Drawing.Point(154, 112);
		txtTransPowUA.MaxLength = 9;
		txtTransPowUA.Name = "txtTransPowUA";
		txtTransPowUA.Size = new System.Drawing.Size(48, 20);
		txtTransPowUA.TabIndex = 27;
		txtTransPowUA.TabStop = false;
		txtTransPowUA.Enabled = false;
		txtTransPowUA.Text = " ";
		//
		// txtAmpPowUA
		//
		txtAmpPowUA.Location = new System.Drawing.Point(154, 87);
		txtAmpPowUA.MaxLength = 9;
		txtAmpPowUA.Name = "txtAmpPowUA";
		txtAmpPowUA.Size = new System.Drawing.Size(48, 20);
		txtAmpPowUA.TabIndex = 26;
		txtAmpPowUA.TabStop = false;
		txtAmpPowUA.Enabled = false;
		txtAmpPowUA.Text = " ";
		//
		// txtTransAddUB
		//
		txtTransAddUB.CharacterCasing = System.Windows.Forms.CharacterCasing.Upper;
		txtTransAddUB.Location = new System.Drawing.Point(100, 192);
		txtTransAddUB.MaxLength = 6;
		txtTransAddUB.Name = "txtTransAddUB";
		txtTransAddUB.Size = new System.Drawing.Size(40, 20);
		txtTransAddUB.TabIndex = 42;
		txtTransAddUB.Leave += new System.EventHandler(txtTransAddUB_Leave);
		txtTransAddUB.KeyPress += new System.Windows.Forms.KeyPressEventHandler(textbox_num_only);
		//
		// txtAmpAddUB
		//
		txtAmpAddUB.CharacterCasing = System.Windows.Forms.CharacterCasing.Upper;
		txtAmpAddUB.Location = new System.Drawing.Point(100, 167);
		txtAmpAddUB.MaxLength = 6;
		txtAmpAddUB.Name = "txtAmpAddUB";
		txtAmpAddUB.Size = new System.Drawing.Size(40, 20);
		txtAmpAddUB.TabIndex = 41;
		txtAmpAddUB.Leave += new System.EventHandler(txtAmpAddUB_Leave);
		txtAmpAddUB.KeyPress += new System.Windows.Forms.KeyPressEventHandler(textbox_num_only);
		//
		// lblTransUB
		//
		lblTransUB.Location = new System.Drawing.Point(32, 195);
		lblTransUB.Name = "lblTransUB";
		lblTransUB.Size = new System.Drawing.Size(65, 20);
		lblTransUB.TabIndex = 53;
		lblTransUB.Text = "Trans Add:";
		//
		// lblAmpUB
		//
		lblAmpUB.Location = new System.Drawing.Point(32, 170);
		lblAmpUB.Name = "lblAmpUB";
		lblAmpUB.Size = new System.Drawing.Size(65, 20);
		lblAmpUB.TabIndex = 54;
		lblAmpUB.Text = "Amp Add:";
		//
		// lblUnitB
		//
		lblUnitB.Location = new System.Drawing.Point(22, 145);
		lblUnitB.Name = "lblUnitB";
		lblUnitB.Size = new System.Drawing.Size(54, 16);
		lblUnitB.TabIndex = 55;
		lblUnitB.Text = "Unit B:";
		//
		// txtTransAddUA
		//
		txtTransAddUA.Location = new System.Drawing.Point(100, 112);
		txtTransAddUA.MaxLength = 6;
		txtTransAddUA.Name = "txtTransAddUA";
		txtTransAddUA.Size = new System.Drawing.Size(40, 20);
		txtTransAddUA.TabIndex = 40;
		txtTransAddUA.Text = "0002";
		//
		// txtAmpAddUA
		//
		txtAmpAddUA.Location = new System.Drawing.Point(100, 87);
		txtAmpAddUA.MaxLength = 6;
		txtAmpAddUA.Name = "txtAmpAddUA";
		txtAmpAddUA.Size = new System.Drawing.Size(40, 20);
		txtAmpAddUA.TabIndex = 39;
		txtAmpAddUA.Text = "0001";
		//
		// lblTransUA
		//
		lblTransUA.Location = new System.Drawing.Point(32, 115);
		lblTransUA.Name = "lblTransUA";
		lblTransUA.Size = new System.Drawing.Size(65, 20);
		lblTransUA.TabIndex = 56;
		lblTransUA.Text = "Trans Add:";
		//
		// lblAmpUA
		//
		lblAmpUA.Location = new System.Drawing.Point(32, 90);
		lblAmpUA.Name = "lblAmpUA";
		lblAmpUA.Size = new System.Drawing.Size(65, 20);
		lblAmpUA.TabIndex = 57;
		lblAmpUA.Text = "Amp Add:";
		//
		// lblUnitA
		//
		lblUnitA.Location = new System.Drawing.Point(22, 65);
		lblUnitA.Name = "lblUnitA";
		lblUnitA.Size = new System.Drawing.Size(54, 15);
		lblUnitA.TabIndex = 58;
		lblUnitA.Text = "Unit A:";
		//
		// listSysType
		//
		listSysType.DisplayMember = "0";
		listSysType.Items.AddRange(new object[] { "  Standalone", "        1:1" });
		listSysType.Location = new System.Drawing.Point(134, 25);
		listSysType.Name = "listSysType";
		listSysType.Size = new System.Drawing.Size(100, 30);
		listSysType.TabIndex = 38;
		listSysType.SelectedIndexChanged += new System.EventHandler(listSysType_SelectedIndexChanged);
		//
		// lblSysType
		//
		lblSysType.Location = new System.Drawing.Point(32, 25);
		lblSysType.Name = "lblSysType";
		lblSysType.Size = new System.Drawing.Size(100, 20);
		lblSysType.TabIndex = 59;
		lblSysType.Text = "System Type:";
		//
		// timer_red
		//
		timer_red.Interval = 4100;
		timer_red.Tick += new System.EventHandler(timer_red_Tick);
		//
		// Redundancy
		//
		this.AutoScaleDimensions = new System.Drawing.SizeF(6f, 13f);
		this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
		this.ClientSize = new System.Drawing.Size(292, 343);
		this.Controls.Add(linkTransB);
		this.Controls.Add(linkTransA);
		this.Controls.Add(linkAmpB);
		this.Controls.Add(linkAmpA);
		this.Controls.Add(btnStopPoll);
		this.Controls.Add(btnSave);
		this.Controls.Add(btnBack);
		this.Controls.Add(btnSwitchover);
		this.Controls.Add(txtAmpAStatus);
		this.Controls.Add(txtAmpAOnline);
		this.Controls.Add(txtTranAStatus);
		this.Controls.Add(txtTranAOnline);
		this.Controls.Add(txtAmpBStatus);
		this.Controls.Add(txtAmpBOnline);
		this.Controls.Add(txtTranBStatus);
		this.Controls.Add(txtTranBOnline);
		this.Controls.Add(lblAddress);
		this.Controls.Add(lblPower);
		this.Controls.Add(linkOnline);
		this.Controls.Add(linkStatus);
		this.Controls.Add(btnStartPoll);
		this.Controls.Add(txtTransPowUA);
		this.Controls.Add(txtAmpPowUA);
		this.Controls.Add(txtTransPowUB);
		this.Controls.Add(txtAmpPowUB);
		this.Controls.Add(txtTransAddUB);
		this.Controls.Add(txtAmpAddUB);
		this.Controls.Add(lblTransUB);
		this.Controls.Add(lblAmpUB);
		this.Controls.Add(lblUnitB);
		this.Controls.Add(txtTransAddUA);
		this.Controls.Add(txtAmpAddUA);
		this.Controls.Add(lblTransUA);
		this.Controls.Add(lblAmpUA);
		this.Controls.Add(lblUnitA);
		this.Controls.Add(listSysType);
		this.Controls.Add(lblSysType);
		this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.None;
		this.Name = "Redundancy";
		this.StartPosition = System.Windows.Forms.FormStartPosition.Manual;
		this.Text = "Redundancy";
		this.FormClosing += new System.Windows.Forms.FormClosingEventHandler(Redundancy_FormClosing);
		this.ResumeLayout(false);
		this.PerformLayout();
	}

	/// <summary>
	/// Not read or written by any method in this class.
	/// </summary>
	public bool RedInitialized = false;
	/// <summary>
	/// Rebuilt on every poll by ProcessPollItems: key is the trimmed address text, value is the
	/// first word of the matching row label. Because it is a SortedList, StartSummaryPoll visits
	/// devices in address string order, not screen order.
	/// </summary>
	public System.Collections.SortedList deviceAddColl = new System.Collections.SortedList();

	/// <summary>
	/// Setting SelectedIndex raises listSysType_SelectedIndexChanged, so the screen starts in the
	/// standalone layout with the unit B boxes cleared and disabled.
	/// </summary>
	public Redundancy()
	{

		//This call is required by the Windows Form Designer.
		InitializeComponent();

		//Add any initialization after the InitializeComponent() call
		listSysType.SelectedIndex = 0;
	}

	private void Redundancy_FormClosing(object sender, System.Windows.Forms.FormClosingEventArgs e)
	{
		// Closing this form ends the whole application, not just this screen.
		System.Windows.Forms.Application.Exit();
	}

	//------------------------------Polling Methods-------------------------------------//
	private bool ProcessPollItems()
	{
		// A slot is checked only when its row label no longer holds the generic "Amp Add" or
		// "Trans Add" text, i.e. when a model name has been put there. Returns true only if every
		// checked slot was added and no message was shown.
		bool processed = false;
		bool validated = true;
		int count = 0;
		char[] separators = { ' ' };

		// Cleared first so addresses from an earlier poll or an earlier system type never carry
		// over.
		deviceAddColl.Clear();

		if (lblAmpUA.Text.IndexOf("Amp Add") <= -1)
		{
			if (txtAmpAddUA.Text != "")
			{
				try
				{
					// SortedList.Add throws on a duplicate key, so two slots with the same trimmed
					// address land in the catch below. The value keeps only the label's first
					// word, e.g. a label "M1 x" stores "M1".
					deviceAddColl.Add(txtAmpAddUA.Text.Trim(), lblAmpUA.Text.Split(separators)[0]);
					count++;
					lblAmpUA.BackColor = System.Drawing.Color.White;
				}
				catch (Exception)
				{
					System.Windows.Forms.MessageBox.Show("Please enter an unique address for Amplifier Unit A.", "VALNEVIO");
					validated = false;
					txtAmpAddUA.Focus();
				}
			}
			else
			{
				System.Windows.Forms.MessageBox.Show("Please enter Amplifier address for Unit A.", "VALNEVIO");
				validated = false;
				txtAmpAddUA.Focus();
			}
		}

		if (lblTransUA.Text.IndexOf("Trans Add") <= -1)
		{
			if (txtTransAddUA.Text != "")
			{
				try
				{
					deviceAddColl.Add(txtTransAddUA.Text.Trim(), lblTransUA.Text.Split(separators)[0]);
					count++;
					lblTransUA.BackColor = System.Drawing.Color.White;
				}
				catch (Exception)
				{
					System.Windows.Forms.MessageBox.Show("Please enter an unique address for Transceiver Unit A.", "VALNEVIO");
					validated = false;
					txtTransAddUA.Focus();
				}
			}
			else
			{
				System.Windows.Forms.MessageBox.Show("Please enter Transceiver address for Unit A.", "VALNEVIO");
				validated = false;
				txtTransAddUA.Focus();
			}
		}

		// Unit B slots are validated only in the 1:1 system type (index 1); in standalone mode
		// they are ignored even if they hold text.
		if (listSysType.SelectedIndex == 1)
		{
			if (lblAmpUB.Text.IndexOf("Amp Add") <= -1)
			{
				if (txtAmpAddUB.Text != "")
				{
					try
					{
						deviceAddColl.Add(txtAmpAddUB.Text.Trim(), lblAmpUB.Text.Split(separators)[0]);
						count++;
						lblAmpUB.BackColor = System.Drawing.Color.White;
					}
					catch (Exception)
					{
						System.Windows.Forms.MessageBox.Show("Please enter an unique address for Amplifier Unit B.", "VALNEVIO");
						validated = false;
						txtAmpAddUB.Focus();
					}
				}
				else
				{
					System.Windows.Forms.MessageBox.Show("Please enter Amplifier address for Unit B.", "VALNEVIO");
					validated = false;
					txtAmpAddUB.Focus();
				}
			}

			if (lblTransUB.Text.IndexOf("Trans Add") <= -1)
			{
				if (txtTransAddUB.Text != "")
				{
					try
					{
						deviceAddColl.Add(txtTransAddUB.Text.Trim(), lblTransUB.Text.Split(separators)[0]);
						count++;
						lblTransUB.BackColor = System.Drawing.Color.White;
					}
					catch (Exception)
					{
						System.Windows.Forms.MessageBox.Show("Please enter an unique address for Transceiver Unit B.", "VALNEVIO");
						validated = false;
						txtTransAddUB.Focus();
					}
				}
				else
				{
					System.Windows.Forms.MessageBox.Show("Please enter Transceiver address for Unit B.", "VALNEVIO");
					validated = false;
					txtTransAddUB.Focus();
				}
			}
		}

		// A failed slot does not stop the later slots from being checked, so several messages can
		// appear in one call and focus ends on the last failing box.
		if (deviceAddColl.Count == count && validated)
			processed = true;

		return processed;
	}

	/// <summary>
	/// deviceList maps address to expected model. show_msg controls the progress bar, which is
	/// shown for a Start Poll click but not for timer ticks.
	/// </summary>
	private void StartSummaryPoll(System.Collections.SortedList deviceList, bool show_msg)
	{
		Device device;
		System.Drawing.Color link_color;
		bool is_bold = false;
		string devicemodel, address, found_model;
		string forward_power = "";

		// BR, CommPort and PortFormat must be set by the caller before polling. If the port does
		// not open, the else branch runs StopPoll and resets the whole screen.
		VALNEVIOUtil.OpenSerialConn(BR, CommPort, PortFormat);

		if (VALNEVIOUtil.myPort != null && VALNEVIOUtil.myPort.IsOpen)
		{
			if (show_msg)
			{
				VALNEVIOUtil.PRB_show(this);
				// The progress bar range is three steps per device, e.g. 4 devices give 12.
				VALNEVIOUtil.PRB_set(deviceList.Count * 3);
			}

			foreach (System.Collections.DictionaryEntry pollItem in deviceList)
			{
				address = pollItem.Key.ToString();
				devicemodel = pollItem.Value.ToString();
				is_bold = false;
				forward_power = "";
				// An empty result paints the slot Blue (no comms). A different model paints it
				// BlueViolet, which CreateDeviceInfo reports as a different device type. A found
				// HPOD is also accepted where SPOD is configured.
				found_model = VALNEVIOUtil.FindModelType(address);
				if (found_model == "")
					SetSummaryStatus(devicemodel, address, System.Drawing.Color.Blue, is_bold, forward_power);
				else if (found_model == devicemodel || (found_model == "HPOD" && devicemodel == "SPOD"))
				{
					device = VALNEVIOUtil.create_device(devicemodel, false);
					link_color = device.GetLinkColor(address);
					is_bold = device.GetLinkBold(address);
					forward_power = device.GetForwardPower(address);
					SetSummaryStatus(devicemodel, address, link_color, is_bold, forward_power);

					// TabStop false is the pending switchover request set by btnSwitchover_Click.
					// The online lights read here are the ones already painted, including this
					// device's own result a moment earlier. Resetting TabStop to true sends the
					// command only once per click.
					if (found_model == "HPOD" && !btnSwitchover.TabStop)
					{
						if (txtAmpAOnline.BackColor == System.Drawing.Color.LawnGreen)
						{
							VALNEVIOUtil.SendSerialData("SSW=2", txtAmpAddUB.Text);
							System.Windows.Forms.MessageBox.Show("Placing unit B online", "VALNEVIO");
						}
						else if (txtAmpBOnline.BackColor == System.Drawing.Color.LawnGreen)
						{
							VALNEVIOUtil.SendSerialData("SSW=1", txtAmpAddUA.Text);
							System.Windows.Forms.MessageBox.Show("Placing unit A online", "VALNEVIO");
						}
						btnSwitchover.TabStop = true;
					}
				}
				else
					SetSummaryStatus(devicemodel, address, System.Drawing.Color.BlueViolet, is_bold, forward_power);
			}

			if (show_msg)
				VALNEVIOUtil.PRB_close(this);

			VALNEVIOUtil.CloseSerialConn();
			btnStopPoll.Enabled = true;
			// Switchover is offered only in 1:1 mode when the unit A amplifier label starts with
			// HPOD and the transceiver label starts with Tran.
			if (lblAmpUA.Text.Substring(0, 4) == "HPOD" &&
				lblTransUA.Text.Substring(0, 4) == "Tran" &&
				listSysType.SelectedIndex == 1)
				btnSwitchover.Enabled = true;
			else
				btnSwitchover.Enabled = false;
		}
		else
			StopPoll();
	}

	/// <summary>
	/// Returns the screen to its idle state: indicators black, power blank, links empty and
	/// disabled, and the timer stopped. In 1:1 mode the unit B address boxes are re-enabled only
	/// where the row label holds a model name.
	/// </summary>
	private void StopPoll()
	{
		btnStopPoll.Enabled = false;
		btnSwitchover.Enabled = false;
		btnStartPoll.Enabled = true;
		lblAmpUA.BackColor = System.Drawing.Color.Transparent;
		lblTransUA.BackColor = System.Drawing.Color.Transparent;
		lblAmpUB.BackColor = System.Drawing.Color.Transparent;
		lblTransUB.BackColor = System.Drawing.Color.Transparent;
		txtAmpAOnline.BackColor = System.Drawing.Color.Black;
		txtAmpAStatus.BackColor = System.Drawing.Color.Black;
		txtTranAOnline.BackColor = System.Drawing.Color.Black;
		txtTranAStatus.BackColor = System.Drawing.Color.Black;
		txtAmpBOnline.BackColor = System.Drawing.Color.Black;
		txtAmpBStatus.BackColor = System.Drawing.Color.Black;
		txtTranBOnline.BackColor = System.Drawing.Color.Black;
		txtTranBStatus.BackColor = System.Drawing.Color.Black;
		txtAmpPowUA.Text = "   ";
		txtAmpPowUB.Text = "   ";
		txtTransPowUA.Text = "   ";
		txtTransPowUB.Text = "   ";
		linkAmpA.Enabled = false;
		linkAmpB.Enabled = false;
		linkTransA.Enabled = false;
		linkTransB.Enabled = false;
		listSysType.Enabled = true;
		if (listSysType.SelectedIndex == 1)
		{
			txtAmpAddUB.Enabled = true;
			txtTransAddUB.Enabled = true;
			if (lblAmpUB.Text.IndexOf("Amp Add") > -1)
				txtAmpAddUB.Enabled = false;
			if (lblTransUB.Text.IndexOf("Trans Add") > -1)
				txtTransAddUB.Enabled = false;
		}
		linkAmpA.Text = "";
		linkAmpB.Text = "";
		linkTransA.Text = "";
		linkTransB.Text = "";
		timer_red.Enabled = false;
	}

	/// <summary>
	/// The four arrays are parallel, indexed 0 AmpA, 1 AmpB, 2 TransA, 3 TransB. The first index
	/// whose address box contains the address and whose label contains the model is painted, then
	/// the loop stops. A device that matches no slot changes nothing.
	/// </summary>
	private void SetSummaryStatus(string devicemodel, string address, System.Drawing.Color link_color, bool is_bold, string forward_power)
	{
		int i;
		System.Windows.Forms.TextBox onlineText, statusText, powerText;
		System.Windows.Forms.Label defLabel;
		System.Windows.Forms.LinkLabel statusLink;
		System.Windows.Forms.Label[] arrDefLabel = { lblAmpUA, lblAmpUB, lblTransUA, lblTransUB };
		System.Windows.Forms.TextBox[] arrAddText = { txtAmpAddUA, txtAmpAddUB, txtTransAddUA, txtTransAddUB };
		System.Windows.Forms.LinkLabel[] arrStatusLink = { linkAmpA, linkAmpB, linkTransA, linkTransB };
		System.Windows.Forms.TextBox[] arrOnline = { txtAmpAOnline, txtAmpBOnline, txtTranAOnline, txtTranBOnline };
		System.Windows.Forms.TextBox[] arrStatus = { txtAmpAStatus, txtAmpBStatus, txtTranAStatus, txtTranBStatus };
		System.Windows.Forms.TextBox[] arrPower = { txtAmpPowUA, txtAmpPowUB, txtTransPowUA, txtTransPowUB };

		for (i = 0; i < arrOnline.Length; i++)
		{
			// The match is a substring test, so an address contained in more than one box goes to
			// the earliest slot in array order.
			if (arrAddText[i].Text.IndexOf(address) > -1 && arrDefLabel[i].Text.IndexOf(devicemodel) > -1)
			{
				onlineText = arrOnline[i];
				defLabel = arrDefLabel[i];
				statusText = arrStatus[i];
				powerText = arrPower[i];
				statusLink = arrStatusLink[i];

				// Green maps to LawnGreen so the status light matches the online light's shade.
				// Any other color, such as Blue or BlueViolet, is shown as is.
				if (link_color == System.Drawing.Color.Green)
					statusText.BackColor = System.Drawing.Color.LawnGreen;
				else
					statusText.BackColor = link_color;

				// Builds the link text as label first word plus address, e.g. label "M1 x" and
				// address "0001" give "M1-0001". This text becomes the DeviceInfo form's Tag and
				// title.
				statusLink.Text = defLabel.Text.Split(' ')[0] + "-" + arrAddText[i].Text.Trim();

				// The online light is lit only when the device reports bold and comms did not
				// fail.
				if (is_bold && link_color != System.Drawing.Color.Blue)
				{
					onlineText.BackColor = System.Drawing.Color.LawnGreen;
				}
				else
				{
					onlineText.BackColor = System.Drawing.Color.Black;
				}

				// Blue and BlueViolet are kept on the link because CreateDeviceInfo reads
				// LinkColor to decide which warning to show. Every other result shows a black
				// link.
				if (link_color == System.Drawing.Color.Blue ||
					link_color == System.Drawing.Color.BlueViolet)
					statusLink.LinkColor = link_color;
				else
					statusLink.LinkColor = System.Drawing.Color.Black;

				if (forward_power != "")
					powerText.Text = forward_power;
				else
					powerText.Text = "   ";

				statusLink.Enabled = true;
				break;
			}
		}
	}

	//---------------------Base form---------------//
	public int BR;
	/// <summary>
	/// Also used to name the mutex, so every poll on the same port shares one lock.
	/// </summary>
	public string CommPort;
	public int PortFormat;

	public string[,] statusSummaryPollList;
	/// <summary>
	/// The form Back returns to. btnSave reads its combo boxes and unit A address boxes.
	/// </summary>
	public ConnInfo frmConnInfo;
	//-------------------------------- Frame One Initialization--------------------------------//

	private void listSysType_SelectedIndexChanged(object sender, System.EventArgs e)
	{
		// Index 0, standalone, clears unit B and puts back the generic labels, so ProcessPollItems
		// skips those slots. Index 1 copies the unit A labels to unit B, so both units expect the
		// same models. A unit B box stays disabled while the unit A label is still generic.
		switch (listSysType.SelectedIndex)
		{
			case 0:
				txtAmpAddUA.Enabled = false;
				txtTransAddUA.Enabled = false;
				txtAmpAddUB.Enabled = false;
				txtTransAddUB.Enabled = false;
				lblAmpUB.Text = "Amp Add";
				lblTransUB.Text = "Trans Add";
				txtAmpAddUB.Text = "";
				txtTransAddUB.Text = "";
				break;
			case 1:
				txtAmpAddUA.Enabled = false;
				txtTransAddUA.Enabled = false;
				txtAmpAddUB.Enabled = true;
				txtTransAddUB.Enabled = true;
				if (lblAmpUA.Text.IndexOf("Amp Add") > -1)
				{
					txtAmpAddUB.Enabled = false;
				}
				if (lblTransUA.Text.IndexOf("Trans Add") > -1)
				{
					txtTransAddUB.Enabled = false;
				}
				lblAmpUB.Text = lblAmpUA.Text;
				lblTransUB.Text = lblTransUA.Text;
				break;
		}
	}

	//-------------------------------- Command Buttons------------------------------//
	private void btnBack_Click(object sender, System.EventArgs e)
	{
		// The timer is paused while the dialog is open and restored only if the user cancels. If
		// the user confirms, StopPoll leaves it off.
		bool timerState = timer_red.Enabled;
		timer_red.Enabled = false;

		// btnStopPoll is enabled only after a successful poll, so it marks an active poll session.
		if (btnStopPoll.Enabled)
		{
			System.Windows.Forms.DialogResult result = System.Windows.Forms.MessageBox.Show("This action will stop polling.", "VALNEVIO Warning", System.Windows.Forms.MessageBoxButtons.OKCancel, System.Windows.Forms.MessageBoxIcon.Warning, System.Windows.Forms.MessageBoxDefaultButton.Button1);
			if (result == System.Windows.Forms.DialogResult.OK)
			{
				StopPoll();
				VALNEVIOUtil.CloseSerialConn();
				VALNEVIOUtil.change_form(frmConnInfo);
				this.Enabled = false;
				this.Hide();
				frmConnInfo.BringToFront();
			}
			else
				timer_red.Enabled = timerState;
		}
		else
		{
			VALNEVIOUtil.change_form(frmConnInfo);
			this.Enabled = false;
			this.Hide();
			frmConnInfo.BringToFront();
		}
	}

	/// <summary>
	/// Only clears TabStop as a request flag. The command itself is sent on the next poll that
	/// finds an HPOD.
	/// </summary>
	private void btnSwitchover_Click(object sender, System.EventArgs e)
	{
		btnSwitchover.TabStop = false;
	}

	private void btnStopPoll_Click(object sender, System.EventArgs e)
	{
		StopPoll();
	}

	private void btnStartPoll_Click(object sender, System.EventArgs e)
	{
		if (listSysType.SelectedItem == null)
		{
			System.Windows.Forms.MessageBox.Show("Please select System Type", "VALNEVIO");
			listSysType.Focus();
		}
		else
		{
			this.Enabled = false;
			string mutex_name = "VALNEVIO_" + CommPort;
			bool createdNew = false;
			// Requests initial ownership. If the mutex already exists, createdNew is false and
			// this thread does not own it until a WaitOne succeeds.
			System.Threading.Mutex m = new System.Threading.Mutex(true, mutex_name, out createdNew);

			if (!createdNew)
			{
				VALNEVIOUtil.PRB_show(this);
				VALNEVIOUtil.PRB_set(10);
				VALNEVIOUtil.PRB.lblDisplay.Text = "Another VALNEVIO is using the COM port. Please Wait ...";
				// Runs 9 times (i from 10 down to 2). Each round waits up to one second, so at
				// most about 9 seconds. DoEvents keeps the progress bar painting while waiting.
				for (int i = 10; i > 1; i--)
				{
					VALNEVIOUtil.PRB_increase();
					System.Windows.Forms.Application.DoEvents();
					createdNew = m.WaitOne(1000);
					if (createdNew) break;
				}
				VALNEVIOUtil.PRB_close(this);
			}

			if (createdNew)
			{
				if (ProcessPollItems())
				{
					txtAmpAddUB.Enabled = false;
					txtTransAddUB.Enabled = false;
					listSysType.Enabled = false;
					btnStartPoll.Enabled = false;
					StartSummaryPoll(deviceAddColl, true);
				}
				// Released only on the path where ownership was gained; the busy path just closes
				// the handle.
				m.ReleaseMutex();
			}
			else
				System.Windows.Forms.MessageBox.Show("COM port is busy", "VALNEVIO");

			m.Close();
			this.Enabled = true;
			this.BringToFront();
			// The timer keeps running only while a poll session is active, which StartSummaryPoll
			// marks by leaving btnStartPoll disabled.
			if (btnStartPoll.Enabled)
				timer_red.Enabled = false;
			else
				timer_red.Enabled = true;
		}
	}

	/// <summary>
	/// The timer is paused during the save dialog and restored to its earlier state afterwards.
	/// </summary>
	private void btnSave_Click(object sender, System.EventArgs e)
	{
		bool timerState = timer_red.Enabled;
		timer_red.Enabled = false;

		System.IO.StreamWriter myTextFileWriter = null;
		System.Windows.Forms.SaveFileDialog saveConnInfoFile = new System.Windows.Forms.SaveFileDialog();
		try
		{
			saveConnInfoFile.FileName = "RFConfiguration";
			saveConnInfoFile.Filter = "Text Files (*.txt)|*.txt";
			if (saveConnInfoFile.ShowDialog() == System.Windows.Forms.DialogResult.OK)
			{
				myTextFileWriter = new System.IO.StreamWriter(saveConnInfoFile.FileName);
				// Writes one "Label:-value" line per setting. The unit B lines reuse the unit A
				// model types with the unit B addresses, and the system type is written as its
				// index, e.g. "System Type:-1" for 1:1.
				myTextFileWriter.WriteLine("Baud Rate:-" + frmConnInfo.cBoxBR.Text);
				myTextFileWriter.WriteLine("Comm Port:-" + frmConnInfo.cBoxCommPort.Text);
				myTextFileWriter.WriteLine("Port Format:-" + frmConnInfo.cBoxFmt.Text);
				myTextFileWriter.WriteLine("UnitA Amp Type:-" + frmConnInfo.cBoxAmp.Text + ":-" + frmConnInfo.txtAmpAdd.Text);
				myTextFileWriter.WriteLine("UnitA Trans Type:-" + frmConnInfo.cBoxTrans.Text + ":-" + frmConnInfo.txtTransAdd.Text);
				myTextFileWriter.WriteLine("UnitB Amp Type:-" + frmConnInfo.cBoxAmp.Text + ":-" + txtAmpAddUB.Text);
				myTextFileWriter.WriteLine("UnitB Trans Type:-" + frmConnInfo.cBoxTrans.Text + ":-" + txtTransAddUB.Text);
				myTextFileWriter.WriteLine("System Type:-" + listSysType.SelectedIndex);
				myTextFileWriter.Close();
			}
		}
		catch (Exception ex)
		{
			System.Windows.Forms.MessageBox.Show(ex.StackTrace + "\n" + ex.Message, "VALNEVIO");
		}
		finally
		{
			// Also closes the writer when a write throws. Closing a StreamWriter that is already
			// closed does nothing.
			if (myTextFileWriter != null)
				myTextFileWriter.Close();
		}
		timer_red.Enabled = timerState;
	}

	private void linkOnlineStatus_LinkClicked(object sender, System.Windows.Forms.LinkLabelLinkClickedEventArgs e)
	{
		// The colors in this legend match what SetSummaryStatus paints: LawnGreen online or OK,
		// and Blue when the address gave no model reply.
		System.Windows.Forms.MessageBox.Show("Online LED:\n  GREEN=Online\n\nStatus LED:\n  GREEN=OK\n  RED=Fault\n  YELLOW=Muted\n  BLUE=no comms", "Online/Status LED Colors");
	}

	private void linkAmpA_LinkClicked(object sender, System.Windows.Forms.LinkLabelLinkClickedEventArgs e)
	{
		// Each link handler stops the timer before leaving this form, so no poll runs while the
		// device form is shown.
		timer_red.Enabled = false;
		CreateDeviceInfo(linkAmpA.Text, linkAmpA.LinkColor);
	}

	private void linkTransA_LinkClicked(object sender, System.Windows.Forms.LinkLabelLinkClickedEventArgs e)
	{
		timer_red.Enabled = false;
		CreateDeviceInfo(linkTransA.Text, linkTransA.LinkColor);
	}

	private void linkTransB_LinkClicked(object sender, System.Windows.Forms.LinkLabelLinkClickedEventArgs e)
	{
		timer_red.Enabled = false;
		CreateDeviceInfo(linkTransB.Text, linkTransB.LinkColor);
	}

	private void linkAmpB_LinkClicked(object sender, System.Windows.Forms.LinkLabelLinkClickedEventArgs e)
	{
		timer_red.Enabled = false;
		CreateDeviceInfo(linkAmpB.Text, linkAmpB.LinkColor);
	}

	private void CreateDeviceInfo(string link_text, System.Drawing.Color link_color)
	{
		// Starts as Yes so a black link opens the device form without a prompt; only Blue or
		// BlueViolet links ask first.
		System.Windows.Forms.DialogResult result = System.Windows.Forms.DialogResult.Yes;

		if (link_color == System.Drawing.Color.Blue)
			result = System.Windows.Forms.MessageBox.Show("This device has communication problem.\r\nDo you still wish to continue?", "VALNEVIO Warning", System.Windows.Forms.MessageBoxButtons.YesNo, System.Windows.Forms.MessageBoxIcon.Warning, System.Windows.Forms.MessageBoxDefaultButton.Button1);
		else if (link_color == System.Drawing.Color.BlueViolet)
			result = System.Windows.Forms.MessageBox.Show("A different device type is detected.\r\nDo you still wish to continue?", "VALNEVIO Warning", System.Windows.Forms.MessageBoxButtons.YesNo, System.Windows.Forms.MessageBoxIcon.Warning, System.Windows.Forms.MessageBoxDefaultButton.Button1);

		if (result == System.Windows.Forms.DialogResult.Yes)
		{
			DeviceInfo frmDeviceInfo = new DeviceInfo();
			// The back-reference lets DeviceInfo return to this form. Tag carries the
			// model-address text such as "M1-0001".
			frmDeviceInfo.frmRedundancy = this;
			frmDeviceInfo.Tag = link_text;
			frmDeviceInfo.Text = link_text;
			VALNEVIOUtil.change_form(frmDeviceInfo);
			this.Hide();
			frmDeviceInfo.BringToFront();
		}
	}

	private void textbox_num_only(object sender, System.Windows.Forms.KeyPressEventArgs e)
	{
		char upperKeyChar = char.ToUpper(e.KeyChar);
		// Lets through digits, control keys such as Backspace, and the letters V and A in either
		// case. Any other key is swallowed by setting Handled.
		if (!(char.IsDigit(e.KeyChar) || char.IsControl(e.KeyChar) || upperKeyChar == 'V' || upperKeyChar == 'A'))
			e.Handled = true;
	}

	private void txtAmpAddUB_Leave(object sender, System.EventArgs e)
	{
		// An empty box is left alone so ProcessPollItems still reports the missing address.
		// Otherwise the text goes through FormatAddress with 3 and '0'.
		if (txtAmpAddUB.Text != "")
			txtAmpAddUB.Text = VALNEVIOUtil.FormatAddress(txtAmpAddUB.Text, 3, '0');
	}

	private void txtTransAddUB_Leave(object sender, System.EventArgs e)
	{
		if (txtTransAddUB.Text != "")
			txtTransAddUB.Text = VALNEVIOUtil.FormatAddress(txtTransAddUB.Text, 3, '0');
	}

	/// <summary>
	/// Interval 4100 ms. The timer stops itself first so another tick cannot start while this one
	/// is inside serial I/O or a message box.
	/// </summary>
	private void timer_red_Tick(object sender, System.EventArgs e)
	{
		timer_red.Enabled = false;
		this.Enabled = false;
		string mutex_name = "VALNEVIO_" + CommPort;
		bool createdNew = false;
		System.Threading.Mutex m = new System.Threading.Mutex(true, mutex_name, out createdNew);

		// Unlike Start Poll there is no waiting: if another holder has the port, this round is
		// skipped and the next tick tries again.
		if (createdNew)
		{
			if (ProcessPollItems())
			{
				txtAmpAddUB.Enabled = false;
				txtTransAddUB.Enabled = false;
				listSysType.Enabled = false;
				btnStartPoll.Enabled = false;
				StartSummaryPoll(deviceAddColl, false);
			}
			m.ReleaseMutex();
		}
		m.Close();
		this.Enabled = true;
		this.BringToFront();
		// The timer is re-armed only if polling is still active. A failed port open runs StopPoll,
		// which re-enables Start Poll and so ends the cycle.
		timer_red.Enabled = !btnStartPoll.Enabled;
	}
}
}
