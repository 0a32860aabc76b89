/*
 * Shows a modal message dialog with a header, body text, a warning icon and one or two buttons
 * whose captions come from a button-set code. The constructor fills in the text and then calls
 * MessageBoxSettingsSet. That method can start a one-second timer that keeps both buttons
 * disabled, and TimerTick counts the delay down and re-enables them. The left button closes the
 * dialog with DialogResult true and the right with false, and each clears a flag that otherwise
 * records a close by some other route.
 */
using System;
using System.Windows;
using System.Windows.Media.Imaging;
using System.Windows.Threading;

namespace RalvaTia
{
  public partial class DlgCustom : Window
  {
    /// <summary>
    /// Stays true unless one of the two option buttons is clicked, so after ShowDialog returns it
    /// tells callers that the window was closed some other way, such as the title-bar close button.
    /// </summary>
    public bool IsXCancelButtonPressed = true;
    /// <summary>
    /// Drives the proceed countdown; it is stopped when the countdown ends, on either button click,
    /// and when the window closes.
    /// </summary>
    private DispatcherTimer m_DispatcherTimer = new DispatcherTimer();
    /// <summary>
    /// Seconds counted so far by TimerTick, and below it the delay being counted toward; a delay of
    /// 0 makes TimerTick return without doing anything.
    /// </summary>
    private int m_elapsedSeconds = 0;
    private int m_iDelayToProceed = 0;

    /// <summary>
    /// Button-set codes passed as iMessageBoxButton; any value that MessageBoxSettingsSet does not
    /// match falls back to a single OK button.
    /// </summary>
    public struct CUSTOM_MESSAGEBOX_BUTTON
    {
      public static int OK = 0;
      public static int OK_CANCEL = 1;
      public static int YES_NO = 2;
      public static int CHANGELOG = 3;
      public static int START = 4;
    };

    /// <summary>
    /// Icon levels; MessageBoxSettingsSet picks the red icon for any level above 0, so values
    /// beyond 1 also show red.
    /// </summary>
    public struct CUSTOM_MESSAGEBOX_LEVEL
    {
      public static int WARNING_ORANGE = 0;
      public static int WARNING_RED = 1;
    };

    public DlgCustom(string Header, string Content, int iMessageBoxButton, int iDelayToProceed, int MessageLevel)
    {
      InitializeComponent();

      // Only the height follows the content, so long text makes the dialog taller.
      SizeToContent = SizeToContent.Height;
      txtHeader.Text = Header;
      txtContent.Text = Content;
      MessageBoxSettingsSet(iMessageBoxButton, iDelayToProceed, MessageLevel);
    }

    private void MessageBoxSettingsSet(int iMessageBoxButton, int iDelayToProceed, int MessageLevel)
    {
      // warning
      string icon = MessageLevel > 0 ? "Image/OTHERS/warning_red.png" : "Image/OTHERS/warning.png";
      imgIcon.Source = new BitmapImage(new Uri(icon, UriKind.Relative));

      // With a positive delay both buttons start disabled until the timer has ticked that many
      // seconds; zero or a negative delay leaves them usable at once.
      if (iDelayToProceed > 0)
      {
        txtWait.Text = "can proceed after " + iDelayToProceed.ToString() + " sec...";
        txtWait.Visibility = Visibility.Visible;
        m_iDelayToProceed = iDelayToProceed;
        m_DispatcherTimer.Tick += new EventHandler(TimerTick);
        m_DispatcherTimer.Interval = new TimeSpan(0, 0, 1);
        m_DispatcherTimer.Start();

        btnOptionLeft.IsEnabled = false;
        btnOptionRight.IsEnabled = false;
      }

      // OK-Cancel button
      if (CUSTOM_MESSAGEBOX_BUTTON.OK_CANCEL == iMessageBoxButton)
      {
        // The right button always yields DialogResult false and the left true, so the affirmative
        // caption goes on the left.
        btnOptionRight.Content = "Cancel";
        btnOptionLeft.Content = "OK";
      }
      // YES-NO button
      else if (CUSTOM_MESSAGEBOX_BUTTON.YES_NO == iMessageBoxButton)
      {
        btnOptionRight.Content = "No";
        btnOptionLeft.Content = "Yes";
      }
      // OK button with changelog
      else if (CUSTOM_MESSAGEBOX_BUTTON.CHANGELOG == iMessageBoxButton)
      {
        // Single-button sets hide the left button and put OK on the right, so acknowledging them
        // still sets DialogResult false.
        btnOptionRight.Content = "OK";
        btnOptionLeft.Visibility = Visibility.Hidden;
        txtChangeLogHyperlink.Visibility = Visibility.Visible;
      }
      // START-Cancel button
      else if (CUSTOM_MESSAGEBOX_BUTTON.START == iMessageBoxButton)
      {
        btnOptionRight.Content = "Cancel";
        btnOptionLeft.Content = "Start";
      }
      // OK button only
      else // default - OK only
      {
        btnOptionRight.Content = "OK";
        btnOptionLeft.Visibility = Visibility.Hidden;
      }
    }

    private void TimerTick(object sender, EventArgs e)
    {
      if (0 == m_iDelayToProceed)
      {
        return;
      }

      // Example with a delay of 3: the ticks show 2, 1 and 0 seconds left, and the third tick also
      // stops the timer, enables both buttons and collapses the countdown text.
      m_elapsedSeconds++;
      txtWait.Text = "can proceed after " + (m_iDelayToProceed - m_elapsedSeconds).ToString() + " sec...";

      if (m_elapsedSeconds >= m_iDelayToProceed)
      {
        m_DispatcherTimer.Stop();
        btnOptionLeft.IsEnabled = true;
        btnOptionRight.IsEnabled = true;
        txtWait.Visibility = Visibility.Collapsed;
      }
    }

    private void btnOptionRight_Click(object sender, RoutedEventArgs e)
    {
      // Cleared before DialogResult is set, so callers can tell a button choice from a close
      // through the title bar.
      IsXCancelButtonPressed = false;
      m_DispatcherTimer.Stop();
      DialogResult = false;
    }

    private void btnOptionLeft_Click(object sender, RoutedEventArgs e)
    {
      // Same as the right button, but setting DialogResult true makes ShowDialog return true.
      IsXCancelButtonPressed = false;
      m_DispatcherTimer.Stop();
      this.DialogResult = true;
    }

    private void Window_Closing(object sender, System.ComponentModel.CancelEventArgs e)
    {
      // Stops the timer however the window closes, so no tick runs against a closed dialog.
      m_DispatcherTimer.Stop();
    }

    private void Hyperlink_Click(object sender, RoutedEventArgs e)
    {
      var dlgChangLog = new DlgChangelogFull { Owner = this, WindowStartupLocation = WindowStartupLocation.CenterOwner };
      dlgChangLog.ShowDialog();
    }

    private void PrivateLaunchBrowser_Click(object sender, RoutedEventArgs e)
    {
      try
      {
        // The target is read from the clicked Hyperlink's CommandParameter, and UseShellExecute
        // lets the shell pick the program that opens it; any failure is only logged.
        var p = new System.Diagnostics.Process { StartInfo = { UseShellExecute = true, FileName = ((System.Windows.Documents.Hyperlink)sender).CommandParameter.ToString() } };
        p.Start();
      }
      catch (Exception ex)
      {
        UtilLogger.Log("DlgCustom::PrivateLaunchBrowser_Click failed!" + ex.Message, true);
      }
    }
  }
}
