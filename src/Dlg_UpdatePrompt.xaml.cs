/*
 * Configurable modal prompt for firmware updates. The constructor fills the header, content and
 * optional fan warning, and decides whether the tuning-menu checkbox shows and is usable.
 * MessageBoxSettingsSet then picks the icon, the button captions and an optional countdown. While
 * the countdown runs, both buttons are disabled and closing is vetoed until a one-second timer
 * re-enables them. The left button closes with true and the right with false, and both copy the
 * checkbox state into bReloadTuningMenu for the caller to read after ShowDialog returns.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Animation;
using System.Windows.Media.Effects;
using System.Windows.Media.Imaging;
using System.Windows.Threading;

namespace RalvaTia
{
    public partial class DlgUpdatePrompt : Window
	{
		/// <summary>
		/// Codes passed as iMessageBoxButton; any value other than 1, 2 or 3 falls through to the
		/// single-OK layout.
		/// </summary>
		public struct CUSTOM_MESSAGEBOX_BUTTON
		{
			public static int OK				= 0;
			public static int OK_CANCEL			= 1;
			public static int YES_NO			= 2;
			public static int CHANGELOG			= 3;
		}

		/// <summary>
		/// Codes for MessageLevel; any value above zero picks the red icon, and zero or below picks
		/// the orange one.
		/// </summary>
		public struct CUSTOM_MESSAGEBOX_LEVEL
		{
			public static int WARNING_ORANGE	= 0;
			public static int WARNING_RED		= 1;
		}

		DispatcherTimer m_DispatcherTimer = new DispatcherTimer();
		private int m_elapsedSeconds = 0;
		private int m_iDelayToProceed = 0;
		/// <summary>
		/// Read by the caller after the dialog closes; until a button is clicked it keeps its
		/// default of true.
		/// </summary>
		public bool bReloadTuningMenu = true;

		public DlgUpdatePrompt(string Header, string Content, int iMessageBoxButton, int iDelayToProceed, int MessageLevel, bool hasMultiTLC, bool bFanWarningShow, bool bShowTuningMenuReload = true)
		{
			this.InitializeComponent();
			SizeToContent = SizeToContent.Height;
			txtHeader.Text = Header;
			txtContent.Text = Content;
			txtFanWarning.Visibility = bFanWarningShow ? Visibility.Visible : Visibility.Collapsed;
			
			if (bShowTuningMenuReload)
			{
				chkTuningMenuSave.Content = "Save current Tuning Menu settings and reload " + Environment.NewLine + "after firmware update.";
				chkTuningMenuSave.Visibility = hasMultiTLC ? Visibility.Visible : Visibility.Collapsed;
				// Without multi-TLC support the box is forced unchecked and disabled, so either
				// button will store false in bReloadTuningMenu.
				if (!hasMultiTLC)
				{
					chkTuningMenuSave.IsChecked = false;
					chkTuningMenuSave.IsEnabled = false;
					chkTuningMenuSave.Opacity = 0.5;
					chkTuningMenuSave.Content += Environment.NewLine + "(Available only in CSLE PS4, CSW V2.5 and" + Environment.NewLine + "Direct Drive wheel bases)";
				}
			}
			else
			{
				chkTuningMenuSave.Visibility = Visibility.Collapsed;
			}
			MessageBoxSettingsSet(iMessageBoxButton, iDelayToProceed, MessageLevel);
		}

		private void MessageBoxSettingsSet(int iMessageBoxButton, int iDelayToProceed, int MessageLevel)
		{
			string resourceName = (MessageLevel > 0 ? "Image/OTHERS/warning_red.png" : "Image/OTHERS/warning.png");
			BitmapImage bitmapImage = new BitmapImage(new Uri(resourceName, UriKind.Relative));
			imgIcon.Source = bitmapImage;

			// A delay of zero or less leaves m_iDelayToProceed at 0, so no timer runs and
			// Window_Closing never blocks.
			if (iDelayToProceed > 0) // settings of a countdown when the OK buttton will be enable
			{
				txtWait.Text = "can proceed after " + iDelayToProceed.ToString() + " sec...";
				txtWait.Visibility = Visibility.Visible;
				m_iDelayToProceed = iDelayToProceed;
				m_DispatcherTimer.Tick += TimerTick;
				m_DispatcherTimer.Interval = new TimeSpan(0, 0, 1);
				m_DispatcherTimer.Start();
				btnOptionLeft.IsEnabled = false;
				btnOptionRight.IsEnabled = false;
			}

			if (CUSTOM_MESSAGEBOX_BUTTON.OK_CANCEL == iMessageBoxButton)
			{
				btnOptionRight.Content = "Cancel";
				btnOptionLeft.Content = "OK";
			}
			else if (CUSTOM_MESSAGEBOX_BUTTON.YES_NO == iMessageBoxButton)
			{
				btnOptionRight.Content = "No";
				btnOptionLeft.Content = "Yes";
			}
			else if (CUSTOM_MESSAGEBOX_BUTTON.CHANGELOG == iMessageBoxButton)
			{
				// In the single-button layouts only the right button is visible, and it sets
				// DialogResult to false, so ShowDialog returns false even when the user clicks OK.
				btnOptionRight.Content = "OK";
				btnOptionLeft.Visibility = Visibility.Collapsed;
				txtChangeLogHyperlink.Visibility = Visibility.Visible;
			}
			else
			{
				btnOptionRight.Content = "OK";
				btnOptionLeft.Visibility = Visibility.Collapsed;
			}
		}

		private void TimerTick(object sender, EventArgs e)
		{
			// Guards against a tick arriving for a dialog built without a delay; the timer is only
			// started when the delay is positive.
			if (m_iDelayToProceed == 0) { return; }

			m_elapsedSeconds++;
			txtWait.Text = "can proceed after " + (m_iDelayToProceed - m_elapsedSeconds).ToString() + " sec...";
			if (m_elapsedSeconds >= m_iDelayToProceed)
			{
				m_DispatcherTimer.Stop();
				btnOptionLeft.IsEnabled = true;
				btnOptionRight.IsEnabled = true;
				txtWait.Visibility = Visibility.Hidden;
			}
		}

		private void btnOptionRight_Click(object sender, RoutedEventArgs e)
		{
			m_DispatcherTimer.Stop();
			this.DialogResult = false;
			bReloadTuningMenu = chkTuningMenuSave.IsChecked.Value;
		}

		private void btnOptionLeft_Click(object sender, RoutedEventArgs e)
		{
			m_DispatcherTimer.Stop();
			this.DialogResult = true;
			bReloadTuningMenu = chkTuningMenuSave.IsChecked.Value;
		}

		private void Window_Closing(object sender, System.ComponentModel.CancelEventArgs e)
		{
			// Blocks every close, including the title bar, while the countdown is running; with a
			// 5 s delay, an attempt after 3 ticks is cancelled.
			if (m_elapsedSeconds < m_iDelayToProceed)
			{
				e.Cancel = true;
				return;
			}
			m_DispatcherTimer.Stop();
		}

		private void Hyperlink_Click(object sender, RoutedEventArgs e)
		{
			// Owner plus CenterOwner centres the changelog over this prompt, and ShowDialog blocks
			// here until that window is dismissed.
			DlgChangelogFull Dlg_Changelog = new DlgChangelogFull();
			Dlg_Changelog.Owner = this;
			Dlg_Changelog.WindowStartupLocation = WindowStartupLocation.CenterOwner;
			Dlg_Changelog.ShowDialog();
		}
	}
}
