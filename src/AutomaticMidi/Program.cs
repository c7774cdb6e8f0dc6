using System;
using System.IO;
using System.Threading;
using System.Diagnostics;
using System.Windows.Forms;
using Index.Configuration;
using MidiPlayer.Forms;

namespace MidiPlayer
{
    public static class Program
    {
        public const string CONFIG_PROGRAM = "Program";
        public const string CONFIG_PROGRAM_UPDATE_URL = "UpdateUrl";

        /// <summary>
        /// The settings, in MidiPlayer.ini beside the program.
        /// </summary>
        public static readonly IndexConfig Config = new IndexConfig(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "MidiPlayer.ini"));

        public static readonly Version Version = typeof(Program).Assembly.GetName().Version;

        [STAThread]
        public static void Main()
        {
            Player.Init();
            Application.Run(new PlayerUI());
            Player.Deinit();
            Config.Dispose();
        }

        /// <summary>
        /// Reads the changelog at the update location (a setting; empty: no check) in the background; when the version on
        /// its first line is newer, offers to open that location.
        /// </summary>
        /// <param name="notifyAlways">Also tell the user when there is no update or the check fails.</param>
        public static void CheckForUpdatesUI(bool notifyAlways)
        {
            string location = Config.Get(CONFIG_PROGRAM, CONFIG_PROGRAM_UPDATE_URL, string.Empty);
            if (string.IsNullOrEmpty(location)) return;

            new Thread(() =>
            {
                try
                {
                    string changelog;
                    using (var client = new MpWebClient())
                        changelog = client.DownloadString(new Uri(new Uri(location), General.CHANGELOG_FILE));

                    var latest = new Version(changelog.Split('\n')[0].Trim().TrimStart('v').Split(' ')[0]);
                    if (latest > Version)
                    {
                        if (MessageBox.Show(string.Format("Version {0} is available, you have {1}.\r\nDo you want to open the download page?", latest, Version), General.TITLE, MessageBoxButtons.YesNo) == DialogResult.Yes)
                            Process.Start(location);
                    }
                    else if (notifyAlways)
                        MessageBox.Show("You have the latest version.", General.TITLE);
                }
                catch (Exception ex)
                {
                    if (notifyAlways)
                        MessageBox.Show("Could not check for updates: " + ex.Message, General.TITLE);
                }
            })
            { IsBackground = true }.Start();
        }
    }
}
