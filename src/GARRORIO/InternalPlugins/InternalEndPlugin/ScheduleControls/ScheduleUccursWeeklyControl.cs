/*
 * Edits a weekly schedule info object: an interval of 1..52 weeks and a set of weekdays chosen
 * with seven check boxes. BindData pushes the held info into the controls on Load, on the property
 * setter, or when called directly. The property getter rebuilds WeeklyInterval and the WeekDays
 * hashtable from the controls, writes them into that same info object and returns it.
 */
using System;
using System.Collections;
using System.Windows.Forms;
using GARRORIO.Interfaces.Info.JobSchedule;
using GARRORIO.Common;

namespace GARRORIO.InternalPlugins.InternalEndPlugin.ScheduleControls
{
	/// <summary>
	/// Summary description for ScheduleUccursWeeklyControl.
	/// </summary>
	public class ScheduleUccursWeeklyControl : System.Windows.Forms.UserControl
	{
		/// <summary>
		/// The getter mutates this instance and its WeekDays table in place, so the caller's object
		/// carries the edits.
		/// </summary>
		private IJobScheduleUccursWeeklyInfo _jobScheduleUccursWeeklyInfo;

		#region Label var's
		private System.Windows.Forms.Label label2;
		private System.Windows.Forms.NumericUpDown nupDayOccurs;
		private System.Windows.Forms.Label label3;
		private System.Windows.Forms.CheckBox chkMonday;
		private System.Windows.Forms.CheckBox chkTuesday;
		private System.Windows.Forms.CheckBox chkWednesday;
		private System.Windows.Forms.CheckBox chkThursday;
		private System.Windows.Forms.CheckBox chkFriday;
		private System.Windows.Forms.CheckBox chkSaturday;
		private System.Windows.Forms.CheckBox chkSunday;
		#endregion 

		private System.ComponentModel.Container components;

		#region Constructors

		/// <summary>
		/// Binding is deferred to Load, so the info must be non-null before the control loads.
		/// </summary>
		public ScheduleUccursWeeklyControl(IJobScheduleUccursWeeklyInfo jobScheduleUccursWeeklyInfo)
		{
			// This call is required by the Windows.Forms Designer.
			InitializeComponent();
			_jobScheduleUccursWeeklyInfo = jobScheduleUccursWeeklyInfo;
		}

		#endregion 

		#region Dispose

		protected override void Dispose( bool disposing )
		{
			if( disposing )
			{
				if (components != null) 
				{
					components.Dispose();
				}
			}
			base.Dispose( disposing );
		}

		#endregion 

