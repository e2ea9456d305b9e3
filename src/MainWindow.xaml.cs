/*
 * Reads attendance punch logs from a SQL Server or Access database and posts them to a web API,
 * grouped per employee and day, either every ten minutes or for a date range picked by hand. Both
 * paths go through SyncDataToApi, which gets a connection from ReadDatabaseConnection, reads each
 * month's log table into one DataTable, and hands it to ProcessLogs and SendDataToApi. A
 * successful post records the sync time under AppData. The API and app settings are read into
 * fields at startup, while the external database settings file is read again on every sync. Hiding
 * the window leaves the tray icon and timer running.
 */
using Microsoft.Win32;
using RestSharp;
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.OleDb;
using System.Data.SqlClient;
using System.Diagnostics;
using System.Drawing;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text.Json;
using System.Timers;
using System.Windows;
using System.Windows.Controls;
using Application = System.Windows.Application;
using MessageBox = System.Windows.MessageBox;

namespace MelroRio.SyncUtility
{
    public partial class MainWindow : Window
    {
        private const string AppName = "MelroRio.SyncUtility";
        /// <summary>
        /// Created and started by InitializeTimer; its Elapsed handler runs off the UI thread.
        /// </summary>
        private System.Timers.Timer syncTimer;
        private string apiKey;
        private string apiURL;
        private bool showNotifications;
        /// <summary>
        /// databaseConfig, databaseUser and databasePassword come only from appsettings.txt, while
        /// databaseType, databaseSrc and databaseName are also overwritten by
        /// ReadDatabaseConnection on each sync.
        /// </summary>
        private string databaseConfig;
        private string databaseType;
        private string databaseSrc;
        private string databaseName;
        private string databaseAuth;
        private string databaseUser;
        private string databasePassword;
        /// <summary>
        /// External database settings file, not the Settings.txt beside the executable that holds
        /// the API URL and key.
        /// </summary>
        private string settingsFilePath = @"C:\Program Files (x86)\essl\eTimeTrackLite\Settings.txt";
        private string lastSyncFilePath;

        // Path to API key file
        private static string ApiKeyFilePath => Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Settings.txt");
        /// <summary>
        /// Line one is "Yes" or "No" for starting with Windows, line two is the same for
        /// notifications, and lines three to seven hold the database config, user, password,
        /// server and database.
        /// </summary>
        private static string appSettingsFilePath => Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "appsettings.txt");

        private System.Windows.Forms.NotifyIcon notifyIcon;

        /// <summary>
        /// Order matters: CreateDefaultSettings ensures appsettings.txt has its two lines before
        /// LoadSettings reads it, and both set the checkboxes before the handlers below are
        /// attached, so loading never writes the file or the registry back. The timer first fires
        /// ten minutes after it starts, by which time lastSyncFilePath, assigned at the end, is
        /// set.
        /// </summary>
        public MainWindow()
        {
            InitializeComponent();
            CreateDefaultSettings();
            LoadSettings();
            InitializeTimer();
            Icon = new System.Windows.Media.Imaging.BitmapImage(new Uri("pack://application:,,,/favicon.ico"));

            // Any toggle rewrites both checkbox lines and the Run registry entry, not just the one
            // that changed.
            StartupCheckBox.Checked += (sender, e) => SaveCheckboxSettings();
            StartupCheckBox.Unchecked += (sender, e) => SaveCheckboxSettings();
            NotificationCheckBox.Checked += (sender, e) => SaveCheckboxSettings();
            NotificationCheckBox.Unchecked += (sender, e) => SaveCheckboxSettings();

            // Initialize the notify icon
            notifyIcon = new System.Windows.Forms.NotifyIcon
            {
                Icon = new System.Drawing.Icon(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "favicon.ico")),
                Visible = true,
                Text = AppName
            };

            // Double-click the notify icon to restore the window
            notifyIcon.DoubleClick += (s, args) =>
            {
                ShowWindow();
            };

