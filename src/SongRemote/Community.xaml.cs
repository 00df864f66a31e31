using System;
using System.Diagnostics;
using System.Windows;

namespace SongRemote
{
    /// <summary>
    /// Interaction logic for Community.xaml: asks for the community ID.
    /// </summary>
    public partial class Community : Window
    {
        public Community()
        {
            InitializeComponent();
        }

        public string CommunityGUID
        {
            get { return txtCommunityGUID.Text.Trim(); }
        }

        private void GetCommunityID_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                // The song server lists the community IDs it knows at its own address.
                Process.Start(Utility.config.ServerAddress);
            }
            catch (Exception ex)
            {
                Utility.HandleException(ex);
            }
        }

        private void OK_Click(object sender, RoutedEventArgs e)
        {
            if (!txtCommunityGUID.Text.IsNullOrWhitespace())
                DialogResult = true;
        }
    }
}
