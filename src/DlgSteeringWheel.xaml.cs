/*
 * Modal dialog whose finish button makes ShowDialog return true and whose update button makes it
 * return false.
 */
using System.Windows;

namespace RalvaTia
{
  public partial class DlgSteeringWheel : Window
  {
    public DlgSteeringWheel()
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
