/*
 * Runs a three-panel firmware update wizard inside a host Frame, with m_CurrentPage as its only
 * step state. Next and NextPageShow move forward, showing panel 2 and then panel 3. A step past
 * the last panel hides the Frame and raises EvtPBMWFirmwareUpdateFinished. Back from panel 1 hides
 * the Frame and sets IsUpdateCancelled for the host to read.
 */
using System.Security.Cryptography;
using System.Windows;
using System.Windows.Controls;

namespace RalvaTia
{
    /// <summary>
    /// Interaction logic for pagePBMWFirmwareUpdate.xaml
    /// </summary>
    public partial class pagePBMWFirmwareUpdate : Page
    {
        /// <summary>
        /// Only Back from the first panel sets this flag; polling it is how the host learns the
        /// wizard was abandoned.
        /// </summary>
        public bool IsUpdateCancelled = false;

        private Frame m_Container;
        private int m_CurrentPage = 1;
        private int MAX_PAGE = 3;

        public event DelegatePBMWFirmwareUpdateFinished EvtPBMWFirmwareUpdateFinished;

        public pagePBMWFirmwareUpdate(Frame Container)
        {
            InitializeComponent();

            m_Container = Container;
        }

        private void Page_Loaded(object sender, RoutedEventArgs e)
        {
            pnlPage1.Visibility = Visibility.Visible;
            pnlPage2.Visibility = Visibility.Collapsed;
            pnlPage3.Visibility = Visibility.Collapsed;

            btnBack.Visibility  = Visibility.Visible;
            btnNext.Visibility  = Visibility.Visible;
            btnNext.Content     = "N E X T";
        }

        public void NextPageShow(bool IsFinalPage = false)
        {
            if (IsFinalPage == true)
            {
                // Jumps straight to panel 3 from any step, so the next Next click finishes the
                // wizard.
                m_CurrentPage = MAX_PAGE;
            }
            else
            {
                m_CurrentPage++;
            }

            if (2 == m_CurrentPage)
            {
                pnlPage1.Visibility = Visibility.Collapsed;
                pnlPage2.Visibility = Visibility.Visible;
                pnlPage3.Visibility = Visibility.Collapsed;

                btnBack.Visibility  = Visibility.Visible;
                // Next is hidden on panel 2, so moving forward from there needs an outside call to
                // NextPageShow.
                btnNext.Visibility  = Visibility.Collapsed;
            }
            else if (MAX_PAGE == m_CurrentPage)
            {
                pnlPage1.Visibility = Visibility.Collapsed;
                pnlPage2.Visibility = Visibility.Collapsed;
                pnlPage3.Visibility = Visibility.Visible;

                btnBack.Visibility = Visibility.Collapsed;
                btnNext.Content    = "F I N I S H";
                btnNext.Visibility = Visibility.Visible;
            }
            else if (m_CurrentPage > MAX_PAGE)
            {
                // Reached from panel 3's FINISH button, where the step becomes 4.
                m_Container.Visibility = Visibility.Collapsed;
                if (EvtPBMWFirmwareUpdateFinished != null)
                {
                    EvtPBMWFirmwareUpdateFinished();
                }
            }
        }

        private void btnNext_Click(object sender, RoutedEventArgs e)
        {
            NextPageShow(false);
        }

        private void btnBack_Click(object sender, RoutedEventArgs e)
        {
            m_CurrentPage--;

            // Back is hidden on panel 3, so this handler runs only from panels 1 and 2: from 2 the
            // step becomes 1 and panel 1 returns.
            if (1 == m_CurrentPage)
            {
                pnlPage1.Visibility = Visibility.Visible;
                pnlPage2.Visibility = Visibility.Collapsed;

                btnBack.Visibility = Visibility.Visible;
                btnNext.Visibility = Visibility.Visible;
            }
            else if (0 <= m_CurrentPage)
            {
                // Back from panel 1 drops the step to 0, which closes the wizard without raising
                // any event.
                m_Container.Visibility = Visibility.Collapsed;
                IsUpdateCancelled = true;
            }
        }
    }
}
