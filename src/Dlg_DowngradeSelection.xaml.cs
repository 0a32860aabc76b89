/*
 * Modal picker that lists three fixed firmware rows. Clicking a row asks for confirmation, then
 * records the choice in the registry and in two public fields before closing with true. Cancel
 * closes with false, and declining the confirmation keeps the dialog open for another pick.
 */
using Microsoft.Win32;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace RalvaTia
{
	public partial class DlgDowngradeSelection : Window
	{
		/// <summary>
		/// Set only on confirmation to the list position plus one, so the first row gives 1 and the
		/// third gives 3; otherwise it stays 0.
		/// </summary>
		public int m_DowngradeLevel;
		public string m_FwDriverRange = "";

		public DlgDowngradeSelection()
		{
			InitializeComponent();

			// Row order matters, because the selected index becomes the downgrade level;
			// reordering or inserting rows changes which level each firmware maps to.
			List<Firmware> fwList = new List<Firmware>();
			fwList.Add(new Firmware { FwDriverRange = "423 - 441", FwMotor = "41", FwBase = "687", FwYear = 2021});
			fwList.Add(new Firmware { FwDriverRange = "356 - 415", FwMotor = "38", FwBase = "670", FwYear = 2020});
			fwList.Add(new Firmware { FwDriverRange = "336 - 346", FwMotor = "30", FwBase = "656", FwYear = 2019});
			lvwFirmwares.ItemsSource = fwList;
		}

		private void btnCancel_Click(object sender, RoutedEventArgs e)
		{
			DialogResult = false;
		}

		private void lvwFirmwares_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
		{
			int selectedIndex = (sender as ListView).SelectedIndex;
			object selectedItem = (sender as ListView).SelectedItem;

			// A click on the list with nothing selected yields null here and is ignored.
			if (selectedItem != null)
			{
				Firmware fwd = selectedItem as Firmware;
				string sPrompt;
				sPrompt = "Are you sure you want to downgrade to Motor firmware V" + fwd.FwMotor + " and Wheel Base firmware V" + fwd.FwBase + "?";
				sPrompt += "\n\n" + "This means after the firmware downgrade you should install a driver version between " + fwd.FwDriverRange + " for best compatibility.";
				MessageBoxResult result = MessageBox.Show(sPrompt, "RalvaTia", MessageBoxButton.OKCancel, MessageBoxImage.Warning);
				if (MessageBoxResult.OK == result)
				{
					m_FwDriverRange = fwd.FwDriverRange;
					UtilLogger.Log("DlgDowngradeSelection::lvwFirmwares_MouseLeftButtonUp MessageBoxResult.OK", true);
					// Stores the same 1-based level as m_DowngradeLevel as a DWORD, so picking the
					// 2020 row (index 1) stores 2.
					Util.RegistryValueSet("SOFTWARE\\Jalnerio Welmenia AG\\JalnerioWheel", "DowngradeLevel", (selectedIndex + 1), RegistryValueKind.DWord);
					m_DowngradeLevel = (selectedIndex + 1);
					DialogResult = true;
				}
			}
		}

		public class Firmware
		{
			public string FwDriverRange { get; set; }
			public string FwMotor { get; set; }
			public string FwBase { get; set; }
			public int FwYear { get; set; }
		}
	}
}
