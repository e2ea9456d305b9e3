/*
 * Shows and replaces the text of Settings.txt beside the executable, which MainWindow reads at
 * startup as the API URL on line one and the API key on line two. The whole textbox is written
 * verbatim, so both lines must be typed in that order.
 */
using System;
using System.Windows;
using System.IO;

namespace MelroRio.SyncUtility
{
    public partial class ApiKeyWindow : Window
    {
        private static string ApiKeyFilePath => Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Settings.txt");

        public ApiKeyWindow()
        {
            InitializeComponent();

            if (File.Exists(ApiKeyFilePath))
            {
                ApiKeyTextBox.Text = File.ReadAllText(ApiKeyFilePath);
            }
        }

        private void SaveApiKey_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                Directory.CreateDirectory(Path.GetDirectoryName(ApiKeyFilePath));
                File.WriteAllText(ApiKeyFilePath, ApiKeyTextBox.Text);
                MessageBox.Show("API Key saved successfully.", "Success", MessageBoxButton.OK, MessageBoxImage.Information);
                // The dialog closes only after a successful write; on failure it stays open and
                // keeps the typed text.
                Close();
            }
            catch (Exception ex)
            {
                MessageBox.Show($"Failed to save API Key: {ex.Message}", "Error", MessageBoxButton.OK, MessageBoxImage.Error);
            }
        }

        private void CancelApiKey_Click(object sender, RoutedEventArgs e)
        {
            Close();
        }
    }
}