		#region Component Designer generated code
		/// <summary>
		/// Required method for Designer support - do not modify 
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			this.label2 = new System.Windows.Forms.Label();
			this.nupDayOccurs = new System.Windows.Forms.NumericUpDown();
			this.label3 = new System.Windows.Forms.Label();
			this.chkMonday = new System.Windows.Forms.CheckBox();
			this.chkTuesday = new System.Windows.Forms.CheckBox();
			this.chkWednesday = new System.Windows.Forms.CheckBox();
			this.chkThursday = new System.Windows.Forms.CheckBox();
			this.chkFriday = new System.Windows.Forms.CheckBox();
			this.chkSaturday = new System.Windows.Forms.CheckBox();
			this.chkSunday = new System.Windows.Forms.CheckBox();
			((System.ComponentModel.ISupportInitialize)(this.nupDayOccurs)).BeginInit();
			this.SuspendLayout();
			// 
			// label2
			// 
			this.label2.Location = new System.Drawing.Point(104, 18);
			this.label2.Name = "label2";
			this.label2.Size = new System.Drawing.Size(64, 16);
			this.label2.TabIndex = 10;
			this.label2.Text = "uge, på:";
			// 
			// nupDayOccurs
			// 
			this.nupDayOccurs.Location = new System.Drawing.Point(56, 16);
			this.nupDayOccurs.Maximum = new decimal(new int[] {
																  52,
																  0,
																  0,
																  0});
			this.nupDayOccurs.Minimum = new decimal(new int[] {
																  1,
																  0,
																  0,
																  0});
			this.nupDayOccurs.Name = "nupDayOccurs";
			this.nupDayOccurs.Size = new System.Drawing.Size(40, 20);
			this.nupDayOccurs.TabIndex = 9;
			this.nupDayOccurs.Value = new decimal(new int[] {
																1,
																0,
																0,
																0});
			// 
			// label3
			// 
			this.label3.Location = new System.Drawing.Point(16, 18);
			this.label3.Name = "label3";
			this.label3.Size = new System.Drawing.Size(32, 16);
			this.label3.TabIndex = 8;
			this.label3.Text = "Hver";
			// 
			// chkMonday
			// 
			this.chkMonday.Location = new System.Drawing.Point(16, 48);
			this.chkMonday.Name = "chkMonday";
			this.chkMonday.Size = new System.Drawing.Size(48, 24);
			this.chkMonday.TabIndex = 11;
			this.chkMonday.Text = "man";
			// 
			// chkTuesday
			// 
			this.chkTuesday.Location = new System.Drawing.Point(72, 48);
			this.chkTuesday.Name = "chkTuesday";
			this.chkTuesday.Size = new System.Drawing.Size(48, 24);
			this.chkTuesday.TabIndex = 12;
			this.chkTuesday.Text = "tir";
			// 
			// chkWednesday
			// 
			this.chkWednesday.Location = new System.Drawing.Point(128, 48);
			this.chkWednesday.Name = "chkWednesday";
			this.chkWednesday.Size = new System.Drawing.Size(48, 24);
			this.chkWednesday.TabIndex = 13;
			this.chkWednesday.Text = "ons";
			// 
			// chkThursday
			// 
			this.chkThursday.Location = new System.Drawing.Point(184, 48);
			this.chkThursday.Name = "chkThursday";
			this.chkThursday.Size = new System.Drawing.Size(48, 24);
			this.chkThursday.TabIndex = 14;
			this.chkThursday.Text = "tor";
			// 
			// chkFriday
			// 
			this.chkFriday.Location = new System.Drawing.Point(232, 48);
			this.chkFriday.Name = "chkFriday";
			this.chkFriday.Size = new System.Drawing.Size(48, 24);
			this.chkFriday.TabIndex = 15;
			this.chkFriday.Text = "fre";
			// 
			// chkSaturday
			// 
			this.chkSaturday.Location = new System.Drawing.Point(280, 48);
			this.chkSaturday.Name = "chkSaturday";
			this.chkSaturday.Size = new System.Drawing.Size(48, 24);
			this.chkSaturday.TabIndex = 16;
			this.chkSaturday.Text = "lør";
			// 
			// chkSunday
			// 
			this.chkSunday.Location = new System.Drawing.Point(328, 48);
			this.chkSunday.Name = "chkSunday";
			this.chkSunday.Size = new System.Drawing.Size(48, 24);
			this.chkSunday.TabIndex = 17;
			this.chkSunday.Text = "søn";
			// 
			// ScheduleUccursWeeklyControl
			// 
			this.Controls.Add(this.chkSunday);
			this.Controls.Add(this.chkSaturday);
			this.Controls.Add(this.chkFriday);
			this.Controls.Add(this.chkThursday);
			this.Controls.Add(this.chkWednesday);
			this.Controls.Add(this.chkTuesday);
			this.Controls.Add(this.chkMonday);
			this.Controls.Add(this.label2);
			this.Controls.Add(this.nupDayOccurs);
			this.Controls.Add(this.label3);
			this.Name = "ScheduleUccursWeeklyControl";
			this.Size = new System.Drawing.Size(544, 100);
			this.Load += new EventHandler(this.ScheduleUccursWeeklyControl_Load);
			((System.ComponentModel.ISupportInitialize)(this.nupDayOccurs)).EndInit();
			this.ResumeLayout(false);
		}
		#endregion

