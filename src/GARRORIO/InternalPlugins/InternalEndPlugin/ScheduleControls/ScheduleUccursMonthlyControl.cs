/*
 * Edits a monthly schedule info object through one of two options: a fixed day number every N
 * months, or a chosen weekday and "every" entry every N months. BindData copies the held info into
 * the controls. It runs on Load and whenever the property setter assigns a new info. The property
 * getter copies the controls back into that same info object and returns it. The two radio
 * handlers keep only the inputs of the checked option enabled.
 */
using System;
using System.Windows.Forms;
using GARRORIO.Interfaces.Info.JobSchedule;
using GARRORIO.Common;

namespace GARRORIO.InternalPlugins.InternalEndPlugin.ScheduleControls
{
	/// <summary>
	/// Summary description for ScheduleUccursMonthlyControl.
	/// </summary>
	public class ScheduleUccursMonthlyControl : System.Windows.Forms.UserControl
	{
		/// <summary>
		/// The getter writes into this instance and returns it, so the caller's object is changed
		/// in place rather than replaced by a copy.
		/// </summary>
		private IJobScheduleUccursMonthlyInfo _jobScheduleUccursMonthlyInfo;
		#region Label var's

		private System.Windows.Forms.Label label1;
		private System.Windows.Forms.RadioButton radioDayNo;
		private System.Windows.Forms.RadioButton radioEvery;
		private System.Windows.Forms.Label label2;
		private System.Windows.Forms.Label label3;
		private System.Windows.Forms.Label label4;
		private System.Windows.Forms.NumericUpDown nupDayEveryMonth;
		private System.Windows.Forms.ComboBox cbbEvery;
		private System.Windows.Forms.ComboBox cbbEveryDayNames;
		private System.Windows.Forms.NumericUpDown nupEveryMonth;
		private System.Windows.Forms.NumericUpDown nupDayEveryDayNo;

		#endregion 

		private System.ComponentModel.Container components;

		#region Constructors

