/*
 * A wizard page that collects a web server URL and a folder prefix. BindData fills the two text
 * boxes from plugin info under the keys "tbxWebsiteUrl" and "tbxWebsitePrefix". GetBoundData
 * writes them back under the same keys, which the plugin reads and writes in LoadConfiguration and
 * PostProcess. When the user moves forward, ValidateTermination requires both fields and appends
 * "/" to the URL. It then asks doURLExist to fetch index.html under the prefix, and leaving the
 * page is refused if the fetch fails.
 */
using System;
using System.Windows.Forms;

using GARRORIO.Framework.Common;
using DallaVel;
using GARRORIO.Common;

namespace DorveTix.WebKonfiguration
{
  #region WebKonfigurationsDialog
  /// <summary>
  /// Brugerdefineret dialog for "Web Konfigurationsserver" plugin.
  /// </summary>
  public partial class WebKonfigurationDialog : UserDialog
  {
    #region Constructors

    /// <summary>
    /// Konstruktør der kun bruges til designermæssig forhåndsvisning.
    /// </summary>
    public WebKonfigurationDialog()
    {
      InitializeComponent();
    }

    /// <summary>
    /// Konstruktør for WebKonfigurationsDialog klassen.
    /// </summary>
    public WebKonfigurationDialog(string PluginIdentityName, StateController stateController)
      : base(PluginIdentityName, stateController)
    {
      InitializeComponent();
      _dialogInfo = "WebKonfiguration Dialog";
    }

    #endregion Constructors


    #region Event handlers

    /// <summary>
    /// Metoden gemmer værdierne fra kontrollerne i plugin data.
    /// </summary>
    protected override void GetBoundData()
    {
      base.GetBoundData();

      SetInfoData("tbxWebsiteUrl", tbxWebsiteUrl);
      SetInfoData("tbxWebsitePrefix", tbxWebsitePrefix);
    }

    public override void StartDisplay(GARRORIODialogDirection direction)
    {
      base.StartDisplay(direction);
      // Clears the progress text that ValidateTermination shows while checking a connection, so
      // none is left over when the page is shown again.
      lblURLCheck.Text = string.Empty;
    }

    /// <summary>
    /// Metoden kaldes når dialogen vises og bruges specifikt
    /// til at udfylde kontrollerne med data.
    /// </summary>
    protected override void BindData()
    {
      base.BindData();

      GetInfoData("tbxWebsiteUrl", tbxWebsiteUrl);
      GetInfoData("tbxWebsitePrefix", tbxWebsitePrefix);
    }

    public override bool ValidateTermination(GARRORIODialogDirection direction)
    {
      bool success = base.ValidateTermination(direction);
      string errorMsg = String.Empty;

      // Nulstil fejl udbedere
      errProvider.SetError(tbxWebsiteUrl, "");
      // Old error marks are cleared in every direction, but the checks below run only for Forward,
      // so going back always leaves the page free of marks.
      errProvider.SetError(tbxWebsitePrefix, "");

      if (direction == GARRORIODialogDirection.Forward)
      {
        if (success)
        {
          // Webserver URL
          if (string.IsNullOrEmpty(tbxWebsiteUrl.Text))
          {
            success = false;
            errorMsg += "Indtast værdi for \"Webserver URL\"." + Environment.NewLine;
            errProvider.SetError(tbxWebsiteUrl, "Obligatorisk");
          }
          else
          {
            tbxWebsiteUrl.Text = tbxWebsiteUrl.Text.TrimEnd();
            if (!tbxWebsiteUrl.Text.EndsWith("/")) { tbxWebsiteUrl.Text = tbxWebsiteUrl.Text + "/"; }
          }
          
          // Webserver mappe
          if (string.IsNullOrEmpty(tbxWebsitePrefix.Text))
          {
            success = false;
            errorMsg += "Indtast værdi for \"Webserver mappe\"." + Environment.NewLine;
            errProvider.SetError(tbxWebsitePrefix, "Obligatorisk");
          }

          if (success)
          {
            lblURLCheck.Text = "Checker forbindelsen \"" + tbxWebsiteUrl.Text + "\" ...";
            UserDialog.SetWaitCursor(this.ParentForm, true);

            string errorM = string.Empty;
            string fullUrl = tbxWebsiteUrl.Text + "/" + tbxWebsitePrefix.Text + "/index.html";
            if (!doURLExist(fullUrl, out errorM))
            {
              success = false;
              errorMsg += errorM;
              // A failed connection is marked on the URL box even when the prefix is what points
              // to a missing page.
              errProvider.SetError(tbxWebsiteUrl, errorM);
            }

            // doURLExist catches every exception, so this line is always reached and the wait
            // cursor is always reset.
            UserDialog.SetNormalCursor(this.ParentForm, true);
            lblURLCheck.Text = string.Empty;
          }

          // Informer brugeren
          if (!success)
            Functions.ShowMessageBox(this, errorMsg, "Webserver oplysninger mangler", MessageBoxIcon.Exclamation);
        }
      }

      return success;
    }

    /// <summary>
    /// Metoden sikrer, at der oprettes forbindelse til en given webserver.
    /// </summary>
    private bool doURLExist(string websiteURL, out string errorMsg)
    {
      bool success = true;
      errorMsg = string.Empty;
      try
      {
        // new Uri throws UriFormatException for a malformed address. The request gives up after
        // 15000 ms, that is 15 seconds. The response is disposed unread, because getting one is
        // the only test.
        System.Net.WebRequest website = System.Net.WebRequest.Create(new Uri(websiteURL));
        website.Timeout = 15000;
        using (System.Net.WebResponse response = website.GetResponse()) { }
      }
      catch (UriFormatException fEx)
      {
        success = false;
        errorMsg = "URL format fejl : " + fEx.Message;
      }
      catch (Exception)
      {
        success = false;
        errorMsg = "URL \"" + websiteURL + "\" eksisterer ikke.";
      }

      return success;
    }

    #endregion Event handlers
  }
  #endregion WebKonfigurationsDialog
}
