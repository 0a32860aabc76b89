/*
 * Modal window that fills a text box with the full changelog text from Util.ChangelogFullGet when
 * it is constructed; the finish button closes it with a true result.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Effects;

namespace RalvaTia
{
    public partial class DlgChangelogFull : Window
	{
		public DlgChangelogFull()
		{
			this.InitializeComponent();
			string content;
			Util.ChangelogFullGet( out content );
			txtChangelog.Text = content;
		}

		private void btnFinished_Click(object sender, RoutedEventArgs e)
		{
			this.DialogResult = true;
		}
	}
}
