/*
 * Loads the datamart and EDV job schedules from the shared state controller each time the page is
 * shown, edits one schedule object through the controls, and on leaving writes that object to both
 * controller slots. The frequency radios swap a per-frequency editor into a panel through
 * ShowOccursControl, which first copies the outgoing editor's info back into the schedule. The
 * schedule's security level disables frequency options and caps interval values. StartDisplay must
 * run before EndDisplay, since EndDisplay reads the schedules StartDisplay stores. StartDisplay
 * also queries the SQL Server Agent state through the master database, and a button sends a start
 * command to that service.
 */
namespace GARRORIO.InternalPlugins.InternalEndPlugin
{
	using System;
	using System.Drawing;
	using System.Collections;
	using System.ComponentModel;
	using GARRORIO.Common;
	using GARRORIO.Common.Exceptions;
	using GARRORIO.Interface.Common;
	using GARRORIO.Framework.Common;
	using GARRORIO.Framework.Classes;
	using GARRORIO.Interfaces.Info.JobSchedule;
	using GARRORIO.Framework.Interface;
	using System.Windows.Forms;
	using GARRORIO.Domain.InfoClasses.JobSchedule;

	/// <summary>
	/// Wizard page that edits one job schedule and writes it to both the datamart and the EDV job
	/// slots of the shared state controller. The frequency-specific editor (once, daily, weekly,
	/// monthly) is a child control swapped into pnlOccursFrequency.
	/// </summary>
	public class ScheduleDatawarehouseUpdateDialog: GARRORIOBaseDialog, GARRORIO.Framework.Interface.ILDVDialog
	{
		private Label label_Heading;
		private Label label_Explanation;
		private GroupBox groupBox1;
		private CheckBox chkRunNow;
		private Label label1;
		private RadioButton radioDayStartTime;
		private RadioButton radioDayStartInterval;
		private DateTimePicker dateDayStartDate;
		private ComboBox cbbDayStartEvery;
		private NumericUpDown nupDayStartEvery;
		private DateTimePicker dateDurationStart;
		private DateTimePicker dateDurationEnd;
		private RadioButton radioDurationEndDate;
		private RadioButton radioDurationNoEndDate;
		private RadioButton radioOccursOnce;
		private RadioButton radioOccursDaily;
		private RadioButton radioOccursWeekly;
		private RadioButton radioOccursMonthly;
		private GroupBox grpDailyFrequency;
		private GroupBox grpDuration;
		private Container components;
		private Panel pnlOccursFrequency;
		private Label label2;
		private Label label3;
		private DateTimePicker dateDayEveryStartDate;
		private DateTimePicker dateDayEveryEndDate;
        /// <summary>
        /// The editor now hosted in pnlOccursFrequency, or null before the first ShowOccursControl
        /// call.
        /// </summary>
        private UserControl _currentOccursDialog = null;
        private IStateController _stateController;
        /// <summary>
        /// The schedule the controls read from and write to. Depending on which stored schedules
        /// exist, it is the datamart object or a fresh default.
        /// </summary>
        private IJobScheduleInfo _jobScheduleInfo;
        private IJobScheduleInfo _jobDMScheduleInfo;
        private IJobScheduleInfo _jobEDVScheduleInfo;
        private Button btnStartSQLAgent;
        private Label lblSQLAgentWarning;
        /// <summary>
        /// Set by GetOccursDialog together with each new editor, and used by
        /// GetUpdateFrequencyBoundData to pick the cast for reading that editor back.
        /// </summary>
        private JobScheduleUpdateFrequency _currentJobScheduleUpdateFrequency;
        private Label lblStatusTekst1;
        private Label lblStatusTekst2;

