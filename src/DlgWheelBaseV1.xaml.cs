/*
 * Modal dialog: its finish button closes it with result true, and its update button closes it with
 * result false.
 */
using System.Windows;

namespace RalvaTia
{
  public partial class DlgWheelBaseV1 : Window
  {
    public DlgWheelBaseV1()
    {
      InitializeComponent();
    }

    private void btnFinished_Click(object sender, RoutedEventArgs e)
    {
      DialogResult = true;
    }

    private void btnUpdate_Click(object sender, RoutedEventArgs e)
    {
      DialogResult = false;
    }
  }
}
