/*
 * A WinForms user control that edits the single moment a job runs, split between a date picker and
 * a time-only picker with an up/down spinner. The info object passed in is kept in a field. The
 * property setter and the Load event copy its UpdateDateTime into both pickers. Reading the
 * property rebuilds that value from the two pickers into the same object before returning it.
 */
using System;
using System.Windows.Forms;
using GARRORIO.Interfaces.Info.JobSchedule;

namespace GARRORIO.InternalPlugins.InternalEndPlugin.ScheduleControls
{
	/// <summary>
	/// Summary description for ScheduleUccursOnceControl.
	/// </summary>
	public class ScheduleUccursOnceControl : System.Windows.Forms.UserControl
	{
		private IJobScheduleUccursOnceInfo _jobScheduleUccursOnceInfo;
		#region Label var's

		private System.Windows.Forms.Label label1;
		private System.Windows.Forms.Label label2;
		private System.Windows.Forms.DateTimePicker dateDurationStartDate;
		private System.Windows.Forms.DateTimePicker dateDurationStartTime;

		#endregion 

		private System.ComponentModel.Container components;

		#region Constructors

		public ScheduleUccursOnceControl(IJobScheduleUccursOnceInfo jobScheduleUccursOnceInfo)
		{
			// This call is required by the Windows.Forms Designer.
			InitializeComponent();
			// Only stored here; the Load handler fills the pickers from it later.
			_jobScheduleUccursOnceInfo = jobScheduleUccursOnceInfo;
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

		#region Property

		/// <summary>
		/// Property JobScheduleUccursOnceInfo
		/// </summary>
		public IJobScheduleUccursOnceInfo JobScheduleUccursOnceInfo
		{
			get 
			{
				// Takes the date part from one picker and the time part from the other, dropping
				// milliseconds, so a date of 5 March and a time of 14:30:15.250 give 5 March
				// 14:30:15.
				_jobScheduleUccursOnceInfo.UpdateDateTime = new DateTime(dateDurationStartDate.Value.Year, dateDurationStartDate.Value.Month, dateDurationStartDate.Value.Day,
						dateDurationStartTime.Value.Hour, dateDurationStartTime.Value.Minute, dateDurationStartTime.Value.Second);

				return _jobScheduleUccursOnceInfo;
			}
			
			set 
			{ 
				_jobScheduleUccursOnceInfo = value;
				BindData();
			}
		}
		#endregion 

		#region Component Designer generated code
		/// <summary>
		/// Required method for Designer support - do not modify 
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			this.dateDurationStartDate = new System.Windows.Forms.DateTimePicker();
			this.dateDurationStartTime = new System.Windows.Forms.DateTimePicker();
			this.label1 = new System.Windows.Forms.Label();
			this.label2 = new System.Windows.Forms.Label();
			this.SuspendLayout();
			// 
			// dateDurationStartDate
			// 
			this.dateDurationStartDate.Location = new System.Drawing.Point(64, 16);
			this.dateDurationStartDate.Name = "dateDurationStartDate";
			this.dateDurationStartDate.Size = new System.Drawing.Size(128, 20);
			this.dateDurationStartDate.TabIndex = 1;
			// 
			// dateDurationStartTime
			// 
			this.dateDurationStartTime.Format = System.Windows.Forms.DateTimePickerFormat.Time;
			this.dateDurationStartTime.Location = new System.Drawing.Point(64, 48);
			this.dateDurationStartTime.Name = "dateDurationStartTime";
			this.dateDurationStartTime.ShowUpDown = true;
			this.dateDurationStartTime.Size = new System.Drawing.Size(72, 20);
			this.dateDurationStartTime.TabIndex = 4;
			// 
			// label1
			// 
			this.label1.Location = new System.Drawing.Point(16, 18);
			this.label1.Name = "label1";
			this.label1.Size = new System.Drawing.Size(40, 16);
			this.label1.TabIndex = 5;
			this.label1.Text = "Dato";
			// 
			// label2
			// 
			this.label2.Location = new System.Drawing.Point(16, 50);
			this.label2.Name = "label2";
			this.label2.Size = new System.Drawing.Size(40, 16);
			this.label2.TabIndex = 6;
			this.label2.Text = "Tid";
			// 
			// ScheduleUccursOnceControl
			// 
			this.Controls.Add(this.label2);
			this.Controls.Add(this.label1);
			this.Controls.Add(this.dateDurationStartTime);
			this.Controls.Add(this.dateDurationStartDate);
			this.Name = "ScheduleUccursOnceControl";
			this.Size = new System.Drawing.Size(544, 100);
			this.Load += new EventHandler(this.ScheduleUccursOnceControl_Load);
			this.ResumeLayout(false);
		}
		#endregion

		private void ScheduleUccursOnceControl_Load(object sender, EventArgs e)
		{
			BindData();
		}

		private void BindData()
		{
			// Both pickers get the full value, and each shows only its own part through its
			// format; a value outside MinDate..MaxDate throws ArgumentOutOfRangeException.
			dateDurationStartDate.Value = _jobScheduleUccursOnceInfo.UpdateDateTime;
			dateDurationStartTime.Value = _jobScheduleUccursOnceInfo.UpdateDateTime;
		}
	}
}
