/*
 * Warning dialog that cannot be dismissed for a fixed number of seconds. On load it starts a
 * one-second timer, disables OK, shows a countdown and makes the header pulse. Each tick updates
 * the countdown, and when it reaches the delay OK is enabled and the timer stops. Window_Closing
 * vetoes any close until then, so the title-bar close cannot skip the wait.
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
	public partial class DlgDowngradeWarning : Window
	{
		DispatcherTimer m_DispatcherTimer = new DispatcherTimer();
		private int m_elapsedSeconds = 0;
		DoubleAnimation da = new DoubleAnimation();
		/// <summary>
		/// Seconds before OK is enabled; the countdown text starts at 10 and reads 9, 8 … 1 on
		/// later ticks.
		/// </summary>
		private int m_iDelayToProceed = 10;

		public DlgDowngradeWarning()
		{
			InitializeComponent();
		}

		private void Window_Loaded(object sender, RoutedEventArgs e)
		{
			da.From = 1.0;
			da.To = 0.1;
			da.AutoReverse = true;
			// Fades from full to 10% opacity and back, 0.8 s each way, repeating for as long as
			// the window shows.
			da.RepeatBehavior = RepeatBehavior.Forever;
			da.Duration = new Duration(TimeSpan.FromSeconds(0.8));
			txtHeader.BeginAnimation(UIElement.OpacityProperty, da);

			m_DispatcherTimer.Interval = TimeSpan.FromMilliseconds(1000);
			m_DispatcherTimer.Tick += TimerTick;
			m_DispatcherTimer.Start();

			string resourceName = "Image/OTHERS/warning_red.png";
			BitmapImage bitmapImage = new BitmapImage(new Uri(resourceName, UriKind.Relative));
			imgIcon.Source = bitmapImage;

			btnOK.IsEnabled = false;
			txtWait.Visibility = Visibility.Visible;
			txtWait.Text = "can proceed after " + (m_iDelayToProceed - m_elapsedSeconds).ToString() + " sec...";
		}

		private void Window_Unloaded(object sender, RoutedEventArgs e)
		{
			m_DispatcherTimer.Stop();
		}

		private void TimerTick(object sender, EventArgs e)
		{
			m_elapsedSeconds++;
			txtWait.Text = "can proceed after " + (m_iDelayToProceed - m_elapsedSeconds).ToString() + " sec...";
			if (m_elapsedSeconds >= m_iDelayToProceed)
			{
				txtWait.Visibility = Visibility.Collapsed;
				btnOK.IsEnabled = true;
				m_DispatcherTimer.Stop();
			}
		}

		private void btnOK_Click(object sender, RoutedEventArgs e)
		{
			DialogResult = true;
		}

		private void Window_Closing(object sender, System.ComponentModel.CancelEventArgs e)
		{
			// Once the delay has passed, the close goes ahead, including the one caused by setting
			// DialogResult in btnOK_Click.
			if (m_elapsedSeconds < m_iDelayToProceed)
			{
				e.Cancel = true;
				return;
			}
		}
	}
}