		/// <summary>
		/// Binds the info that was supplied to the constructor.
		/// </summary>
		private void ScheduleUccursWeeklyControl_Load(object sender, EventArgs e)
		{
			BindData();
		}
		
		#region Property

		/// <summary>
		/// Property JobScheduleUccursWeeklyInfo
		/// </summary>
		public IJobScheduleUccursWeeklyInfo JobScheduleUccursWeeklyInfo
		{
			get 
			{
				// The spinner limits the interval to 1..52 weeks.
				_jobScheduleUccursWeeklyInfo.WeeklyInterval = Decimal.ToInt32(nupDayOccurs.Value);
				
				// Clearing first drops days that have been unchecked since the last read. It also
				// keeps Hashtable.Add from throwing on a key that is already present.
				_jobScheduleUccursWeeklyInfo.WeekDays.Clear();	

				// For example, with Monday and Friday checked, the table ends with exactly two
				// entries, Mandag and Fredag.
				if(chkMonday.Checked) 
				{
					// Each day is stored with the WeekDays member as both key and value. BindData
					// looks days up by key.
					_jobScheduleUccursWeeklyInfo.WeekDays.Add(WeekDays.Mandag, WeekDays.Mandag);
				}

				if(chkTuesday.Checked) 
				{
					_jobScheduleUccursWeeklyInfo.WeekDays.Add(WeekDays.Tirsdag, WeekDays.Tirsdag);
				}

				if(chkWednesday.Checked) 
				{
					_jobScheduleUccursWeeklyInfo.WeekDays.Add(WeekDays.Onsdag, WeekDays.Onsdag);
				}

				if(chkThursday.Checked) 
				{
					_jobScheduleUccursWeeklyInfo.WeekDays.Add(WeekDays.Torsdag, WeekDays.Torsdag);
				}

				if(chkFriday.Checked) 
				{
					_jobScheduleUccursWeeklyInfo.WeekDays.Add(WeekDays.Fredag, WeekDays.Fredag);
				}

				if(chkSaturday.Checked) 
				{
					_jobScheduleUccursWeeklyInfo.WeekDays.Add(WeekDays.Lørdag, WeekDays.Lørdag);
				}

				if(chkSunday.Checked) 
				{
					_jobScheduleUccursWeeklyInfo.WeekDays.Add(WeekDays.Søndag, WeekDays.Søndag);
				}

				// This is the same object that was passed in, now updated.
				return _jobScheduleUccursWeeklyInfo;
			}
			
			set 
			{ 
				_jobScheduleUccursWeeklyInfo = value;
				// Rebinds at once, replacing any unsaved check box edits with the new info's
				// values.
				BindData();
			}
		}
		#endregion 

		/// <summary>
		/// Only reads the info and never writes back. A direct call discards the current check box
		/// and spinner state in favour of what the info holds.
		/// </summary>
		public void BindData()
		{
			// WeeklyInterval must be in 1..52, or NumericUpDown throws
			// ArgumentOutOfRangeException.
			nupDayOccurs.Value = _jobScheduleUccursWeeklyInfo.WeeklyInterval;

			// Hashtable.Contains tests keys only, so a day counts as selected whatever value is
			// stored under it.
			Hashtable weekDays = _jobScheduleUccursWeeklyInfo.WeekDays;

			// Each box is set to match the table. A day missing from the table is unchecked.
			chkMonday.Checked = weekDays.Contains(WeekDays.Mandag);
			chkTuesday.Checked = weekDays.Contains(WeekDays.Tirsdag);
			chkWednesday.Checked = weekDays.Contains(WeekDays.Onsdag);
			chkThursday.Checked = weekDays.Contains(WeekDays.Torsdag);
			chkFriday.Checked = weekDays.Contains(WeekDays.Fredag);
			chkSaturday.Checked = weekDays.Contains(WeekDays.Lørdag);
			chkSunday.Checked = weekDays.Contains(WeekDays.Søndag);
		}
	}
}
