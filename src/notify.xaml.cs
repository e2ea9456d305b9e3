/*
 * Shows small toast windows in the bottom-right corner of the screen's work area, coloured and
 * given an icon for "error" or "success" messages. Each new window joins a shared static list, and
 * the whole list is restacked so that a window's slot is its position in that list. A window
 * leaves the list when it closes, either three seconds after ShowAndAutoClose or through its close
 * button, and the remaining windows are restacked to fill the gap.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Media.Imaging;
using System.Windows.Media;
using System.Threading.Tasks;

namespace MelroRio.SyncUtility
{
    public partial class Notify : Window
    {
        /// <summary>
        /// Creation order sets stacking order: index 0 sits lowest on screen.
        /// </summary>
        private static List<Notify> openNotifications = new List<Notify>();

        public Notify(string type, string message)
        {
            InitializeComponent();

            NotificationTextBlock.Text = message;

            // Any other type keeps the border and icon set in the XAML.
            if (type == "error")
            {
                NotifyBorder.Background = new SolidColorBrush(
                    ColorConverter.ConvertFromString("#e60914") as Color? ?? Colors.Transparent
                );
                NotifyIcon.Source = new BitmapImage(
                    new Uri("pack://application:,,,/Resources/warning.png")
                );
            }
            else if (type == "success")
            {
                NotifyBorder.Background = new SolidColorBrush(
                    ColorConverter.ConvertFromString("#107c41") as Color? ?? Colors.Transparent
                );
                NotifyIcon.Source = new BitmapImage(
                    new Uri("pack://application:,,,/Resources/success.png")
                );
            }

            Foreground = Brushes.White;

            FontSize = 16;
            FontFamily = new System.Windows.Media.FontFamily("Calibri");

            WindowStartupLocation = WindowStartupLocation.Manual;

            Width = 250;
            Height = 50;

            var workingArea = SystemParameters.WorkArea;
            Left = workingArea.Right - Width - 10;
            // Top is provisional, because AdjustNotificationPositions overwrites it from the list
            // index.
            Top = workingArea.Bottom - Height - 10;

            openNotifications.Add(this);
            AdjustNotificationPositions();
        }

        public void ShowAndAutoClose()
        {
            Show();

            Task.Delay(3000).ContinueWith(t =>
            {
                // ContinueWith runs on a pool thread, so the window must be closed through its
                // Dispatcher.
                Dispatcher.Invoke(() =>
                {
                    Close();
                    openNotifications.Remove(this);
                    AdjustNotificationPositions();
                });
            });
        }

        private static void AdjustNotificationPositions()
        {
            for (int i = 0; i < openNotifications.Count; i++)
            {
                var notification = openNotifications[i];
                var workingArea = SystemParameters.WorkArea;

                // Each slot sits Height + 10 above the previous one; with Height 50 and i = 2, Top
                // = Bottom - 180.
                notification.Top = workingArea.Bottom - notification.Height - 10 - (i * (notification.Height + 10));
            }
        }

        private void CloseButton_Click(object sender, RoutedEventArgs e)
        {
            Close();
            openNotifications.Remove(this);
            AdjustNotificationPositions();
        }
    }
}
