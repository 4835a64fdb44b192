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
        static FileStream instanceLock;

        /// <summary>
        /// アプリケーションのメイン エントリ ポイントです。
        /// </summary>
        [STAThread]
        static void Main(string[] args)
        {
            string sMyDocumentPath = System.Environment.GetFolderPath(System.Environment.SpecialFolder.MyDocuments);
            string sInfoPath = Path.Combine(sMyDocumentPath, "XFormViwer.info");
            string sReadDir = "";
            //読み込みパスファイル
            if ( System.IO.File.Exists(sInfoPath) == true ) {
                sReadDir = System.IO.File.ReadAllText(sInfoPath , System.Text.Encoding.UTF8);
            }
            //読み込みパスファイルから読めない場合はマイドキュメントから
            if( string.IsNullOrWhiteSpace(sReadDir) ){
                sReadDir = sMyDocumentPath;
            }

            // Extension matching ignores case, so ".MP4" also counts.
            var targetExts = new HashSet<string>(StringComparer.OrdinalIgnoreCase) { ".avi", ".mp4", ".m4v", ".fvp" };

            var files = args.Where(a => targetExts.Contains(Path.GetExtension(a))).ToList();

            // The queue is written before the instance check so a running instance can pick up
            // these files; with no supported files, nothing is written.
            if (files.Count > 0) {
                Directory.CreateDirectory(sReadDir);
                // The name goes down to hundredths of a second; the process id keeps two launches
                // within the same hundredth from sharing a file name.
                var queFileName = DateTime.Now.ToString("yyyyMMddHHmmssff") + "_" + Process.GetCurrentProcess().Id + ".que";
                System.IO.File.WriteAllLines(Path.Combine(sReadDir, queFileName), files, Encoding.UTF8);
            }

            // The running instance holds a lock on this file until it exits, so of several launches
            // at the same moment only the first to take it runs; the others leave their queue to it.
            instanceLock = new FileStream(Path.Combine(sMyDocumentPath, "XFormViewer.lock"), FileMode.OpenOrCreate, FileAccess.ReadWrite, FileShare.ReadWrite);
            try { instanceLock.Lock(0, 1); }
            catch (IOException) {
                //起動していたら何もしない
                return;
            }

            Application.EnableVisualStyles();
            Application.SetCompatibleTextRenderingDefault(false);
            Application.Run(new FrmController());
        }


        //end program
    }
}