            // Read or create the file path
            string userDataPath = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), "MelroRio");
            Directory.CreateDirectory(userDataPath); // Creates the directory if it doesn't exist
            // The last-sync file lives in the user's roaming AppData folder, apart from the
            // settings files beside the executable.
            lastSyncFilePath = Path.Combine(userDataPath, "AttendanceSyncInfo.txt");

            // Load and display the last sync date
            LoadLastSyncDate();
        }

        /// <summary>
        /// Show undoes HideButton_Click, and resetting WindowState also restores a minimized
        /// window.
        /// </summary>
        private void ShowWindow()
        {
            // Restore the window and bring it to the front
            this.Show();
            this.WindowState = WindowState.Normal;
        }

        /// <summary>
        /// The process, tray icon and sync timer keep running; double-clicking the tray icon brings
        /// the window back.
        /// </summary>
        private void HideButton_Click(object sender, RoutedEventArgs e)
        {
            this.Hide();
        }
        protected override void OnClosed(EventArgs e)
        {
            // Clean up the notify icon when the window is closed
            notifyIcon.Dispose();
            base.OnClosed(e);
        }
        /// <summary>
        /// The saved text is shown as is, without parsing.
        /// </summary>
        private void LoadLastSyncDate()
        {
            // Check if the sync date file exists
            if (File.Exists(lastSyncFilePath))
            {
                string lastSyncDate = File.ReadAllText(lastSyncFilePath);
                LastSyncTime.Text = lastSyncDate;
            }
            else
            {
                LastSyncTime.Text = "Not synced yet";
            }
        }

        /// <summary>
        /// Create default settings appsettings.txt if not exists
        /// </summary>
        private void CreateDefaultSettings()
        {
            try
            {
                string directory = Path.GetDirectoryName(appSettingsFilePath);
                if (!Directory.Exists(directory))
                {
                    Directory.CreateDirectory(directory);
                }

                // Check if the settings file exists and create it if not
                if (!File.Exists(appSettingsFilePath) || File.ReadAllLines(appSettingsFilePath).Length == 0)
                {
                    // Only the two checkbox lines are written; LoadSettings reads the absent
                    // database lines three to seven as empty strings.
                    File.WriteAllLines(appSettingsFilePath, new[] { "No", "No" });
                    StartupCheckBox.IsChecked = false;
                    NotificationCheckBox.IsChecked = false;
                }
            }
            catch (Exception ex)
            {
                MessageBox.Show($"Failed to create default settings: {ex.Message}", "Error", MessageBoxButton.OK, MessageBoxImage.Error);
            }
        }

        /// <summary>
        /// Save the checkbox settings to appsettings.txt
        /// </summary>
        private void SaveCheckboxSettings()
        {
            // Lines one and two are replaced and every later line is kept, so the database values
            // survive a toggle. An existing file with fewer than two lines makes the index
            // assignment throw; the catch reports it, and nothing is written or registered.
            try
            {
                string directory = Path.GetDirectoryName(appSettingsFilePath);
                if (!Directory.Exists(directory))
                {
                    Directory.CreateDirectory(directory);
                }

                // Read the existing lines into a list to preserve other settings
                List<string> settingsLines;
                if (!File.Exists(appSettingsFilePath))
                {
                    // Initialize with default values if the file doesn't exist
                    settingsLines = new List<string>
                    {
                        "No", // Line 1: Auto-start (default: No)
                        "No"  // Line 2: Notification (default: No)
                    };
                }
                else
                {
                    // Read existing lines to preserve other settings
                    settingsLines = File.ReadAllLines(appSettingsFilePath).ToList();
                }

                // Update the checkbox settings in Line 1 and Line 2
                settingsLines[0] = StartupCheckBox.IsChecked == true ? "Yes" : "No";
                // The file is written last; showNotifications changes at once, so later Notify
                // calls follow it without a restart.
                settingsLines[1] = NotificationCheckBox.IsChecked == true ? "Yes" : "No";

                // Register or unregister the application for startup
                SetApplicationToRunOnStartup(StartupCheckBox.IsChecked == true);

                // Update notification settings
                showNotifications = NotificationCheckBox.IsChecked == true;

                // Save the updated lines back to the file
                File.WriteAllLines(appSettingsFilePath, settingsLines);
            }
            catch (Exception ex)
            {
                MessageBox.Show($"Failed to save settings: {ex.Message}", "Error", MessageBoxButton.OK, MessageBoxImage.Error);
            }
        }

        /// <summary>
        /// Registry Settings for Auto Start
        /// </summary>
        private void SetApplicationToRunOnStartup(bool enable)
        {
            // The per-user Run key gets a value named AppName holding the running executable's
            // full path, so Windows launches that file at sign-in.
            try
            {
                using (RegistryKey key = Registry.CurrentUser.OpenSubKey(@"Software\Microsoft\Windows\CurrentVersion\Run", true))
                {
                    if (key == null)
                    {
                        MessageBox.Show("Unable to access the registry key.", "Error", MessageBoxButton.OK, MessageBoxImage.Error);
                    }

                    // DeleteValue with false does not throw when the value is already absent.
                    if (enable)
                    {
                        // Set the application to run at startup (current executable path)
                        key.SetValue(AppName, Process.GetCurrentProcess().MainModule.FileName);
                    }
                    else
                    {
                        // Remove the application from startup
                        key.DeleteValue(AppName, false);
                    }
                }
            }
            catch (Exception ex)
            {
                MessageBox.Show($"Failed to update startup registry key: {ex.Message}", "Error", MessageBoxButton.OK, MessageBoxImage.Error);
            }
        }

        /// <summary>
        /// AutoReset repeats every ten minutes, and the first sync runs ten minutes after launch,
        /// not at launch.
        /// </summary>
        private void InitializeTimer()
        {
            try
            {
                syncTimer = new System.Timers.Timer(10 * 60 * 1000); // 600000 milliseconds = 10 minutes
                syncTimer.Elapsed += SyncTimer_Elapsed;
                syncTimer.AutoReset = true;
                syncTimer.Start();
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// Elapsed runs on a thread-pool thread, so the sync is marshalled to the UI thread, where
        /// it may update LastSyncTime and show notifications. Dispatcher.Invoke waits for the sync
        /// and rethrows its exceptions here.
        /// </summary>
        private void SyncTimer_Elapsed(object sender, ElapsedEventArgs e)
        {
            try
            {
                Application.Current.Dispatcher.Invoke(() => SyncDataToApi());
            }
            catch (Exception ex)
            {
                Application.Current.Dispatcher.Invoke(() => Notify("error", $"Sync Error: {ex.Message}"));
            }
        }

        /// <summary>
        /// This only warns, and the selection stays. Days counts whole days, so a 31-day gap is the
        /// first to warn. ManualSyncButton_Click checks the range again.
        /// </summary>
        private void DatePicker_SelectedDateChanged(object sender, SelectionChangedEventArgs e)
        {
            if (StartDatePicker.SelectedDate.HasValue && EndDatePicker.SelectedDate.HasValue)
            {
                var startDate = StartDatePicker.SelectedDate.Value;
                var endDate = EndDatePicker.SelectedDate.Value;
                var daysByDifference = endDate - startDate;

                if (endDate < startDate || daysByDifference.Days > 30)
                {
                    MessageBox.Show("Ensure the date range is valid and does not exceed 30 days.", "Invalid Date Range", MessageBoxButton.OK, MessageBoxImage.Warning);
                }
            }
        }

        /// <summary>
        /// A gap of exactly 30 days passes, so day 1 to day 31 of a month is accepted. When the end
        /// is before the start, TotalDays is negative, so the first check passes and the second
        /// rejects it.
        /// </summary>
        public void ManualSyncButton_Click(object sender, RoutedEventArgs e)
        {
            var startDate = StartDatePicker.SelectedDate;
            var endDate = EndDatePicker.SelectedDate;

            if (!startDate.HasValue || !endDate.HasValue)
            {
                MessageBox.Show("Please select both start date and end date.", "Validation Error", MessageBoxButton.OK, MessageBoxImage.Warning);
                return;
            }

            if ((endDate.Value - startDate.Value).TotalDays > 30)
            {
                MessageBox.Show("The date range cannot exceed 30 days.", "Validation Error", MessageBoxButton.OK, MessageBoxImage.Warning);
                return;
            }

            if (endDate.Value < startDate.Value)
            {
                MessageBox.Show("End date cannot be earlier than start date.", "Validation Error", MessageBoxButton.OK, MessageBoxImage.Warning);
                return;
            }

            SyncDataToApi(startDate, endDate);
        }

        /// <summary>
        /// Without dates, each sync method picks its own default window. Any database type other
        /// than the two below ends silently.
        /// </summary>
        private void SyncDataToApi(DateTime? start = null, DateTime? end = null)
        {
            // This also sets databaseType, from the settings file or, for the custom config, to
            // SQL Server; the type comparisons below rely on that.
            var connectionString = ReadDatabaseConnection();
            // This also ends the sync when no settings file is found, before databaseType is read.
            if (string.IsNullOrEmpty(connectionString))
                return;

            if (databaseType.Equals("MS SQL Server", StringComparison.OrdinalIgnoreCase))
            {
                SyncFromSqlServer(connectionString, start, end);
            }
            else if (databaseType.Equals("MS Access", StringComparison.OrdinalIgnoreCase))
            {
                SyncFromAccessDatabase(connectionString, start, end);
            }
        }

        /// <summary>
        /// Each month has its own log table, DeviceLogs_3_2024 for March 2024; this gives the
        /// tables of every month from the start date to the end date.
        /// </summary>
        private static IEnumerable<string> LogTables(DateTime startDate, DateTime endDate)
        {
            // Starting at the first of the start month lets monthStart <= endDate include the end
            // month. A start on the 20th of month 1 and an end on the 5th of month 3 gives months
            // 1, 2 and 3; the 1st of month 4 is past the end, so the loop stops.
            for (var monthStart = new DateTime(startDate.Year, startDate.Month, 1); monthStart <= endDate; monthStart = monthStart.AddMonths(1))
            {
                yield return $"DeviceLogs_{monthStart.Month}_{monthStart.Year}";
            }
        }

        /// <summary>
        /// Fill appends each month's rows to one DataTable. If any month's query fails, for example
        /// because its table is missing, the catch reports it and nothing is sent, since
        /// ProcessLogs runs only after the loop. Exceptions from ProcessLogs are reported here as
        /// SQL Server errors too.
        /// </summary>
        private void SyncFromSqlServer(string connectionString, DateTime? start = null, DateTime? end = null)
        {
            using (var connection = new SqlConnection(connectionString))
            {
                try
                {
                    // Every month's table from the start date to the end date is read into one
                    // table of logs.
                    var startDate = start ?? DateTime.Today.AddDays(-1);
                    var endDate = end ?? DateTime.Today;
                    var logs = new DataTable();
                    connection.Open();
                    foreach (var logTable in LogTables(startDate, endDate))
                    {
                        var command = new SqlCommand($"SELECT * FROM {logTable} WHERE LogDate BETWEEN @SDate AND @EDate", connection);
                        // The end bound is the last moment of the end day, so punches during that day
                        // are synced; the default covers yesterday to today.
                        command.Parameters.Add("@SDate", SqlDbType.Date).Value = startDate;
                        // SDate is typed Date, so any time on the start is dropped and the range
                        // begins at midnight of that day. DateTime2 keeps the end's tick
                        // precision, which Date would cut back to midnight.
                        command.Parameters.Add("@EDate", SqlDbType.DateTime2).Value = endDate.Date.AddDays(1).AddTicks(-1);

                        var adapter = new SqlDataAdapter(command);
                        adapter.Fill(logs);
                    }

                    if (logs.Rows.Count > 0)
                    {
                        ProcessLogs(logs);
                    }
                    else
                    {
                        Notify("info", "No logs found to sync");
                    }
                }
                catch (Exception ex)
                {
                    Notify("error", $"SQL Server Error: {ex.Message}");
                }
            }
        }

        /// <summary>
        /// The settings hold only the Access file path, so it is wrapped in a full OLE DB
        /// connection string. A 64-bit process needs the ACE provider, because Jet 4.0 exists only
        /// for 32-bit. The outer catch covers building the connection, the inner one opening,
        /// querying and processing.
        /// </summary>
        private void SyncFromAccessDatabase(string connectionString, DateTime? start = null, DateTime? end = null)
        {
            var provider = Environment.Is64BitProcess ? "Microsoft.ACE.OLEDB.12.0" : "Microsoft.Jet.OLEDB.4.0";
            connectionString = $"Provider={provider};Data Source={connectionString};Persist Security Info=False;";
            try
            {
                using (var connection = new OleDbConnection(connectionString))
                {

                    try
                    {
                        var startDate = start ?? DateTime.Today.AddDays(-2);
                        var endDate = end ?? DateTime.Today;
                        var logs = new DataTable();
                        connection.Open();

                        foreach (var logTable in LogTables(startDate, endDate))
                        {
                            var command = new OleDbCommand($"SELECT * FROM {logTable} WHERE LogDate BETWEEN @SDate AND @EDate", connection);
                            // OLE DB binds parameters by position, so @SDate and @EDate must be added
                            // in the order they appear in the SQL; by default Access looks back two
                            // days, SQL Server one, up to the last moment of the end day.
                            command.Parameters.Add("@SDate", OleDbType.Date).Value = startDate;
                            // OleDbType.Date carries a time, so punches late on the end day still
                            // match.
                            command.Parameters.Add("@EDate", OleDbType.Date).Value = endDate.Date.AddDays(1).AddTicks(-1);

                            var adapter = new OleDbDataAdapter(command);
                            adapter.Fill(logs);
                        }

                        if (logs.Rows.Count > 0)
                        {
                            ProcessLogs(logs);
                        }
                        else
                        {
                            Notify("error", "No Logs found to sync");
                        }
                    }
                    catch (Exception ex)
                    {
                        Notify("error", $"Access Database Error: {ex.Message}");
                    }
                }
            }
            catch (Exception ex)
            {
                Notify("error", $"Access Database Error2: {ex.Message}");
            }
        }

        /// <summary>
        /// Rows are grouped by UserId and the calendar day of LogDate, so a user who punches at
        /// 09:00 and 18:00 on one day yields one entry with two ISO 8601 round-trip logDate
        /// strings. Field&lt;T&gt; throws unless UserId holds strings and LogDate holds DateTime
        /// values. The success count is of these entries, not of rows.
        /// </summary>
        private void ProcessLogs(DataTable logs)
        {
            var groupedLogs = logs.AsEnumerable()
                .GroupBy(row => new { UserId = row.Field<string>("UserId"), LogDate = row.Field<DateTime>("LogDate").Date })
                .Select(group => new
                {
                    employeeCode = group.Key.UserId,
                    date = group.Key.LogDate,
                    logs = group.Select(row => new
                    {
                        logDate = row.Field<DateTime>("LogDate").ToString("o", CultureInfo.InvariantCulture)
                    }).ToList()
                }).ToList();

            // The anonymous property names employeeCode, date, logs and logDate become the JSON
            // keys.
            var json = JsonSerializer.Serialize(groupedLogs, new JsonSerializerOptions { WriteIndented = true });
            if (SendDataToApi(json))
            {
                Notify("success", $"{groupedLogs.Count} entries synced");
            }
        }

        /// <summary>
        /// Returns a SQL Server connection string, a bare Access file path, or empty. It also sets
        /// databaseType and databaseSrc, which SyncDataToApi relies on.
        /// </summary>
        private string ReadDatabaseConnection()
        {
            string connectionString = "";
            string authentication = "Integrated Security=True";
            string userCredentials = "";

            if (!File.Exists(settingsFilePath))
            {
                // Without the eTimeTrackLite file, only a "custom" config builds a connection,
                // a SQL Server one from values in appsettings.txt.
                if (!string.IsNullOrEmpty(databaseConfig) && databaseConfig.Equals("custom", StringComparison.OrdinalIgnoreCase))
                {
                    databaseType = "MS SQL Server";

                    // With a user and password the login is SQL Server's; without them it stays
                    // Windows authentication.
                    if (!string.IsNullOrEmpty(databaseUser) && !string.IsNullOrEmpty(databasePassword))
                    {
                        authentication = "Integrated Security=False";
                        userCredentials = $"user Id={databaseUser};Password={databasePassword};";
                    }

                    // For example, source DB1, name Att, user u and password p give
                    // Server=DB1;Database=Att;user Id=u;Password=p;Integrated
                    // Security=False;MultipleActiveResultSets=true;
                    connectionString = $"Server={databaseSrc};Database={databaseName};{userCredentials}{authentication};MultipleActiveResultSets=true;";
                    return connectionString;
                }
                else
                {
                    Notify("error", "Settings file not found");
                    return string.Empty;
                }
            }

            // The lines are type, source (server name or Access file path), database name and
            // authentication. A SQL Server file needs at least four lines, or the indexing below
            // throws.
            var lines = File.ReadAllLines(settingsFilePath);
            if (lines.Length > 0)
            {
                databaseType = lines[0].Trim();
            }
            if (lines.Length > 1)
            {
                databaseSrc = lines[1].Trim();
            }
            if (databaseType == "MS SQL Server")
            {
                databaseName = lines[2].Trim();
                databaseAuth = lines[3].Trim();

                // The user and password still come from appsettings.txt, not from this file.
                if (!string.IsNullOrEmpty(databaseUser) && !string.IsNullOrEmpty(databasePassword))
                {
                    userCredentials = $"user Id={databaseUser};Password={databasePassword};";
                }

                // Prepare the connection string based on settings
                connectionString = $"Server={databaseSrc};Database={databaseName};{userCredentials}{authentication};Trusted_Connection=True;MultipleActiveResultSets=true;";
            }
            else
            {
                // SyncFromAccessDatabase wraps this path with the provider.
                connectionString = databaseSrc ?? "";
            }
            return connectionString;
        }

        /// <summary>
        /// Returns true only when the HTTP call succeeds and the reply's isSuccess is true. The
        /// sync time is saved first, so after a failed post the previous time stays shown.
        /// </summary>
        private bool SendDataToApi(string logs)
        {
            if (!string.IsNullOrEmpty(apiURL) && !string.IsNullOrEmpty(apiKey))
            {
                try
                {
                    string xAuthority = apiURL.Replace("https://", "").Split('.')[0];

                    using var client = new RestSharp.RestClient();
                    client.AddDefaultHeader("Content-Type", "application/json");
                    client.AddDefaultHeader("x-API-Key", apiKey);
                    client.AddDefaultHeader("x-Authority", xAuthority);

                    var request = new RestSharp.RestRequest(apiURL, RestSharp.Method.Post);
                    request.AddJsonBody(logs);
                    var response = client.Execute(request);

                    // System.Text.Json matches property names case-sensitively by default, so the
                    // reply must use isSuccess exactly, and a missing field reads as false. A null
                    // body makes Deserialize throw, which the catch reports.
                    if (response.IsSuccessful && JsonSerializer.Deserialize<ApiResponse>(response.Content).isSuccess)
                    {
                        SaveLastSyncDate();
                        return true;
                    }
                    else
                    {
                        Notify("error", $"API Error: {response.ErrorMessage}");
                        return false;
                    }
                }
                catch (Exception ex)
                {
                    Notify("error", $"API Error: {ex.Message}");
                    return false;
                }
            }
            else
            {
                Notify("error", $"API configuration not found");
                return false;
            }
        }

        /// <summary>
        /// hh is the 12-hour clock and tt the AM/PM designator of the current culture, so 14:05:09
        /// is written as 02:05:09 PM after the date. LoadLastSyncDate shows this same text on the
        /// next start.
        /// </summary>
        private void SaveLastSyncDate()
        {
            string lastSyncDate = DateTime.Now.ToString("yyyy-MM-dd hh:mm:ss tt"); // Format Date as string
            File.WriteAllText(lastSyncFilePath, lastSyncDate);
            LastSyncTime.Text = lastSyncDate;
        }
        /// <summary>
        /// Every sync message, errors included, passes through here and is dropped while
        /// notifications are off.
        /// </summary>
        private void Notify(string type, string message)
        {
            if (showNotifications)
            {
                var notify = new Notify(type, message);
                notify.ShowAndAutoClose();
            }
        }

        /// <summary>
        /// Reading API configuration and application settings
        /// </summary>
        private void LoadSettings()
        {
            // These files are read once at startup, so a change saved in ApiKeyWindow takes effect
            // only on the next start. A missing API file leaves apiURL and apiKey null, which
            // SendDataToApi reports as missing configuration.
            try
            {
                if (File.Exists(ApiKeyFilePath))
                {
                    var lines = File.ReadAllLines(ApiKeyFilePath);
                    if (lines.Length > 0)
                    {
                        apiURL = lines[0].Trim();
                    }
                    if (lines.Length > 1)
                    {
                        apiKey = lines[1].Trim();
                    }
                }

                if (File.Exists(appSettingsFilePath))
                {
                    var appSettings = File.ReadAllLines(appSettingsFilePath);

                    // Any value other than Yes, ignoring case, leaves the box unchecked.
                    StartupCheckBox.IsChecked = appSettings.Length > 0 && appSettings[0].Equals("Yes", StringComparison.OrdinalIgnoreCase);
                    NotificationCheckBox.IsChecked = appSettings.Length > 1 && appSettings[1].Equals("Yes", StringComparison.OrdinalIgnoreCase);
                    showNotifications = NotificationCheckBox.IsChecked == true;

                    // Line three is compared with custom by ReadDatabaseConnection. Lines four to
                    // seven supply the login, server and database, used when the external file is
                    // absent.
                    databaseConfig = appSettings.Length > 2 ? appSettings[2].Trim() : string.Empty;
                    databaseUser = appSettings.Length > 3 ? appSettings[3].Trim() : string.Empty;
                    databasePassword = appSettings.Length > 4 ? appSettings[4].Trim() : string.Empty;
                    databaseSrc = appSettings.Length > 5 ? appSettings[5].Trim() : string.Empty;
                    databaseName = appSettings.Length > 6 ? appSettings[6].Trim() : string.Empty;
                }
            }
            catch (IOException ex)
            {
                MessageBox.Show($"Error loading settings file: {ex.Message}", "Error", MessageBoxButton.OK, MessageBoxImage.Error);
            }
            catch (Exception ex)
            {
                MessageBox.Show($"Unexpected error loading settings: {ex.Message}", "Error", MessageBoxButton.OK, MessageBoxImage.Error);
            }
        }

        /// <summary>
        /// The dialog is modal, and apiURL and apiKey are not reloaded when it closes.
        /// </summary>
        private void ApiKeyButton_Click(object sender, RoutedEventArgs e)
        {
            var apiKeyWindow = new ApiKeyWindow
            {
                Owner = this
            };
            apiKeyWindow.ShowDialog();
        }

        private void ExitButton_Click(object sender, RoutedEventArgs e)
        {
            Application.Current.Shutdown();
        }
    }

    /// <summary>
    /// The API's JSON reply. SendDataToApi reads only isSuccess, and the lowercase names are the
    /// keys matched.
    /// </summary>
    public class ApiResponse
    {
        public bool isSuccess { get; set; }
        public int status { get; set; }
        public string message { get; set; }
    }
}
