namespace GARRORIO_StandardPlugin
{
    using System;
    using System.ComponentModel;
    using System.Windows.Forms;
    using GARRORIO.Common;
    using GARRORIO.Common.Logging;
    using GARRORIO.Framework.Common;
    using GARRORIO.Framework.Interface;
    using GARRORIO.Framework.Classes;

    using DallaVel;
    using Hashtable = System.Collections.Hashtable;

    /// Denne Dialog indeholder to datagrids - indholdet af det ene datagrid samles på en
    ///  sql database og indholdet fra den sql database indlæses i det andet datagrid, 
    ///  som derefter kan sorteres, søges i osv.    
    public class StandardDialog : DallaVel.ChooseDataSetSourcePlugin.ChooseDataSetSourceDialog
    {
        private System.ComponentModel.IContainer components;

        /// <summary>
        /// Used when designing the form in design mode.
        /// </summary>
        public StandardDialog()
        {
            this.InitializeComponent();
        }

        public StandardDialog(string pluginIdentityName, StateController stateController)
            : base(pluginIdentityName, stateController)
        {
        }

        /// <summary>
        /// Gets user changes located in dialog and marks the StateController changedInThisStep to true if there has been any changes.
        /// </summary>
        protected override void GetBoundData()
        {
            base.GetBoundData();
        }

        /// <summary>
        /// Displays the dialog.
        /// </summary>
        /// <param name="direction">Gives the direction the wizard navigates to display this dialog</param>
        public override void StartDisplay(GARRORIODialogDirection direction)
        {
            GARRORIOPluginInfo pluginInfo = (GARRORIOPluginInfo)(this._stateController.ChosenPluginInfos.GetSpecificPluginInfo(this._PluginIdentityName));

            StandardPluginSetup standardPluginSetup = new StandardPluginSetup();
            standardPluginSetup = standardPluginSetup.GetStandardPluginSetup(this._PluginIdentityName, pluginInfo.PluginFolderName);

            // Displays the dialog with needed buttons and such.
            base.StartDisplay(direction);

            this._dialogInfo = pluginInfo.DisplayName;

            base.AdvancedVisible = false;

            // Set Logo
            base.ShowLogo(standardPluginSetup.ShowLogoFile, standardPluginSetup.ShowLogoXSize, standardPluginSetup.ShowLogoYSize);

            // Her kan man ændre hvilken tekst der skal være i felter og datagrids.
            // NB Hvis man fx har flere tekstfelter der skal fyldes med tekst, skal man lave felter til det i den designer
            //    der hører til denne dialog (StandardDialog.Designer.cs).
            label_Heading.Text = standardPluginSetup.DialogHeadingText;
            label_Explanation.Text = standardPluginSetup.DialogExplanationText;

            lblChooseDataSet.Text = standardPluginSetup.LeftDataGridHeadingText;
            label1.Text = standardPluginSetup.RightDataGridHeadingText;
        }


        /// <summary>
        /// Gets data from the state machine and inserts it in the dialog.
        /// </summary>
        protected override void BindData()
        {
            base.BindData();
        }

        /// <summary>
        /// Lists all DataSetSources on the chosen SQL-server that match the inclusion criteria based on the GARRORIOPluginInfo. A list of DataSetSourceButtons are then created.
        /// </summary>
        protected override void ListDataSetsOnChosenServer()
        {
            // Clear all possible DataSetSources
            _DataSetSourcesOnChosenServer.Clear();

            ISQLServerInfo sqlServerInfo = base.GetBoundSQLServerInfo();

            try
            {
                // get standardPluginSetup
                GARRORIOPluginInfo pluginInfo = (GARRORIOPluginInfo)(this._stateController.ChosenPluginInfos.GetSpecificPluginInfo(this._PluginIdentityName));

                StandardPluginSetup standardPluginSetup = new StandardPluginSetup();
                standardPluginSetup = standardPluginSetup.GetStandardPluginSetup(this._PluginIdentityName, pluginInfo.PluginFolderName);

                // hent datasetsourceinfo
                if (!standardPluginSetup.DataSetSourceInfoForTest_UseTestSettings)
                {
                    StandardDataSetSourceHelper dataSetSourceHelper = new StandardDataSetSourceHelper(sqlServerInfo, standardPluginSetup, base.PluginInfo);

                    _DataSetSourcesOnChosenServer = dataSetSourceHelper.StandardPluginDataSetSources;
                }
                else
                {
                    IDataSourceSetInfo dataSourceInfoForTest = new DataSourceSetInfo();

                    dataSourceInfoForTest.SQLServerInfo = sqlServerInfo;
                    dataSourceInfoForTest.DatabaseName = standardPluginSetup.DataSetSourceInfoForTest_DatabaseName;
                    dataSourceInfoForTest.DataSetSourceName = standardPluginSetup.DataSetSourceInfoForTest_DataSetSourceName;

                    _DataSetSourcesOnChosenServer.Add(dataSourceInfoForTest);
                }
            }
            catch (Exception exception)
            {
                ExceptionLogging.Log(exception);
                throw exception;
            }
            finally
            {
                base.ListDataSetsOnChosenServer(sqlServerInfo);
            }
        }

        /// <summary> 
        /// Clean up any resources being used.
        /// </summary>
        /// <param name="disposing">true if managed resources should be disposed; otherwise <c>false</c>.</param>
        protected override void Dispose(bool disposing)
        {
            if (disposing && this.components != null)
            {
                this.components.Dispose();
            }

            base.Dispose(disposing);
        }

        #region Component Designer generated code

        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
        }

        #endregion Component Designer generated code
    }
}