		/// <summary>
		/// The controls keep their designer defaults until Load calls BindData, so the info must be
		/// non-null by then.
		/// </summary>
		public ScheduleUccursMonthlyControl(IJobScheduleUccursMonthlyInfo jobScheduleUccursMonthlyInfo)
		{
			// This call is required by the Windows.Forms Designer.
			InitializeComponent();
			_jobScheduleUccursMonthlyInfo = jobScheduleUccursMonthlyInfo;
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
			this.label1 = new System.Windows.Forms.Label();
			this.nupDayEveryMonth = new System.Windows.Forms.NumericUpDown();
			this.nupDayEveryDayNo = new System.Windows.Forms.NumericUpDown();
			this.radioDayNo = new System.Windows.Forms.RadioButton();
			this.radioEvery = new System.Windows.Forms.RadioButton();
			this.label2 = new System.Windows.Forms.Label();
			this.cbbEvery = new System.Windows.Forms.ComboBox();
			this.cbbEveryDayNames = new System.Windows.Forms.ComboBox();
			this.nupEveryMonth = new System.Windows.Forms.NumericUpDown();
			this.label3 = new System.Windows.Forms.Label();
			this.label4 = new System.Windows.Forms.Label();
			((System.ComponentModel.ISupportInitialize)(this.nupDayEveryMonth)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.nupDayEveryDayNo)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.nupEveryMonth)).BeginInit();
			this.SuspendLayout();
			// 
			// label1
			// 
			this.label1.Location = new System.Drawing.Point(200, 18);
			this.label1.Name = "label1";
			this.label1.Size = new System.Drawing.Size(40, 16);
			this.label1.TabIndex = 5;
			this.label1.Text = "måned";
			// 
			// nupDayEveryMonth
			// 
			this.nupDayEveryMonth.Location = new System.Drawing.Point(152, 16);
			this.nupDayEveryMonth.Maximum = new decimal(new int[] {
																	  99,
																	  0,
																	  0,
																	  0});
			this.nupDayEveryMonth.Minimum = new decimal(new int[] {
																	  1,
																	  0,
																	  0,
																	  0});
			this.nupDayEveryMonth.Name = "nupDayEveryMonth";
			this.nupDayEveryMonth.Size = new System.Drawing.Size(40, 20);
			this.nupDayEveryMonth.TabIndex = 6;
			this.nupDayEveryMonth.Value = new decimal(new int[] {
																	1,
																	0,
																	0,
																	0});
			// 
			// nupDayEveryDayNo
			// 
			this.nupDayEveryDayNo.Location = new System.Drawing.Point(64, 16);
			this.nupDayEveryDayNo.Maximum = new decimal(new int[] {
																	  31,
																	  0,
																	  0,
																	  0});
			this.nupDayEveryDayNo.Minimum = new decimal(new int[] {
																	  1,
																	  0,
																	  0,
																	  0});
			this.nupDayEveryDayNo.Name = "nupDayEveryDayNo";
			this.nupDayEveryDayNo.Size = new System.Drawing.Size(40, 20);
			this.nupDayEveryDayNo.TabIndex = 7;
			this.nupDayEveryDayNo.Value = new decimal(new int[] {
																	1,
																	0,
																	0,
																	0});
			// 
			// radioDayNo
			// 
			this.radioDayNo.Checked = true;
			this.radioDayNo.Location = new System.Drawing.Point(16, 14);
			this.radioDayNo.Name = "radioDayNo";
			this.radioDayNo.Size = new System.Drawing.Size(48, 24);
			this.radioDayNo.TabIndex = 8;
			this.radioDayNo.TabStop = true;
			this.radioDayNo.Text = "Dag";
			this.radioDayNo.CheckedChanged += new System.EventHandler(this.radioDayNo_CheckedChanged);
			// 
			// radioEvery
			// 
			this.radioEvery.Location = new System.Drawing.Point(16, 44);
			this.radioEvery.Name = "radioEvery";
			this.radioEvery.Size = new System.Drawing.Size(48, 24);
			this.radioEvery.TabIndex = 9;
			this.radioEvery.Text = "Hver";
			this.radioEvery.CheckedChanged += new System.EventHandler(this.radioEvery_CheckedChanged);
			// 
			// label2
			// 
			this.label2.Location = new System.Drawing.Point(112, 18);
			this.label2.Name = "label2";
			this.label2.Size = new System.Drawing.Size(32, 16);
			this.label2.TabIndex = 10;
			this.label2.Text = "i hver";
			// 
			// cbbEvery
			// 
			this.cbbEvery.Enabled = false;
			this.cbbEvery.Location = new System.Drawing.Point(64, 46);
			this.cbbEvery.Name = "cbbEvery";
			this.cbbEvery.Size = new System.Drawing.Size(72, 21);
			this.cbbEvery.TabIndex = 11;
			// 
			// cbbEveryDayNames
			// 
			this.cbbEveryDayNames.Enabled = false;
			this.cbbEveryDayNames.Location = new System.Drawing.Point(144, 46);
			this.cbbEveryDayNames.Name = "cbbEveryDayNames";
			this.cbbEveryDayNames.Size = new System.Drawing.Size(121, 21);
			this.cbbEveryDayNames.TabIndex = 12;
			this.cbbEveryDayNames.SelectedIndexChanged += new System.EventHandler(this.cbbEveryDayNames_SelectedIndexChanged);
			// 
			// nupEveryMonth
			// 
			this.nupEveryMonth.Enabled = false;
			this.nupEveryMonth.Location = new System.Drawing.Point(312, 46);
			this.nupEveryMonth.Maximum = new decimal(new int[] {
																   99,
																   0,
																   0,
																   0});
			this.nupEveryMonth.Minimum = new decimal(new int[] {
																   1,
																   0,
																   0,
																   0});
			this.nupEveryMonth.Name = "nupEveryMonth";
			this.nupEveryMonth.Size = new System.Drawing.Size(40, 20);
			this.nupEveryMonth.TabIndex = 14;
			this.nupEveryMonth.Value = new decimal(new int[] {
																 1,
																 0,
																 0,
																 0});
			// 
			// label3
			// 
			this.label3.Location = new System.Drawing.Point(360, 48);
			this.label3.Name = "label3";
			this.label3.Size = new System.Drawing.Size(40, 16);
			this.label3.TabIndex = 13;
			this.label3.Text = "måned";
			// 
			// label4
			// 
			this.label4.Location = new System.Drawing.Point(272, 48);
			this.label4.Name = "label4";
			this.label4.Size = new System.Drawing.Size(32, 16);
			this.label4.TabIndex = 15;
			this.label4.Text = "i hver";
			// 
			// ScheduleUccursMonthlyControl
			// 
			this.Controls.Add(this.label4);
			this.Controls.Add(this.nupEveryMonth);
			this.Controls.Add(this.label3);
			this.Controls.Add(this.cbbEveryDayNames);
			this.Controls.Add(this.cbbEvery);
			this.Controls.Add(this.label2);
			this.Controls.Add(this.radioEvery);
			this.Controls.Add(this.radioDayNo);
			this.Controls.Add(this.nupDayEveryDayNo);
			this.Controls.Add(this.nupDayEveryMonth);
			this.Controls.Add(this.label1);
			this.Name = "ScheduleUccursMonthlyControl";
			this.Size = new System.Drawing.Size(544, 100);
			this.Load += new EventHandler(this.ScheduleUccursMonthlyControl_Load);
			((System.ComponentModel.ISupportInitialize)(this.nupDayEveryMonth)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.nupDayEveryDayNo)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.nupEveryMonth)).EndInit();
			this.ResumeLayout(false);
		}
		#endregion

		/// <summary>
		/// Property JobScheduleUccursMonthlyInfo
		/// </summary>
		public IJobScheduleUccursMonthlyInfo JobScheduleUccursMonthlyInfo
		{
			get 
			{
				// All three spinner values are saved whichever option is checked, so the inactive
				// option's numbers persist too.
				_jobScheduleUccursMonthlyInfo.DayDayNumber = Decimal.ToInt32(nupDayEveryDayNo.Value);
				_jobScheduleUccursMonthlyInfo.DayMonthNumber = Decimal.ToInt32(nupDayEveryMonth.Value);
				_jobScheduleUccursMonthlyInfo.EveryMonthNumber = Decimal.ToInt32(nupEveryMonth.Value);
				// UseDay is true whenever the "Hver" option is not checked.
				_jobScheduleUccursMonthlyInfo.UseDay = !radioEvery.Checked;

				// Both enum values are written only when a weekday name and an "every" item are
				// selected. Otherwise the info keeps its earlier EveryWeekDay and EveryDayInMonthIndex.
				if(cbbEveryDayNames.SelectedItem !=null && cbbEvery.SelectedItem != null)
				{
					// BindData fills both lists only with EnumToStringClass wrappers, so EnumType
					// is the wrapped enum value, cast back to its own type here.
					_jobScheduleUccursMonthlyInfo.EveryWeekDay = (DayInMonth) ((cbbEveryDayNames.SelectedItem as EnumToStringClass).EnumType);
					_jobScheduleUccursMonthlyInfo.EveryDayInMonthIndex = (DayInMonthIndex) ((cbbEvery.SelectedItem as EnumToStringClass).EnumType);
				}

				return _jobScheduleUccursMonthlyInfo;
			}
			set 
			{ 
				_jobScheduleUccursMonthlyInfo = value;
				// Rebinds at once so the controls show the new info without waiting for Load.
				BindData();
			}
		}

		#region Radio keys

		/// <summary>
		/// Switching options raises CheckedChanged on both radios, checked and unchecked. Each
		/// handler manages only its own group of inputs.
		/// </summary>
		private void radioDayNo_CheckedChanged(object sender, EventArgs e)
		{
			// For example, checking "Hver" unchecks radioDayNo, so this handler disables both day
			// spinners while radioEvery's handler enables its three inputs.
			nupDayEveryDayNo.Enabled = radioDayNo.Checked;
			nupDayEveryMonth.Enabled = radioDayNo.Checked;
		}

		private void radioEvery_CheckedChanged(object sender, EventArgs e)
		{
			nupEveryMonth.Enabled = radioEvery.Checked;
			cbbEvery.Enabled = radioEvery.Checked;
			cbbEveryDayNames.Enabled = radioEvery.Checked;		
		}

		#endregion 

		/// <summary>
		/// Binds the info that was supplied to the constructor.
		/// </summary>
		private void ScheduleUccursMonthlyControl_Load(object sender, EventArgs e)
		{
			BindData();
		}

		/// <summary>
		/// Called from both Load and the property setter, so the combo boxes are cleared and
		/// refilled each time rather than appended to.
		/// </summary>
		private void BindData()
		{
			#region Populte cbbDailyCondition

			// The loop casts 0..n-1 to DayInMonth, which assumes members numbered from 0 without
			// gaps. A member with any other value never appears in the list.
			int numberWeekDay = Enum.GetValues(typeof(DayInMonth)).GetLength(0);
			
			// If the enum had no members, Clear is skipped and any existing items stay in the
			// list.
			if(numberWeekDay > 0)
			{
				cbbEveryDayNames.Items.Clear();
			}

			for(int i = 0; i < numberWeekDay; i++)
			{
				// With members numbered 0..6, the list gets seven items in value order, and the
				// stored one is selected.
				EnumToStringClass enumToStringClass = new EnumToStringClass((DayInMonth) i);
				cbbEveryDayNames.Items.Add(enumToStringClass);

				// A stored value outside 0..n-1 matches no item and leaves nothing selected.
				if(i == (int)_jobScheduleUccursMonthlyInfo.EveryWeekDay)
				{
					cbbEveryDayNames.SelectedItem = enumToStringClass;
				}
			}

            #endregion

			#region Populte combMonth

			// Same build-and-select scheme as the weekday list, applied to DayInMonthIndex.
			int numberEnum = Enum.GetValues(typeof(DayInMonthIndex)).GetLength(0);
			
			if(numberEnum > 0)
			{
				cbbEvery.Items.Clear();
			}

			for(int i = 0; i < numberEnum; i++)
			{
				EnumToStringClass enumToStringClass = new EnumToStringClass((DayInMonthIndex) i);
				cbbEvery.Items.Add(enumToStringClass);

				// Matching is by integer value, so the item that equals the stored index becomes
				// the selection.
				if(i == (int)_jobScheduleUccursMonthlyInfo.EveryDayInMonthIndex)
				{
					cbbEvery.SelectedItem = enumToStringClass;
				}
			}
			#endregion 

			// Values must fit the spinner ranges (day 1..31, months 1..99), or NumericUpDown
			// throws ArgumentOutOfRangeException.
			nupDayEveryDayNo.Value = _jobScheduleUccursMonthlyInfo.DayDayNumber;
			nupDayEveryMonth.Value = _jobScheduleUccursMonthlyInfo.DayMonthNumber;
			nupEveryMonth.Value = _jobScheduleUccursMonthlyInfo.EveryMonthNumber;
			// Both radios are set explicitly. Their CheckedChanged handlers then enable one group
			// of inputs and disable the other.
			radioDayNo.Checked = _jobScheduleUccursMonthlyInfo.UseDay;
			// If UseDay is true on the first bind, neither radio changes state and no handler
			// fires. The designer has already disabled cbbEvery, cbbEveryDayNames and
			// nupEveryMonth, which matches that state.
			radioEvery.Checked = !_jobScheduleUccursMonthlyInfo.UseDay;
			
		}

		private void cbbEveryDayNames_SelectedIndexChanged(object sender, EventArgs e)
		{
		
		}
	}
}