        /// <summary>
        /// The stored schedules are read in StartDisplay, not here, so the page can be built before
        /// the wizard state is filled.
        /// </summary>
        public ScheduleDatawarehouseUpdateDialog(IStateController stateController)
        {
            // The designer sets the default Checked values before it attaches the CheckedChanged
            // handlers, so no handler runs during InitializeComponent.
            this.InitializeComponent();
            // With null, the first ShowOccursControl call adds an editor without reading anything
            // back.
            this._currentOccursDialog = null;
            this._stateController = stateController;
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && (this.components != null))
            {
                this.components.Dispose();
            }
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            this.label_Heading = new System.Windows.Forms.Label();
            this.label_Explanation = new System.Windows.Forms.Label();
            this.groupBox1 = new System.Windows.Forms.GroupBox();
            this.pnlOccursFrequency = new System.Windows.Forms.Panel();
            this.radioOccursMonthly = new System.Windows.Forms.RadioButton();
            this.radioOccursWeekly = new System.Windows.Forms.RadioButton();
            this.radioOccursDaily = new System.Windows.Forms.RadioButton();
            this.radioOccursOnce = new System.Windows.Forms.RadioButton();
            this.grpDailyFrequency = new System.Windows.Forms.GroupBox();
            this.dateDayEveryEndDate = new System.Windows.Forms.DateTimePicker();
            this.dateDayEveryStartDate = new System.Windows.Forms.DateTimePicker();
            this.nupDayStartEvery = new System.Windows.Forms.NumericUpDown();
            this.cbbDayStartEvery = new System.Windows.Forms.ComboBox();
            this.dateDayStartDate = new System.Windows.Forms.DateTimePicker();
            this.radioDayStartInterval = new System.Windows.Forms.RadioButton();
            this.radioDayStartTime = new System.Windows.Forms.RadioButton();
            this.label3 = new System.Windows.Forms.Label();
            this.label2 = new System.Windows.Forms.Label();
            this.grpDuration = new System.Windows.Forms.GroupBox();
            this.label1 = new System.Windows.Forms.Label();
            this.radioDurationNoEndDate = new System.Windows.Forms.RadioButton();
            this.radioDurationEndDate = new System.Windows.Forms.RadioButton();
            this.dateDurationEnd = new System.Windows.Forms.DateTimePicker();
            this.dateDurationStart = new System.Windows.Forms.DateTimePicker();
            this.chkRunNow = new System.Windows.Forms.CheckBox();
            this.btnStartSQLAgent = new System.Windows.Forms.Button();
            this.lblSQLAgentWarning = new System.Windows.Forms.Label();
            this.lblStatusTekst1 = new System.Windows.Forms.Label();
            this.lblStatusTekst2 = new System.Windows.Forms.Label();
            this.groupBox1.SuspendLayout();
            this.grpDailyFrequency.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.nupDayStartEvery)).BeginInit();
            this.grpDuration.SuspendLayout();
            this.SuspendLayout();
            // 
            // label_Heading
            // 
            this.label_Heading.Font = new System.Drawing.Font("Microsoft Sans Serif", 17F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.label_Heading.Location = new System.Drawing.Point(16, 16);
            this.label_Heading.Name = "label_Heading";
            this.label_Heading.Size = new System.Drawing.Size(368, 32);
            this.label_Heading.TabIndex = 8;
            this.label_Heading.Text = "Kørselskalender";
            // 
            // label_Explanation
            // 
            this.label_Explanation.Font = new System.Drawing.Font("Microsoft Sans Serif", 10F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.label_Explanation.Location = new System.Drawing.Point(16, 48);
            this.label_Explanation.Name = "label_Explanation";
            this.label_Explanation.Size = new System.Drawing.Size(440, 23);
            this.label_Explanation.TabIndex = 9;
            this.label_Explanation.Text = "Angiv hvornår datavarehuset skal opdateres";
            this.label_Explanation.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            // 
            // groupBox1
            // 
            this.groupBox1.Controls.Add(this.pnlOccursFrequency);
            this.groupBox1.Controls.Add(this.radioOccursMonthly);
            this.groupBox1.Controls.Add(this.radioOccursWeekly);
            this.groupBox1.Controls.Add(this.radioOccursDaily);
            this.groupBox1.Controls.Add(this.radioOccursOnce);
            this.groupBox1.Location = new System.Drawing.Point(16, 80);
            this.groupBox1.Name = "groupBox1";
            this.groupBox1.Size = new System.Drawing.Size(760, 128);
            this.groupBox1.TabIndex = 10;
            this.groupBox1.TabStop = false;
            this.groupBox1.Text = "Opdatering";
            // 
            // pnlOccursFrequency
            // 
            this.pnlOccursFrequency.Location = new System.Drawing.Point(136, 16);
            this.pnlOccursFrequency.Name = "pnlOccursFrequency";
            this.pnlOccursFrequency.Size = new System.Drawing.Size(608, 104);
            this.pnlOccursFrequency.TabIndex = 4;
            // 
            // radioOccursMonthly
            // 
            this.radioOccursMonthly.Location = new System.Drawing.Point(24, 96);
            this.radioOccursMonthly.Name = "radioOccursMonthly";
            this.radioOccursMonthly.Size = new System.Drawing.Size(104, 24);
            this.radioOccursMonthly.TabIndex = 3;
            this.radioOccursMonthly.Text = "&Månedlig";
            this.radioOccursMonthly.CheckedChanged += new System.EventHandler(this.radioOccursMonthly_CheckedChanged);
            // 
            // radioOccursWeekly
            // 
            this.radioOccursWeekly.Location = new System.Drawing.Point(24, 72);
            this.radioOccursWeekly.Name = "radioOccursWeekly";
            this.radioOccursWeekly.Size = new System.Drawing.Size(104, 24);
            this.radioOccursWeekly.TabIndex = 2;
            this.radioOccursWeekly.Text = "&Ugentlig";
            this.radioOccursWeekly.CheckedChanged += new System.EventHandler(this.radioOccursWeekly_CheckedChanged);
            // 
            // radioOccursDaily
            // 
            this.radioOccursDaily.Checked = true;
            this.radioOccursDaily.Location = new System.Drawing.Point(24, 48);
            this.radioOccursDaily.Name = "radioOccursDaily";
            this.radioOccursDaily.Size = new System.Drawing.Size(104, 24);
            this.radioOccursDaily.TabIndex = 1;
            this.radioOccursDaily.TabStop = true;
            this.radioOccursDaily.Text = "&Daglig";
            this.radioOccursDaily.CheckedChanged += new System.EventHandler(this.radioOccursDaily_CheckedChanged);
            // 
            // radioOccursOnce
            // 
            this.radioOccursOnce.Location = new System.Drawing.Point(24, 24);
            this.radioOccursOnce.Name = "radioOccursOnce";
            this.radioOccursOnce.Size = new System.Drawing.Size(104, 24);
            this.radioOccursOnce.TabIndex = 0;
            this.radioOccursOnce.Text = "&En gang";
            this.radioOccursOnce.CheckedChanged += new System.EventHandler(this.radioOccursOnce_CheckedChanged);
            // 
            // grpDailyFrequency
            // 
            this.grpDailyFrequency.Controls.Add(this.dateDayEveryEndDate);
            this.grpDailyFrequency.Controls.Add(this.dateDayEveryStartDate);
            this.grpDailyFrequency.Controls.Add(this.nupDayStartEvery);
            this.grpDailyFrequency.Controls.Add(this.cbbDayStartEvery);
            this.grpDailyFrequency.Controls.Add(this.dateDayStartDate);
            this.grpDailyFrequency.Controls.Add(this.radioDayStartInterval);
            this.grpDailyFrequency.Controls.Add(this.radioDayStartTime);
            this.grpDailyFrequency.Controls.Add(this.label3);
            this.grpDailyFrequency.Controls.Add(this.label2);
            this.grpDailyFrequency.Location = new System.Drawing.Point(16, 216);
            this.grpDailyFrequency.Name = "grpDailyFrequency";
            this.grpDailyFrequency.Size = new System.Drawing.Size(760, 112);
            this.grpDailyFrequency.TabIndex = 12;
            this.grpDailyFrequency.TabStop = false;
            this.grpDailyFrequency.Text = "Daglig frekvens";
            // 
            // dateDayEveryEndDate
            // 
            this.dateDayEveryEndDate.Enabled = false;
            this.dateDayEveryEndDate.Format = System.Windows.Forms.DateTimePickerFormat.Time;
            this.dateDayEveryEndDate.Location = new System.Drawing.Point(352, 80);
            this.dateDayEveryEndDate.Name = "dateDayEveryEndDate";
            this.dateDayEveryEndDate.ShowUpDown = true;
            this.dateDayEveryEndDate.Size = new System.Drawing.Size(72, 20);
            this.dateDayEveryEndDate.TabIndex = 7;
            this.dateDayEveryEndDate.Value = new System.DateTime(2005, 12, 12, 23, 59, 59, 0);
            // 
            // dateDayEveryStartDate
            // 
            this.dateDayEveryStartDate.Enabled = false;
            this.dateDayEveryStartDate.Format = System.Windows.Forms.DateTimePickerFormat.Time;
            this.dateDayEveryStartDate.Location = new System.Drawing.Point(352, 48);
            this.dateDayEveryStartDate.Name = "dateDayEveryStartDate";
            this.dateDayEveryStartDate.ShowUpDown = true;
            this.dateDayEveryStartDate.Size = new System.Drawing.Size(72, 20);
            this.dateDayEveryStartDate.TabIndex = 6;
            this.dateDayEveryStartDate.Value = new System.DateTime(2005, 12, 12, 0, 0, 0, 0);
            // 
            // nupDayStartEvery
            // 
            this.nupDayStartEvery.Enabled = false;
            this.nupDayStartEvery.Location = new System.Drawing.Point(120, 48);
            this.nupDayStartEvery.Name = "nupDayStartEvery";
            this.nupDayStartEvery.Size = new System.Drawing.Size(40, 20);
            this.nupDayStartEvery.TabIndex = 5;
            // 
            // cbbDayStartEvery
            // 
            this.cbbDayStartEvery.Enabled = false;
            this.cbbDayStartEvery.Location = new System.Drawing.Point(168, 48);
            this.cbbDayStartEvery.Name = "cbbDayStartEvery";
            this.cbbDayStartEvery.Size = new System.Drawing.Size(80, 21);
            this.cbbDayStartEvery.TabIndex = 4;
            this.cbbDayStartEvery.SelectedIndexChanged += new System.EventHandler(this.cbbDayStartEvery_SelectedIndexChanged);
            // 
            // dateDayStartDate
            // 
            this.dateDayStartDate.Format = System.Windows.Forms.DateTimePickerFormat.Time;
            this.dateDayStartDate.Location = new System.Drawing.Point(120, 16);
            this.dateDayStartDate.Name = "dateDayStartDate";
            this.dateDayStartDate.ShowUpDown = true;
            this.dateDayStartDate.Size = new System.Drawing.Size(72, 20);
            this.dateDayStartDate.TabIndex = 2;
            this.dateDayStartDate.Value = new System.DateTime(2005, 12, 12, 0, 0, 0, 0);
            // 
            // radioDayStartInterval
            // 
            this.radioDayStartInterval.Location = new System.Drawing.Point(24, 48);
            this.radioDayStartInterval.Name = "radioDayStartInterval";
            this.radioDayStartInterval.Size = new System.Drawing.Size(88, 24);
            this.radioDayStartInterval.TabIndex = 1;
            this.radioDayStartInterval.Text = "Starter hver";
            this.radioDayStartInterval.CheckedChanged += new System.EventHandler(this.radioDayStartInterval_CheckedChanged);
            // 
            // radioDayStartTime
            // 
            this.radioDayStartTime.Checked = true;
            this.radioDayStartTime.Location = new System.Drawing.Point(24, 16);
            this.radioDayStartTime.Name = "radioDayStartTime";
            this.radioDayStartTime.Size = new System.Drawing.Size(88, 24);
            this.radioDayStartTime.TabIndex = 0;
            this.radioDayStartTime.TabStop = true;
            this.radioDayStartTime.Text = "Starter kl.";
            this.radioDayStartTime.CheckedChanged += new System.EventHandler(this.radioDayStartTime_CheckedChanged);
            // 
            // label3
            // 
            this.label3.Location = new System.Drawing.Point(272, 82);
            this.label3.Name = "label3";
            this.label3.Size = new System.Drawing.Size(80, 16);
            this.label3.TabIndex = 9;
            this.label3.Text = "Sluttidspunkt";
            // 
            // label2
            // 
            this.label2.Location = new System.Drawing.Point(272, 50);
            this.label2.Name = "label2";
            this.label2.Size = new System.Drawing.Size(80, 16);
            this.label2.TabIndex = 8;
            this.label2.Text = "Starttidspunkt";
            // 
            // grpDuration
            // 
            this.grpDuration.Controls.Add(this.label1);
            this.grpDuration.Controls.Add(this.radioDurationNoEndDate);
            this.grpDuration.Controls.Add(this.radioDurationEndDate);
            this.grpDuration.Controls.Add(this.dateDurationEnd);
            this.grpDuration.Controls.Add(this.dateDurationStart);
            this.grpDuration.Location = new System.Drawing.Point(16, 336);
            this.grpDuration.Name = "grpDuration";
            this.grpDuration.Size = new System.Drawing.Size(760, 88);
            this.grpDuration.TabIndex = 13;
            this.grpDuration.TabStop = false;
            this.grpDuration.Text = "Varighed";
            // 
            // label1
            // 
            this.label1.Location = new System.Drawing.Point(24, 26);
            this.label1.Name = "label1";
            this.label1.Size = new System.Drawing.Size(64, 16);
            this.label1.TabIndex = 4;
            this.label1.Text = "Startdato";
            // 
            // radioDurationNoEndDate
            // 
            this.radioDurationNoEndDate.Checked = true;
            this.radioDurationNoEndDate.Location = new System.Drawing.Point(264, 48);
            this.radioDurationNoEndDate.Name = "radioDurationNoEndDate";
            this.radioDurationNoEndDate.Size = new System.Drawing.Size(96, 24);
            this.radioDurationNoEndDate.TabIndex = 3;
            this.radioDurationNoEndDate.TabStop = true;
            this.radioDurationNoEndDate.Text = "Ingen slutdato";
            this.radioDurationNoEndDate.CheckedChanged += new System.EventHandler(this.radioDurationNoEndDate_CheckedChanged);
            // 
            // radioDurationEndDate
            // 
            this.radioDurationEndDate.Location = new System.Drawing.Point(264, 22);
            this.radioDurationEndDate.Name = "radioDurationEndDate";
            this.radioDurationEndDate.Size = new System.Drawing.Size(96, 24);
            this.radioDurationEndDate.TabIndex = 2;
            this.radioDurationEndDate.Text = "Slutdato";
            // 
            // dateDurationEnd
            // 
            this.dateDurationEnd.Enabled = false;
            this.dateDurationEnd.Location = new System.Drawing.Point(360, 24);
            this.dateDurationEnd.Name = "dateDurationEnd";
            this.dateDurationEnd.Size = new System.Drawing.Size(128, 20);
            this.dateDurationEnd.TabIndex = 1;
            // 
            // dateDurationStart
            // 
            this.dateDurationStart.Location = new System.Drawing.Point(104, 24);
            this.dateDurationStart.Name = "dateDurationStart";
            this.dateDurationStart.Size = new System.Drawing.Size(128, 20);
            this.dateDurationStart.TabIndex = 0;
            // 
            // chkRunNow
            // 
            this.chkRunNow.Location = new System.Drawing.Point(24, 432);
            this.chkRunNow.Name = "chkRunNow";
            this.chkRunNow.Size = new System.Drawing.Size(56, 24);
            this.chkRunNow.TabIndex = 14;
            this.chkRunNow.Text = "Kør nu";
            this.chkRunNow.Visible = false;
            // 
            // btnStartSQLAgent
            // 
            this.btnStartSQLAgent.Location = new System.Drawing.Point(608, 432);
            this.btnStartSQLAgent.Name = "btnStartSQLAgent";
            this.btnStartSQLAgent.Size = new System.Drawing.Size(112, 23);
            this.btnStartSQLAgent.TabIndex = 15;
            this.btnStartSQLAgent.Text = "&Start SQL Agent";
            this.btnStartSQLAgent.Click += new System.EventHandler(this.btnStartSQLAgent_Click);
            // 
            // lblSQLAgentWarning
            // 
            this.lblSQLAgentWarning.Location = new System.Drawing.Point(120, 432);
            this.lblSQLAgentWarning.Name = "lblSQLAgentWarning";
            this.lblSQLAgentWarning.Size = new System.Drawing.Size(464, 23);
            this.lblSQLAgentWarning.TabIndex = 16;
            this.lblSQLAgentWarning.Text = "Bemærk SQLAgent servicen kører ikke og denne skal startes for at indlæse data.";
            this.lblSQLAgentWarning.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            // 
            // lblStatusTekst1
            // 
            this.lblStatusTekst1.AutoSize = true;
            this.lblStatusTekst1.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.lblStatusTekst1.Location = new System.Drawing.Point(360, 53);
            this.lblStatusTekst1.Name = "lblStatusTekst1";
            this.lblStatusTekst1.Size = new System.Drawing.Size(41, 13);
            this.lblStatusTekst1.TabIndex = 17;
            this.lblStatusTekst1.Text = "label4";
            // 
            // lblStatusTekst2
            // 
            this.lblStatusTekst2.AutoSize = true;
            this.lblStatusTekst2.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.lblStatusTekst2.Location = new System.Drawing.Point(360, 28);
            this.lblStatusTekst2.Name = "lblStatusTekst2";
            this.lblStatusTekst2.Size = new System.Drawing.Size(41, 13);
            this.lblStatusTekst2.TabIndex = 18;
            this.lblStatusTekst2.Text = "label5";
            // 
            // ScheduleDatawarehouseUpdateDialog
            // 
            this.Controls.Add(this.lblStatusTekst2);
            this.Controls.Add(this.lblStatusTekst1);
            this.Controls.Add(this.lblSQLAgentWarning);
            this.Controls.Add(this.btnStartSQLAgent);
            this.Controls.Add(this.chkRunNow);
            this.Controls.Add(this.grpDuration);
            this.Controls.Add(this.grpDailyFrequency);
            this.Controls.Add(this.groupBox1);
            this.Controls.Add(this.label_Explanation);
            this.Controls.Add(this.label_Heading);
            this.Name = "ScheduleDatawarehouseUpdateDialog";
            this.Load += new System.EventHandler(this.ScheduleDatawarehouseUpdateDialog_Load);
            this.groupBox1.ResumeLayout(false);
            this.grpDailyFrequency.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.nupDayStartEvery)).EndInit();
            this.grpDuration.ResumeLayout(false);
            this.ResumeLayout(false);
            this.PerformLayout();

		}
		#region ILDVDialog Members

		public GARRORIODialogInfo GARRORIODialogInfo
		{
			get
			{
                // Builds a new info object with the page title on each read.
                return new GARRORIODialogInfo("Kørselskalender");
			}
		}

		public void PreEndDisplay(GARRORIODialogDirection direction)
		{
		}

		public void EndDisplay(GARRORIODialogDirection direction)
		{
			// The run-now choice is recorded both on the schedule and in _runNowState.
			_jobScheduleInfo.RunNow = chkRunNow.Checked;
            if (chkRunNow.Checked)
            {
                _runNowState = RunNowState.RunNow;
            }
            else
            {
                _runNowState = RunNowState.DoNotRunNow;
            }

			// Copies the hosted editor's info into _jobScheduleInfo. It must run before the object
			// is handed to the controller, or the last frequency edits would be lost.
			GetUpdateFrequencyBoundData();
			// The daily and duration parts are replaced by new objects built from the controls,
			// not edited in place.
			_jobScheduleInfo.DailyFrequency = GetDailyFrequencyBoundData();
			_jobScheduleInfo.Duration = GetDurationBoundData();

			// The same schedule object gets each job's id and next run time in turn before it is
			// handed to the controller. The id is cleared afterwards.
			_jobScheduleInfo.JobId = _jobDMScheduleInfo.JobId;
			_jobScheduleInfo.NextRunTime = _jobDMScheduleInfo.NextRunTime;
			_stateController.JobDMScheduleInfo = _jobScheduleInfo;

			_jobScheduleInfo.JobId = _jobEDVScheduleInfo.JobId;
			_jobScheduleInfo.NextRunTime = _jobEDVScheduleInfo.NextRunTime;
			_stateController.JobEDVScheduleInfo = _jobScheduleInfo;

			_jobScheduleInfo.JobId = "";
		}

        /// <summary>
        /// Holds its default, Undefinded, until EndDisplay writes it.
        /// </summary>
        private RunNowState _runNowState;

        /// <summary>
        /// Tracks the run-now choice made in EndDisplay.
        /// </summary>
        private enum RunNowState
        {
            Undefinded,
            RunNow,
            DoNotRunNow
        }

		public void StartDisplay(GARRORIODialogDirection direction)
		{
			// Both slots are reread on every display, so coming back to this page reloads from the
			// controller rather than keeping earlier control values.
			_jobEDVScheduleInfo = _stateController.JobEDVScheduleInfo;
			_jobDMScheduleInfo = _stateController.JobDMScheduleInfo;

			// The datamart schedule is preferred as the source for the controls. If it is missing,
			// the EDV schedule is used. If the EDV schedule is missing, a fresh default is used
			// even when a datamart schedule exists. Both slots are always non-null after this
			// block.
			_jobScheduleInfo = _jobDMScheduleInfo;
			if(_jobDMScheduleInfo == null)
			{
				if(_jobEDVScheduleInfo != null)
				{
					_jobScheduleInfo = _jobEDVScheduleInfo;
				}
				_jobDMScheduleInfo = new JobScheduleInfo();
			}
			if(_jobEDVScheduleInfo == null)
			{
				_jobScheduleInfo = new JobScheduleInfo();
				_jobEDVScheduleInfo = new JobScheduleInfo();
			}

			// Order matters: the frequency radios are set first, so their CheckedChanged handlers
			// rebuild the occurs control from _jobScheduleInfo before the daily and duration
			// controls are filled.
			SetFrequencyTypeBoundData();
			SetDailyFrequencyBoundData();
			SetDurationBoundData();

			// Run-now starts unchecked on every display.
			chkRunNow.Enabled = true;
			btnStartSQLAgent.Visible = false;
			chkRunNow.Checked = false;

            // When neither the EDV nor the datamart is newly created and both jobs already exist,
            // the page is shown read-only. Any edits would not reach the existing jobs on the
            // server.
            if (!this._stateController.DataWarehouseInfo.CreateNewEDV && !this._stateController.DataWarehouseInfo.CreateNewDatamart && _jobDMScheduleInfo.Exists
                && _jobEDVScheduleInfo.Exists)
            {
                lblStatusTekst2.Text = "Vær opmærksom på, at kørselskalenderen for EDV og datamart ikke rettes.";
                lblStatusTekst1.Text = "Job skal rettes manuelt på SQL serveren.";
                SetControlsToGrey();
            }
            else if (!this._stateController.DataWarehouseInfo.CreateNewEDV)
            {
                lblStatusTekst2.Text = "Vær opmærksom på, at kørselskalenderen for EDV ikke rettes.";
                lblStatusTekst1.Text = "Job skal rettes manuelt på SQL serveren.";
            }
            else if (!this._stateController.DataWarehouseInfo.CreateNewDatamart)
            {
                lblStatusTekst2.Text = "Vær opmærksom på, at kørselskalenderen for datamart ikke rettes.";
                lblStatusTekst1.Text = "Job skal rettes manuelt på SQL serveren.";
            }
            else
            {
                lblStatusTekst1.Text = "";
                lblStatusTekst2.Text = "";

            }

			try
			{
				// The server object is obtained separately here and again in
				// btnStartSQLAgent_Click. Each resolves the instance name from the same
				// ServerName.
				ISQLServer sqlServerObject = GARRORIO.ServiceFacade.ServiceLocator.DatabaseServerLogicInternal().GetSQLServer(_stateController.SQLServerInfo, true);

				string sqlServerName = _stateController.SQLServerInfo.ServerName;

				string instanceName = "";
				// A server name of the form "host/instance" yields "$instance", with single quotes
				// doubled because it is spliced into a SQL string literal. A plain "host" leaves
				// the name empty, which targets the default agent service.
				if(sqlServerName.IndexOf("/") > -1)
				{
					// For "db01/Sales", Split gives two parts and instanceName becomes "$Sales".
					// Any segments after the second are ignored.
					string[] sqlServerSeed = sqlServerName.Split('/');
					instanceName = "$" + sqlServerSeed[1].Replace("'", "''");
				}

                // The query text gets the instance suffix in place of "#instanceName#". The result
                // is read as row 0 with a "state" column.
                Hashtable returnHash = sqlServerObject.DatabaseMaster.ExecuteWithResults(Const.SQL_HENT_SERVICE_STATE_SQLSERVERAGENT.Replace("#instanceName#",instanceName));

				// The service state is compared as exact text, trailing period included. Any other
				// text, such as "Stopped.", shows the warning.
				if(((Hashtable)returnHash[0])["state"].ToString() == "Running.")
				{
					lblSQLAgentWarning.Visible = false;
				}
				else
				{
					lblSQLAgentWarning.Visible = true;
				}
			}
			catch(Exception)
			{
				chkRunNow.Checked = false;
			}

		}

        /// <summary>
        /// Called after the frequency radios are set, because radioOccursOnce_CheckedChanged writes
        /// Enabled on the daily and duration groups. Once groupBox1 is disabled, the user can no
        /// longer fire that handler.
        /// </summary>
        private void SetControlsToGrey()
        {
            grpDuration.Enabled = false ;
            grpDailyFrequency.Enabled = false;
            groupBox1.Enabled  =false;
        }

		private void SetFrequencyTypeBoundData()
		{
			// Setting a radio fires CheckedChanged and rebuilds the editor only if its state
			// actually changes. An unlisted value leaves the radios as they were.
			switch(_jobScheduleInfo.UpdateFrequency.UpdateFrequency)
			{
				case JobScheduleUpdateFrequency.Daily:
				{
					radioOccursDaily.Checked = true;
				}
				break;
			
				case JobScheduleUpdateFrequency.Monthly:
				{
					radioOccursMonthly.Checked = true;
				}
				break;
				case JobScheduleUpdateFrequency.Weekly:
				{
					radioOccursWeekly.Checked = true;
				}
				break;
				case JobScheduleUpdateFrequency.Once:
				{
					radioOccursOnce.Checked = true;
				}
				break;

			}

			// Each option is allowed only while the schedule's security level is below that
			// option's threshold. Raising the level therefore takes options away, and "Daily" is
			// never disabled here.
			radioOccursOnce.Enabled = (_jobScheduleInfo.Level < JobScheduleSecurityLevel.OnceLevel);
			radioOccursMonthly.Enabled = (_jobScheduleInfo.Level < JobScheduleSecurityLevel.MonthlyLevel);
			radioOccursWeekly.Enabled = (_jobScheduleInfo.Level < JobScheduleSecurityLevel.WeeklyLevel);
			// Disabling fixed-time mode here matches SetDailyFrequencyBoundData, which forces
			// interval mode at the same level.
			radioDayStartTime.Enabled = (_jobScheduleInfo.Level < JobScheduleSecurityLevel.IntervalLevel);
		}

		private void SetDurationBoundData()
		{
			// DateTimePicker.Value throws ArgumentOutOfRangeException for dates outside
			// MinDate..MaxDate, so stored dates must fall in that range.
			dateDurationStart.Value = _jobScheduleInfo.Duration.StartDate;
			dateDurationEnd.Value = _jobScheduleInfo.Duration.EndDate;
			// Setting false does not check radioDurationNoEndDate. GetDurationBoundData reads only
			// radioDurationEndDate, so the stored flag round-trips either way.
			radioDurationEndDate.Checked = _jobScheduleInfo.Duration.UseEndDate;
		}

		private void SetDailyFrequencyBoundData()
		{
			// At IntervalLevel or above, the interval mode is forced on even if the stored
			// schedule used a fixed start time.
			if(_jobScheduleInfo.DailyFrequency.UseOccursEach || (_jobScheduleInfo.Level >= JobScheduleSecurityLevel.IntervalLevel)
                )
			{
				// Each assignment fires the matching CheckedChanged handler, which enables or
				// disables the time and interval controls.
				radioDayStartInterval.Checked = true;
				radioDayStartTime.Checked = false;
			}
			else
			{
				radioDayStartTime.Checked = true;
				radioDayStartInterval.Checked = false;
			}

			dateDayStartDate.Value = _jobScheduleInfo.DailyFrequency.StartTime;
			// NumericUpDown throws if the value is outside Minimum..Maximum, so the limits set by
			// the interval handler and GetOccursDialog apply to what can be loaded here.
			nupDayStartEvery.Value = _jobScheduleInfo.DailyFrequency.StartEachFrequency;

			cbbDayStartEvery.Items.Clear();
			// Items are built by casting 0..n-1 to the enum, which assumes its values are
			// contiguous from zero. The stored type is selected by matching that index.
			int nrOfEnum = Enum.GetValues(typeof(JobScheduleDailyUpdateFrequency)).GetLength(0);
			for(int i = 0; i < nrOfEnum; i++)
			{
				EnumToStringClass enumToString = new EnumToStringClass((Enum)(JobScheduleDailyUpdateFrequency)i);
				cbbDayStartEvery.Items.Add(enumToString);

				if(i == (int)_jobScheduleInfo.DailyFrequency.StartEachFrequencyType)
				{
					// Selecting fires cbbDayStartEvery_SelectedIndexChanged, which applies the 24
					// or 60 cap to the count already loaded above.
					cbbDayStartEvery.SelectedItem = enumToString;
				}
			}

			// These pickers show only the time of day. The date part of the stored value is kept
			// and returned unchanged by GetDailyFrequencyBoundData.
			dateDayEveryStartDate.Value = _jobScheduleInfo.DailyFrequency.StartEachStartTime;
			dateDayEveryEndDate.Value = _jobScheduleInfo.DailyFrequency.StartEachEndTime;
		}

		/// <summary>
		/// Moving backwards always passes. Only the duration dates are checked here.
		/// </summary>
		public bool ValidateTermination(GARRORIODialogDirection direction)
		{
			bool retVal = true;

			if(direction == GARRORIODialogDirection.Forwards)
			{
				DateTime startDate = dateDurationStart.Value;
				DateTime endDate = dateDurationEnd.Value;

				if(radioDurationEndDate.Checked)
				{
					// Equal start and end dates are accepted. Only an end date earlier than the
					// start blocks moving forwards, and only when an end date is in use.
					if(startDate.CompareTo(endDate) > 0)
					{
                        Functions.ShowMessageBox(this, "Varighed: Slutdato skal være større end eller lig med Startdato", "Fejl i Kørselskalender oplysninger", MessageBoxIcon.Warning);
						retVal = false;
					}
				}
			}

			return retVal;
		}
		#endregion

		private void ScheduleDatawarehouseUpdateDialog_Load(object sender, EventArgs e)
		{
			// Hosts the first editor when the page loads. GetOccursDialog reads from
			// _jobScheduleInfo, so that field must already be set.
			ShowOccursControl();
		}

		private void radioDayStartTime_CheckedChanged(object sender, EventArgs e)
		{
			// The fixed start-time picker is editable only in fixed-time mode.
			dateDayStartDate.Enabled = radioDayStartTime.Checked;
		}

		private void radioDayStartInterval_CheckedChanged(object sender, EventArgs e)
		{
			// NumericUpDown does not have Minimum-Maximum defined. That's why we define some here.
			nupDayStartEvery.Enabled = radioDayStartInterval.Checked;
			// Without a minimum the interval could be zero.
			nupDayStartEvery.Minimum = 1;

			// The unit and the time window stay locked from WeeklyLevel upwards, so only the count
			// can change there.
			cbbDayStartEvery.Enabled = radioDayStartInterval.Checked && (_jobScheduleInfo.Level < JobScheduleSecurityLevel.WeeklyLevel);

			if(cbbDayStartEvery.SelectedItem != null)
			{
				// Hours are capped at 24 and any other unit at 60. For example, switching from 45
				// minutes to hours clamps the value to 24.
				if((JobScheduleDailyUpdateFrequency) ((EnumToStringClass)cbbDayStartEvery.SelectedItem).EnumType == JobScheduleDailyUpdateFrequency.Hour)
				{
					nupDayStartEvery.Maximum = 24;
				}
				else
				{
					nupDayStartEvery.Maximum = 60;
				}
			}
			// The clamp runs even when no unit is selected, against whatever Maximum was last set.
			if(nupDayStartEvery.Value > nupDayStartEvery.Maximum)
			{
				nupDayStartEvery.Value = nupDayStartEvery.Maximum;
			}

			dateDayEveryStartDate.Enabled = radioDayStartInterval.Checked && (_jobScheduleInfo.Level < JobScheduleSecurityLevel.WeeklyLevel);
			dateDayEveryEndDate.Enabled = radioDayStartInterval.Checked && (_jobScheduleInfo.Level < JobScheduleSecurityLevel.WeeklyLevel);
		}

		private void radioOccursOnce_CheckedChanged(object sender, EventArgs e)
		{
			// A one-time run has no daily frequency or duration, so both groups are disabled.
			grpDailyFrequency.Enabled = ! radioOccursOnce.Checked;
			grpDuration.Enabled = ! radioOccursOnce.Checked;
			// CheckedChanged fires both when this radio is checked and when it is unchecked, so
			// switching frequency can call ShowOccursControl more than once.
			ShowOccursControl();
		}

		private void radioOccursDaily_CheckedChanged(object sender, EventArgs e)
		{
			ShowOccursControl();
		}

		private void radioOccursWeekly_CheckedChanged(object sender, EventArgs e)
		{
			ShowOccursControl();
		}

		private void radioOccursMonthly_CheckedChanged(object sender, EventArgs e)
		{
			ShowOccursControl();
		}

		private void radioDurationNoEndDate_CheckedChanged(object sender, EventArgs e)
		{
			// Only radioDurationNoEndDate has this handler, but the two radios in grpDuration
			// toggle together, so it also runs when Slutdato is chosen.
			dateDurationEnd.Enabled = radioDurationEndDate.Checked;
		}

		private void ShowOccursControl()
		{
			// The current editor's values are saved into _jobScheduleInfo before it is removed, so
			// switching frequency and back keeps the edits.
			if(_currentOccursDialog != null)
			{
				GetUpdateFrequencyBoundData();
				pnlOccursFrequency.Controls.Remove(_currentOccursDialog);
			}

			// GetOccursDialog also sets _currentJobScheduleUpdateFrequency, which the next save of
			// this editor depends on.
			_currentOccursDialog = GetOccursDialog();
			if(_currentOccursDialog != null)
			{
				pnlOccursFrequency.Controls.Add(_currentOccursDialog);
			}
			else
			{
				// Reached only if no frequency radio is checked. The designer checks "Daily" by
				// default to prevent this.
				throw new InvariantException("Returned no currentOccursDialog.");
			}
		}

		private UserControl GetOccursDialog()
		{
			if(radioOccursOnce.Checked)
			{
				_currentJobScheduleUpdateFrequency = JobScheduleUpdateFrequency.Once;
				// Each editor receives the matching sub-info from
				// _jobScheduleInfo.UpdateFrequency, and GetUpdateFrequencyBoundData later reads it
				// back from the same property.
				return new ScheduleControls.ScheduleUccursOnceControl(_jobScheduleInfo.UpdateFrequency.ScheduleUccursOnceInfo)
				{
					JobScheduleUccursOnceInfo = _jobScheduleInfo.UpdateFrequency.ScheduleUccursOnceInfo
				};
			}

			if(radioOccursDaily.Checked)
			{
				_currentJobScheduleUpdateFrequency = JobScheduleUpdateFrequency.Daily;

				ScheduleControls.ScheduleUccursDailyControl ucOccursDaily = new GARRORIO.InternalPlugins.InternalEndPlugin.ScheduleControls.ScheduleUccursDailyControl(_jobScheduleInfo.UpdateFrequency.ScheduleUccursDailyInfo);

				ucOccursDaily.JobScheduleUccursDailyInfo = _jobScheduleInfo.UpdateFrequency.ScheduleUccursDailyInfo;

				// From WeeklyLevel upwards, the day interval cannot exceed the stored value, and
				// from IntervalLevel upwards neither can the start-every count.
				if(_jobScheduleInfo.Level >= JobScheduleSecurityLevel.WeeklyLevel)
				{
					// For example, a stored interval of 3 days at WeeklyLevel lets the user choose
					// at most 3.
					ucOccursDaily.Maximum = _jobScheduleInfo.UpdateFrequency.ScheduleUccursDailyInfo.UpdateFrequencyDays;
				}

				if(_jobScheduleInfo.Level >= JobScheduleSecurityLevel.IntervalLevel)
				{
					// This cap sits on the page's own count field, not on the daily editor.
					// cbbDayStartEvery_SelectedIndexChanged and
					// radioDayStartInterval_CheckedChanged overwrite Maximum with 24 or 60
					// whenever they run.
					nupDayStartEvery.Maximum = _jobScheduleInfo.DailyFrequency.StartEachFrequency;
				}

				return ucOccursDaily;
			}

			if(radioOccursWeekly.Checked)
			{
				_currentJobScheduleUpdateFrequency = JobScheduleUpdateFrequency.Weekly;
				return new ScheduleControls.ScheduleUccursWeeklyControl(_jobScheduleInfo.UpdateFrequency.ScheduleUccursWeeklyInfo)
				{
					JobScheduleUccursWeeklyInfo = _jobScheduleInfo.UpdateFrequency.ScheduleUccursWeeklyInfo
				};
			}

			if(radioOccursMonthly.Checked)
			{
				_currentJobScheduleUpdateFrequency = JobScheduleUpdateFrequency.Monthly;
				return new ScheduleControls.ScheduleUccursMonthlyControl(_jobScheduleInfo.UpdateFrequency.ScheduleUccursMonthlyInfo)
				{
					JobScheduleUccursMonthlyInfo = _jobScheduleInfo.UpdateFrequency.ScheduleUccursMonthlyInfo
				};
			}

			// Reached when no frequency radio is checked. ShowOccursControl turns this into an
			// InvariantException.
			return null;
		}

		private void GetUpdateFrequencyBoundData()
		{
			if(_currentOccursDialog != null)
			{
				// Only the info for the currently shown frequency is copied back. The other
				// frequencies keep their stored values.
				_jobScheduleInfo.UpdateFrequency.UpdateFrequency = _currentJobScheduleUpdateFrequency;
				// Each cast relies on the hosted editor's type matching
				// _currentJobScheduleUpdateFrequency. GetOccursDialog sets both together.
				switch(_currentJobScheduleUpdateFrequency)
				{
					case JobScheduleUpdateFrequency.Daily:
					{
						_jobScheduleInfo.UpdateFrequency.ScheduleUccursDailyInfo = ((GARRORIO.InternalPlugins.InternalEndPlugin.ScheduleControls.ScheduleUccursDailyControl)_currentOccursDialog).JobScheduleUccursDailyInfo;
						break;
					}
					case JobScheduleUpdateFrequency.Weekly:
					{
						_jobScheduleInfo.UpdateFrequency.ScheduleUccursWeeklyInfo = ((GARRORIO.InternalPlugins.InternalEndPlugin.ScheduleControls.ScheduleUccursWeeklyControl)_currentOccursDialog).JobScheduleUccursWeeklyInfo;
						break;
					}
					case JobScheduleUpdateFrequency.Once:
					{
						_jobScheduleInfo.UpdateFrequency.ScheduleUccursOnceInfo = ((GARRORIO.InternalPlugins.InternalEndPlugin.ScheduleControls.ScheduleUccursOnceControl)_currentOccursDialog).JobScheduleUccursOnceInfo;
						break;
					}
					case JobScheduleUpdateFrequency.Monthly:
					{
						_jobScheduleInfo.UpdateFrequency.ScheduleUccursMonthlyInfo = ((GARRORIO.InternalPlugins.InternalEndPlugin.ScheduleControls.ScheduleUccursMonthlyControl)_currentOccursDialog).JobScheduleUccursMonthlyInfo;
						break;
					}
				}
			}
		}

		private IJobScheduleDurationInfo GetDurationBoundData()
		{
			// A new object is built on each call, so the duration object previously held by the
			// schedule is not changed.
			JobScheduleDurationInfo jobsDurationInfo = new JobScheduleDurationInfo();

			jobsDurationInfo.StartDate = dateDurationStart.Value;
			jobsDurationInfo.EndDate = dateDurationEnd.Value;
			jobsDurationInfo.UseEndDate = radioDurationEndDate.Checked;

			return jobsDurationInfo;
		}

		private IJobScheduleDailyFrequencyInfo GetDailyFrequencyBoundData()
		{
			JobScheduleDailyFrequencyInfo jobsDailyFrequencyInfo = new JobScheduleDailyFrequencyInfo();

			jobsDailyFrequencyInfo.UseOccursEach = radioDayStartInterval.Checked;
			jobsDailyFrequencyInfo.StartTime = dateDayStartDate.Value;
			// DecimalPlaces is left at its default of zero, so the value is whole and ToInt32
			// loses nothing.
			jobsDailyFrequencyInfo.StartEachFrequency = decimal.ToInt32(nupDayStartEvery.Value);
			// Assumes an item is selected. SetDailyFrequencyBoundData selects the one matching the
			// stored type.
			jobsDailyFrequencyInfo.StartEachFrequencyType = (JobScheduleDailyUpdateFrequency)((EnumToStringClass)cbbDayStartEvery.SelectedItem).EnumType;
			jobsDailyFrequencyInfo.StartEachStartTime = dateDayEveryStartDate.Value;
			jobsDailyFrequencyInfo.StartEachEndTime = dateDayEveryEndDate.Value;

			return jobsDailyFrequencyInfo;
		}

		private void btnStartSQLAgent_Click(object sender, EventArgs e)
		{
			// The button is disabled before the start attempt, and a failure is swallowed
			// silently.
			btnStartSQLAgent.Enabled = false;

			try
			{
				// Resolves the instance suffix the same way as StartDisplay, so "host/inst"
				// targets "$inst" and a plain host targets the default service.
				ISQLServer sqlServerObject = GARRORIO.ServiceFacade.ServiceLocator.DatabaseServerLogicInternal().GetSQLServer(_stateController.SQLServerInfo, true);

				string sqlServerName = _stateController.SQLServerInfo.ServerName;

				string instanceName = "";
				if(sqlServerName.IndexOf("/") > -1)
				{
					string[] sqlServerSeed = sqlServerName.Split('/');
					instanceName = "$" + sqlServerSeed[1].Replace("'", "''");
				}

                // The returned rows are not inspected. Only an exception is treated as failure.
                sqlServerObject.DatabaseMaster.ExecuteWithResults(Const.SQL_HENT_XP_SERVICECONTROL_START.Replace("#instanceName#", instanceName));

				// Run-now is re-enabled only when the start command did not throw. The warning
				// label is not refreshed here.
				chkRunNow.Enabled=true;
			}
			catch(Exception)
			{
			}

		}

		private void cbbDayStartEvery_SelectedIndexChanged(object sender, EventArgs e)
		{
			// Get the Maximum nupDayStartEvery values
			if((JobScheduleDailyUpdateFrequency) ((EnumToStringClass)cbbDayStartEvery.SelectedItem).EnumType == JobScheduleDailyUpdateFrequency.Hour)
			{
				nupDayStartEvery.Maximum = 24;
			}
			else
			{
				nupDayStartEvery.Maximum = 60;
			}
			if(nupDayStartEvery.Value > nupDayStartEvery.Maximum)
			{
				nupDayStartEvery.Value = nupDayStartEvery.Maximum;
			}
		}
	}
}
