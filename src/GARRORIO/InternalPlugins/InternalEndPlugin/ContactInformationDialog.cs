/*
 * A wizard step that gathers contact details for registering a data warehouse and keeps them in
 * step data across navigation. The constructor fills both drop-downs from comma-separated
 * configuration strings. StartDisplay passes each control and its Name to GetInfoData, and
 * EndDisplay passes the same pairs to SetInfoData, so renaming a control changes the key used in
 * both directions. ValidateTermination holds back forward navigation until the required fields are
 * filled, and the mobile box strips disallowed characters as the user types.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;

using GARRORIO.Common;
using GARRORIO.Framework.Classes;
using GARRORIO.Framework.Common;
using GARRORIO.Framework.Interface;
using GARRORIO.Interface.Common;
using System.Text.RegularExpressions;

namespace GARRORIO.InternalPlugins.InternalEndPlugin
{
    public partial class ContactInformationDialog : GARRORIOBaseDialog, ILDVDialog
    {
        #region Private variables

        private IStateController _stateController;

        #endregion Private variables
        #region Constructors

        public ContactInformationDialog(GARRORIOPluginInfo pluginInfo, IStateController stateController)
        {
            InitializeComponent();

            this.PluginInfo = pluginInfo;

            _stateController = stateController;
            // Splitting on ',' and trimming turns " Drift, Test ,Andet" into "Drift", "Test" and
            // "Andet". An empty configuration string yields a single empty item, which shows up as
            // a blank choice.
            cbxPurpose.Items.AddRange(TrimArrayItems(Configuration.ContactInfoPurpose.Split(',')));
            cbxHostingSupplier.Items.AddRange(TrimArrayItems(Configuration.ContactInfoHostingSuppliers.Split(',')));
        }

        /// <summary>
        /// Trims in place and returns the same array instance. TrimStart followed by TrimEnd
        /// removes whitespace at both ends.
        /// </summary>
        private string[] TrimArrayItems(string[] arrayItems)
        {
            for (int i = 0; i < arrayItems.Length; i++)
            {
                arrayItems[i] = arrayItems[i].TrimStart();
                arrayItems[i] = arrayItems[i].TrimEnd();
            }

            return arrayItems;
        }
        #endregion Constructors

        #region Properties

        public GARRORIODialogInfo GARRORIODialogInfo
        {
            get
            {
                // Builds a new info object on each read, always with the same title.
                return new GARRORIODialogInfo("Kontaktoplysninger");
            }
        }

        #endregion Properties

        #region Public methods

        /// <summary>
        /// Runs in both directions, so the controls are reloaded from step data every time the page
        /// is shown, whether reached going forward or back.
        /// </summary>
        public void StartDisplay(GARRORIODialogDirection direction)
        {
            BindData();
        }




        public void PreEndDisplay(GARRORIODialogDirection direction)
        {
        }

        public bool ValidateTermination(GARRORIODialogDirection direction)
        {
            bool bValidate = true;

            string strMessage = string.Empty;
            // All error markers are cleared first, so marks from an earlier failed attempt
            // disappear, including on backward navigation where no checks run.
            errorProvider1.SetError(tbxInstitution, "");
            errorProvider1.SetError(cbxHostingSupplier, "");
            errorProvider1.SetError(tbxContactPerson, "");
            errorProvider1.SetError(tbxContactEmail, "");
            errorProvider1.SetError(tbxContactMobile, "");
            errorProvider1.SetError(cbxPurpose, "");

            // Only forward navigation is checked, so going back always returns true. Every failing
            // field adds a line to one combined message instead of stopping at the first.
            if (direction == GARRORIODialogDirection.Forward)
            { 
                // IsNullOrEmpty lets text made only of spaces through. Operations responsible is
                // not checked, which fits the hint label saying it is only needed if it differs
                // from the contact person.
                if (string.IsNullOrEmpty(tbxInstitution.Text))
                {
                    bValidate = false;
                    strMessage += "Indtast værdi for \"Institution\"." + Environment.NewLine;
                    errorProvider1.SetError(tbxInstitution, "Obligatorisk");
                }

                // With DropDownList style the user cannot type free text, so an index below zero
                // means nothing was chosen.
                if (cbxHostingSupplier.SelectedIndex < 0)
                {
                    bValidate = false;
                    strMessage += "Vælg en værdi for \"HostingLeverandør\"." + Environment.NewLine;

                    errorProvider1.SetError(cbxHostingSupplier, "Obligatorisk");

                }

                if (string.IsNullOrEmpty(tbxContactPerson.Text))
                {
                    bValidate = false;
                    strMessage += "Indtast værdi for \"Kontaktperson\"." + Environment.NewLine;
                    errorProvider1.SetError(tbxContactPerson, "Obligatorisk");
                }

                if (string.IsNullOrEmpty(tbxContactEmail.Text))
                {
                    bValidate = false;
                    strMessage += "Indtast værdi for \"Kontakt E-mail\"." + Environment.NewLine;
                    errorProvider1.SetError(tbxContactEmail, "Obligatorisk");
                }

                if (string.IsNullOrEmpty(tbxContactMobile.Text))
                {
                    bValidate = false;
                    strMessage += "Indtast værdi for \"Kontakt Mobil\"." + Environment.NewLine;
                    errorProvider1.SetError(tbxContactMobile, "Obligatorisk");
                }

                if (cbxPurpose.SelectedIndex < 0)
                {
                    bValidate = false;
                    strMessage += "Vælg en værdi for \"Anvendelse\"." + Environment.NewLine;

                    errorProvider1.SetError(cbxPurpose, "Obligatorisk");

                }

                if (!bValidate)
                {
                    Functions.ShowMessageBox(this, strMessage, "Kontakt oplysninger mangler", MessageBoxIcon.Warning);
                }

            }

            return bValidate;
        }

        /// <summary>
        /// Saves in both directions, so edits are kept even when the user goes back.
        /// </summary>
        public void EndDisplay(GARRORIODialogDirection direction)
        {
            GetBoundData();
        }

        #endregion Public methods

        #region Bind/unbind data

        protected void BindData()
        {
            GetInfoData(tbxInstitution.Name, tbxInstitution);
            GetInfoData(tbxContactPerson.Name, tbxContactPerson);
            GetInfoData(cbxHostingSupplier.Name, cbxHostingSupplier);
            GetInfoData(tbxOperatingResponsible.Name, tbxOperatingResponsible);
            GetInfoData(tbxContactEmail.Name, tbxContactEmail);
            GetInfoData(tbxContactMobile.Name, tbxContactMobile);
            GetInfoData(cbxPurpose.Name, cbxPurpose);
            GetInfoData(tbxDatamartGUID.Name, tbxDatamartGUID);
            GetInfoData(tbxEdvGUID.Name, tbxEdvGUID);
        }

        protected void GetBoundData()
        {
            SetInfoData(tbxInstitution.Name, tbxInstitution);
            SetInfoData(tbxContactPerson.Name, tbxContactPerson);
            SetInfoData(cbxHostingSupplier.Name, cbxHostingSupplier);
            SetInfoData(tbxOperatingResponsible.Name, tbxOperatingResponsible);
            SetInfoData(tbxContactEmail.Name, tbxContactEmail);
            SetInfoData(tbxContactMobile.Name, tbxContactMobile);
            SetInfoData(cbxPurpose.Name, cbxPurpose);
            SetInfoData(tbxDatamartGUID.Name, tbxDatamartGUID);
            SetInfoData(tbxEdvGUID.Name, tbxEdvGUID);
        }

        #endregion Bind/unbind data

        /// <summary>
        /// Digits, '+' and whitespace are allowed in any number. On any other character the text is
        /// filtered, for example "+45 12a34" becomes "+45 1234".
        /// </summary>
        private void tbxContactMobile_TextChanged(object sender, EventArgs e)
        {
            if (tbxContactMobile.Text.Length > 0)
            {
                Regex regMatchNumber = new Regex(@"^([0-9+\s]){0,}$");
                string phoneNumber = "";

                if (!regMatchNumber.IsMatch(tbxContactMobile.Text))
                {
                    phoneNumber = tbxContactMobile.Text;
                    // Clear raises TextChanged with empty text, which the length check skips.
                    // AppendText raises it again with text that now matches the pattern, so there
                    // is no further recursion, and the caret ends up at the end of the text.
                    tbxContactMobile.Clear();
                    phoneNumber = Regex.Replace(phoneNumber, @"[^0-9+\s]", "");
                    tbxContactMobile.AppendText(phoneNumber);
                }
            }
        }
    }
}
