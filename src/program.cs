using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Text;
using System.Windows.Forms;
using System.Linq;

namespace avitest04
{
    class program
    {
        /// <summary>
        /// アプリケーションのメイン エントリ ポイントです。
        /// </summary>
        [STAThread]
        static void Main(string[] args)
        {
            string sMyDocumnetPath = System.Environment.GetFolderPath(System.Environment.SpecialFolder.MyDocuments);
            string sInfoPath = Path.Combine(sMyDocumnetPath, "XFormViwer.info");
            string sReadDir = "";
            //読み込みパスファイル
            if ( System.IO.File.Exists(sInfoPath) == true ) {
                sReadDir = System.IO.File.ReadAllText(sInfoPath , System.Text.Encoding.UTF8);
            }
            //読み込みパスファイルから読めない場合はマイドキュメントから
            if( string.IsNullOrWhiteSpace(sReadDir) ){
                sReadDir = sMyDocumnetPath;
            }

            // Extension matching ignores case, so ".MP4" also counts.
            var IsTargetExts = new HashSet<string>(StringComparer.OrdinalIgnoreCase) { ".avi", ".mp4", ".m4v", ".fvp" };

            var files = args.Where(a => IsTargetExts.Contains(Path.GetExtension(a))).ToList();

            // The queue is written before the instance check so a running instance can pick up
            // these files; with no supported files, nothing is written.
            if (files.Count > 0) {
                Directory.CreateDirectory(sReadDir);
                // The name goes down to hundredths of a second, so two launches within the same
                // hundredth would share a file name.
                var queFileName = DateTime.Now.ToString("yyyyMMddHHmmssff") + ".que";
                System.IO.File.WriteAllLines(Path.Combine(sReadDir, queFileName), files, Encoding.UTF8);
            }

            // The current process is always counted, so more than one match means another instance
            // is already running and will read the queue written above.
            if (Process.GetProcessesByName(Process.GetCurrentProcess().ProcessName).Length > 1 || OtherMonoInstanceRuns()) {
                //起動していたら何もしない
                return;
            }

            Application.EnableVisualStyles();
            Application.SetCompatibleTextRenderingDefault(false);
            Application.Run(new FrmController());
        }


        /// <summary>
        /// Under Mono another instance is listed by the runtime's name (mono-sgen), with this
        /// program's file among its modules.
        /// </summary>
        static bool OtherMonoInstanceRuns()
        {
            int me = Process.GetCurrentProcess().Id;
            string exe = Path.GetFileName(typeof(program).Assembly.Location);
            return Process.GetProcesses().Where(p => p.Id != me && p.ProcessName.StartsWith("mono")).Any(p =>
            {
                try { return p.Modules.Cast<ProcessModule>().Any(m => m.ModuleName == exe); }
                catch { return false; }
            });
        }

        //end program
    }
}
