/*
 * Runs the Windows Forms player only when no other process holds the named mutex; otherwise it
 * hands its command-line arguments to the running instance through a pipe, or warns when there are
 * none. The owning instance sets up rendering, code-page encodings and the exe icon, runs the
 * form, then clears 起動中 and releases the mutex.
 */
using System;
using System.Text;
using System.Threading;
using System.Windows.Forms;

namespace midiplayer
{
    internal class Program
    {
        internal static System.Drawing.Icon アプリアイコン;
        internal static string アプリ名 = "MIDIプレーヤー";
        static Mutex ミューテックス = null;
        internal static bool 起動中 = true;
        /// <summary>
        /// アプリケーションのメイン エントリ ポイントです。
        /// </summary>
        [STAThread]
        internal static void Main (string[] 引数list)
        {
            // 多重起動を禁止する。
            ミューテックス = new Mutex (true, "{803D4A79-D892-4B91-B5E7-24D8E7E2D4C1}");
            // A zero timeout makes this return at once; false means another process owns the
            // mutex.
            if (ミューテックス.WaitOne(TimeSpan.Zero, true))
            {
                Application.EnableVisualStyles ();
                Application.SetCompatibleTextRenderingDefault (false);
                // Makes legacy code-page encodings available to Encoding.GetEncoding.
                Encoding.RegisterProvider (CodePagesEncodingProvider.Instance);
                var プロセス = System.Diagnostics.Process.GetCurrentProcess ();
                var exePath = プロセス.MainModule?.FileName;
                if (exePath != null)
                {
                    アプリアイコン = System.Drawing.Icon.ExtractAssociatedIcon (exePath);
                }
                Form1 form1 = new (引数list);
                // The constructor may already have disposed the form, so the message loop is
                // skipped then.
                if (!form1.IsDisposed) Application.Run (form1);
                起動中 = false;
                ミューテックス.ReleaseMutex ();
            }
            else
            {
                if (引数list.Length > 0)
                {
                    // Blocks until sending finishes so the process does not exit first.
                    Form1.パイプクライアント送信 ("midiplayerPipe", 引数list).Wait ();
                }
                else
                {
                    MessageBox.Show ("二重起動はできません。", アプリ名, MessageBoxButtons.OK, MessageBoxIcon.Warning, MessageBoxDefaultButton.Button1);
                }
            }
        }
    }
}
