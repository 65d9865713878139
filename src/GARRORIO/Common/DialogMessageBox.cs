/*
 * Shows a message inside a form as an embedded panel rather than as a modal box. ShowMessage fills
 * in the title and text, chooses which of the three buttons appear and what they say, and makes
 * the control visible. A button click turns that button's caption back into a DialogResult, stores
 * it for the DialogResult property, hides the control and raises the message event with the title.
 * The caption text is the only link between these two steps, so every caption set in ShowMessage
 * must match a case in TextToDialogResult.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

namespace GARRORIO.Common
{
  public partial class DialogMessage : UserControl
  {
    /// <summary>
    /// Handlers receive the clicked button as sender, the title with its leading padding trimmed
    /// off, and the result for that button.
    /// </summary>
    public delegate void MessageHandler(object sender, string headLine, DialogResult dialogResult);
    public event MessageHandler message;

    public DialogMessage()
    {
      InitializeComponent();
    }

    #region "Translate"

    /// <summary>
    /// Ampersands are dropped before matching, so "&amp;Prøv igen" and "Prøv igen" both give Retry.
    /// A caption that matches no case gives None.
    /// </summary>
    private DialogResult TextToDialogResult(string buttonText)
    {
      DialogResult retVal;
      switch (buttonText.Replace("&", ""))
      {
        case "Fortryd":
          retVal = DialogResult.Abort;
          break;
        case "Forsøg igen":
        case "Prøv igen":
          retVal = DialogResult.Retry;
          break;
        case "Ignorer":
          retVal = DialogResult.Ignore;
          break;
        case "Afbryd":
          retVal = DialogResult.Cancel;
          break;
        case "OK":
          retVal = DialogResult.OK;
          break;
        case "Ja":
          retVal = DialogResult.Yes;
          break;
        case "Nej":
          retVal = DialogResult.No;
          break;
        default:
          retVal = DialogResult.None;
          break;
      }
      return retVal;
    }

    #endregion

    #region "Button"

    /// <summary>
    /// btnMessage1 is the rightmost button. The control is hidden before the event fires, so a
    /// handler can call ShowMessage again and the control becomes visible once more.
    /// </summary>
    private void btnMessage1_Click(object sender, EventArgs e)
    {
      _dialogResult = TextToDialogResult(((Button)sender).Text);

      this.Visible = false;

      if (message != null)
      {
        message(sender, gbxHeadLine.Text.Trim(), _dialogResult);
      }
    }

    /// <summary>
    /// Same steps as btnMessage1_Click, for the middle button.
    /// </summary>
    private void btnMessage2_Click(object sender, EventArgs e)
    {
      _dialogResult = TextToDialogResult(((Button)sender).Text);

      this.Visible = false;
      if (message != null)
      {
        message(sender, gbxHeadLine.Text.Trim(), _dialogResult);
      }
    }

    /// <summary>
    /// Same steps again, for the leftmost button.
    /// </summary>
    private void btnMessage3_Click(object sender, EventArgs e)
    {
      _dialogResult = TextToDialogResult(((Button)sender).Text);

      this.Visible = false;
      if (message != null)
      {
        message(sender, gbxHeadLine.Text.Trim(), _dialogResult);
      }
    }

    #endregion

    public void ShowMessage(string message, string headLine, MessageBoxButtons buttons, bool setFocus)
    {
      ShowMessage(message, headLine, MessageBoxIcon.None, buttons, setFocus);
    }

    /// <summary>
    /// Inside this method, message is the text parameter, which hides the event of the same name.
    /// </summary>
    public void ShowMessage(string message, string headLine, MessageBoxIcon icon, MessageBoxButtons buttons, bool setFocus)
    {
      // All three buttons are hidden first, so buttons from an earlier call do not stay visible. A
      // MessageBoxButtons value with no case below leaves no button shown.
      btnMessage1.Visible = false;
      btnMessage2.Visible = false;
      btnMessage3.Visible = false;

      // btnMessage1 sits rightmost, btnMessage2 in the middle and btnMessage3 leftmost. For
      // YesNoCancel the row therefore reads Ja, Nej, Afbryd from left to right.
      switch (buttons)
      {
        case MessageBoxButtons.OK:
          btnMessage1.Visible = true;
          btnMessage1.Text = "&OK";
          // setFocus is read only in this single-button case.
          if (setFocus)
            btnMessage1.Focus();
          break;
        case MessageBoxButtons.OKCancel:
          btnMessage1.Visible = true;
          btnMessage1.Text = "&Afbryd";
          btnMessage2.Visible = true;
          btnMessage2.Text = "&OK";
          break;
        case MessageBoxButtons.YesNo:
          btnMessage1.Visible = true;
          btnMessage1.Text = "&Nej";
          btnMessage2.Visible = true;
          btnMessage2.Text = "&Ja";
          break;
        case MessageBoxButtons.YesNoCancel:
          btnMessage1.Visible = true;
          btnMessage1.Text = "&Afbryd";
          btnMessage2.Visible = true;
          btnMessage2.Text = "&Nej";
          btnMessage3.Visible = true;
          btnMessage3.Text = "&Ja";
          break;
        case MessageBoxButtons.RetryCancel:
          btnMessage1.Visible = true;
          btnMessage1.Text = "&Afbryd";
          btnMessage2.Visible = true;
          btnMessage2.Text = "&Prøv igen";
          break;
        case MessageBoxButtons.AbortRetryIgnore:
          btnMessage1.Visible = true;
          btnMessage1.Text = "&Ignorer";
          btnMessage2.Visible = true;
          btnMessage2.Text = "&Prøv igen";
          btnMessage3.Visible = true;
          btnMessage3.Text = "&Fortryd";
          break;
      }

      // The four spaces leave room for the 16-pixel picture placed at the group box's top-left
      // corner. Title and the event both trim them off again, so "Gem" is shown as "    Gem" and
      // handlers receive "Gem".
      gbxHeadLine.Text = "    " + headLine;
      // Clear followed by AppendText replaces any text from an earlier call.
      tbxMessage.Clear();
      tbxMessage.AppendText(message);
      this.pbxMessage.Image = Images.Bitmap_Help;
      this.Visible = true;
    }

  }
}
