/*
 * A WinForms user control that edits how many days apart a job runs, using a single spin box
 * limited to 1 through 366 unless Maximum is changed. The info object passed in is kept in a
 * field. The property setter and the Load event copy its UpdateFrequencyDays into the spin box.
 * Reading the property copies the spin box value back into that same object and returns it.
 */
using System;
using System.Windows.Forms;
using GARRORIO.Interfaces.Info.JobSchedule;

namespace GARRORIO.InternalPlugins.InternalEndPlugin.ScheduleControls
{
	/// <summary>
	/// Summary description for ScheduleUccursDailyControl.
	/// </summary>
	public class ScheduleUccursDailyControl : System.Windows.Forms.UserControl
	{
		private IJobScheduleUccursDailyInfo _jobScheduleUccursDailyInfo;

		#region Label var's

		private System.Windows.Forms.Label label1;
		private System.Windows.Forms.NumericUpDown nupDayOccurs;
		private System.Windows.Forms.Label label2;

		#endregion 

		private System.ComponentModel.Container components;

		/// <summary>
		/// Maximum udførelse
		/// </summary>
		public int Maximum
		{
			get { return Decimal.ToInt32(nupDayOccurs.Maximum); }
			// The four-int decimal form takes value as the low 32 bits with zero scale and
			// positive sign, so 30 gives a maximum of 30.
			set { nupDayOccurs.Maximum = new decimal(new int[]{value, 0, 0, 0}); }
		}

		#region Constructors

		public ScheduleUccursDailyControl(IJobScheduleUccursDailyInfo jobScheduleUccursDailyInfo)
		{
			// This call is required by the Windows.Forms Designer.
			InitializeComponent();
			// Only stored here; the Load handler shows its value once the control is loaded.
			_jobScheduleUccursDailyInfo = jobScheduleUccursDailyInfo;
		}

		#endregion 

		/// <summary>
		/// Property JobScheduleUccursDailyInfo
		/// </summary>
		public IJobScheduleUccursDailyInfo JobScheduleUccursDailyInfo
		{
			get  
			{
				// Every read writes the spin box value into the held object, so callers get the
				// same instance, changed.
				_jobScheduleUccursDailyInfo.UpdateFrequencyDays = Decimal.ToInt32(nupDayOccurs.Value);
				return _jobScheduleUccursDailyInfo; 
			}
			set { _jobScheduleUccursDailyInfo = value; 
					BindData();
			}
			
		}
		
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
			this.label1 = new System.Windows.Forms.Label();
			this.nupDayOccurs = new System.Windows.Forms.NumericUpDown();
			this.label2 = new System.Windows.Forms.Label();
			((System.ComponentModel.ISupportInitialize)(this.nupDayOccurs)).BeginInit();
			this.SuspendLayout();
			// 
			// label1
			// 
			this.label1.Location = new System.Drawing.Point(16, 16);
			this.label1.Name = "label1";
			this.label1.Size = new System.Drawing.Size(32, 16);
			this.label1.TabIndex = 5;
			this.label1.Text = "Hver";
			// 
			// nupDayOccurs
			// 
			this.nupDayOccurs.Location = new System.Drawing.Point(56, 14);
			this.nupDayOccurs.Maximum = new decimal(new int[] {
																  366,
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
			this.nupDayOccurs.TabIndex = 6;
			this.nupDayOccurs.Value = new decimal(new int[] {
																1,
																0,
																0,
																0});
			// 
			// label2
			// 
			this.label2.Location = new System.Drawing.Point(104, 16);
			this.label2.Name = "label2";
			this.label2.Size = new System.Drawing.Size(40, 16);
			this.label2.TabIndex = 7;
			this.label2.Text = "dag";
			// 
			// ScheduleUccursDailyControl
			// 
			this.Controls.Add(this.label2);
			this.Controls.Add(this.nupDayOccurs);
			this.Controls.Add(this.label1);
			this.Name = "ScheduleUccursDailyControl";
			this.Size = new System.Drawing.Size(544, 100);
			this.Load += new EventHandler(this.ScheduleUccursDailyControl_Load);
			((System.ComponentModel.ISupportInitialize)(this.nupDayOccurs)).EndInit();
			this.ResumeLayout(false);
		}
		#endregion

		private void ScheduleUccursDailyControl_Load(object sender, EventArgs e)
		{
			BindData();
		}

		public void BindData()
		{
			// NumericUpDown throws ArgumentOutOfRangeException when given a value outside
			// Minimum..Maximum, so a stored 0, or 400 under the default bounds, fails here.
			nupDayOccurs.Value = _jobScheduleUccursDailyInfo.UpdateFrequencyDays;
		}
	}
}
