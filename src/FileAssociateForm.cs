/*
 * Lets the user pick file extensions, then writes per-user registry entries that map each checked
 * one to a ProgID whose open command and icon point at this program's executable, and can also put
 * a desktop shortcut in place. OkButton_Click drives the whole flow. It asks FindClickOnceAppRef
 * whether a ClickOnce Start Menu reference exists, which decides what kind of shortcut is made. It
 * then writes the keys, creates the shortcut, notifies the shell, reports the result and closes
 * the form. The shortcut helpers and the shell notify swallow their own exceptions, so those
 * failures never reach the error box.
 */
using System;
using System.Linq;
using System.IO;
using System.Runtime.InteropServices;
using System.Windows.Forms;
using Microsoft.Win32;

namespace avitest04
{
    public class FileAssociateForm : Form
    {
        private System.ComponentModel.IContainer? components;
        private CheckBox chkFVP;
        private CheckBox chkAVI;
        private CheckBox chkMP4;
        private CheckBox chkM4V;
        private Label label1;
        private Button CancelButton;
        private Button OkButton;
        private CheckBox chkAddAppIcon;

        /// <summary>
        /// Called once after the registry writes so Explorer rereads association data.
        /// </summary>
        [DllImport("shell32.dll")]
        static extern void SHChangeNotify(int wEventId, uint uFlags, IntPtr dwItem1, IntPtr dwItem2);

        public FileAssociateForm()
        {
            InitializeComponent();
        }

        private void OkButton_Click(object? sender, EventArgs e)
        {
            // If running under ClickOnce, the .appref-ms file is used for the desktop icon
            string? apprefPath = FindClickOnceAppRef();
            // A found .appref-ms marks a ClickOnce install; it changes which exe path is used and
            // how the desktop shortcut is made.
            bool isClickOnce = !string.IsNullOrEmpty(apprefPath);

            string exeName = Path.GetFileName(Application.ExecutablePath);
            string targetExe;
            string associationTarget;
            string iconSource;

            // The ClickOnce branch uses the running path as is, while the other rebuilds it from
            // the base directory plus the running file name; both build the open command in the
            // same format.
            if (isClickOnce)
            {
                // Associate with the running executable
                targetExe = Application.ExecutablePath; // typically XFormViewer.exe for ClickOnce
                // A quoted exe plus a quoted %1, e.g. "C:\Apps\v.exe" "%1", keeps paths with
                // spaces intact; the shell replaces %1 with the opened file.
                associationTarget = "\"" + targetExe + "\" \"%1\"";
                iconSource = targetExe; // prefer exe as icon source for shortcuts
            }
            else
            {
                // Look for XFormViewer.exe next to the running process/base directory
                targetExe = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, exeName);
                associationTarget = "\"" + targetExe + "\" \"%1\"";
                iconSource = targetExe;
            }

            // Each tuple is (checked, extension, ProgID); unchecked extensions are skipped, and
            // their existing associations are not removed.
            var list = new[] {
                (chkFVP.Checked, ".fvp", "FVProjectFile"),
                (chkMP4.Checked, ".mp4", "FVMP4File"),
                (chkAVI.Checked, ".avi", "FVAVIFile"),
                (chkM4V.Checked, ".m4v", "FVM4VFile")
            };

            try
            {
                foreach (var (isChecked, key, progId) in list)
                {
                    if (!isChecked) continue;

                    // Under HKCU\Software\Classes, the extension key's default value names the
                    // ProgID; CreateSubKey opens an existing key, so rerunning overwrites the
                    // values.
                    using (var extKey = Registry.CurrentUser.CreateSubKey(@"Software\Classes\" + key))
                    {
                        extKey.SetValue("", progId);
                    }

                    using (var pKey = Registry.CurrentUser.CreateSubKey(@"Software\Classes\" + progId))
                    {
                        // Friendly type name, e.g. ".mp4" trimmed and upper-cased gives "MP4
                        // File".
                        pKey.SetValue("", key.TrimStart('.').ToUpper() + " File");
                        using (var iconKey = pKey.CreateSubKey("DefaultIcon"))
                        {
                            // The ",0" suffix selects the first icon resource in the exe.
                            iconKey.SetValue("", "\"" + iconSource + "\",0");
                        }
                        // The nested path creates shell, open and command in one call; the default
                        // value is the command line Explorer runs on open.
                        using (var cmd = pKey.CreateSubKey("shell\\open\\command"))
                        {
                            cmd.SetValue("", associationTarget);
                        }
                    }
                }

                // Create shortcut on Desktop if requested
                if (chkAddAppIcon.Checked)
                {
                    // The shortcut kind follows the earlier detection: ClickOnce copies the found
                    // reference, otherwise a link to the exe is written.
                    if (isClickOnce)
                    {
                        // For ClickOnce, copy the .appref-ms to desktop so icon and protocol handlers remain consistent
                        CopyAppRefToDesktop(apprefPath!);
                    }
                    else
                    {
                        CreateShortcutForExe(targetExe, "XFormViewer");
                    }
                }

                // Notify shell of association changes so Explorer can pick up new handlers/icons
                try
                {
                    // SHCNE_ASSOCCHANGED = 0x08000000
                    SHChangeNotify(0x08000000, 0, IntPtr.Zero, IntPtr.Zero);
                }
                catch
                {
                    // ignore failures notifying the shell
                }

                // Reached only if every checked extension was written; a registry exception skips
                // this and jumps to the error box.
                MessageBox.Show(this, "Associations updated.", "Done", MessageBoxButtons.OK, MessageBoxIcon.Information);
            }
            catch (Exception ex)
            {
                MessageBox.Show(this, "Failed to update associations: " + ex.Message, "Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
            finally
            {
                // The dialog closes in both outcomes, so another attempt needs the form reopened.
                Close();
            }
        }

        // Try to find a ClickOnce .appref-ms file from Start Menu (FVTools folder preferred)
        private static string? FindClickOnceAppRef()
        {
            // The FVTools folder is tried first, then every Programs subfolder; any IO or access
            // error ends the search and returns null.
            try
            {
                // Check per-user FVTools folder first
                string appDataFolder = Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData); // Roaming
                string fvToolsPath = Path.Combine(appDataFolder, "Microsoft", "Windows", "Start Menu", "Programs", "FVTools");
                if (Directory.Exists(fvToolsPath))
                {
                    // Only the top level is searched here, and the wildcard also accepts names
                    // with a suffix after the app name.
                    var appref = Directory.EnumerateFiles(fvToolsPath, "XFormViewer*.appref-ms", SearchOption.TopDirectoryOnly)
                                          .FirstOrDefault();
                    if (!string.IsNullOrEmpty(appref))
                    {
                        // Prefer this direct appref in FVTools so we can copy it to the Desktop
                        return appref;
                    }
                }

                // Fallback: search all per-user Start Menu Programs for any XFormViewer appref
                string programsFolder = Environment.GetFolderPath(Environment.SpecialFolder.Programs);
                // A Programs folder that cannot be resolved comes back empty and is treated as not
                // found.
                if (string.IsNullOrEmpty(programsFolder)) return null;

                // Recursive walk; an exception in any subfolder aborts the whole search through
                // the catch below.
                foreach (var file in Directory.EnumerateFiles(programsFolder, "*.appref-ms", SearchOption.AllDirectories))
                {
                    var fileName = Path.GetFileNameWithoutExtension(file);
                    // The match is case-insensitive on the file name without its extension; the
                    // first hit is returned.
                    if (fileName.IndexOf("XFormViewer", StringComparison.OrdinalIgnoreCase) >= 0 ||
                        fileName.IndexOf("FormViewer", StringComparison.OrdinalIgnoreCase) >= 0)
                    {
                        return file;
                    }
                }
            }
            catch
            {
                // ignore search errors
            }
            return null;
        }

        // Create a desktop shortcut pointing directly at the executable.
        // Use WScript.Shell COM if available; otherwise write a .url file as a fallback.
        private static void CreateShortcutForExe(string exePath, string shortcutName)
        {
            // Any failure, COM errors included, is dropped, so the caller never learns whether a
            // shortcut was made.
            try
            {
                string desktop = Environment.GetFolderPath(Environment.SpecialFolder.DesktopDirectory);
                string lnkPath = Path.Combine(desktop, shortcutName + ".lnk");

                // Use dynamic COM to create a .lnk file (works on Windows)
                Type? shellType = Type.GetTypeFromProgID("WScript.Shell");
                // A null type means the WScript.Shell ProgID is not registered, so the .url file
                // is written instead.
                if (shellType != null)
                {
                    // Late-bound dynamic calls need no compile-time COM reference, but a
                    // misspelled member fails only at run time.
                    dynamic wshShell = Activator.CreateInstance(shellType)!;
                    dynamic shortcut = wshShell.CreateShortcut(lnkPath);
                    shortcut.TargetPath = exePath;
                    shortcut.WorkingDirectory = Path.GetDirectoryName(exePath);
                    // A WindowStyle of 1 opens the target in a normal window.
                    shortcut.WindowStyle = 1;
                    shortcut.IconLocation = exePath + ",0";
                    shortcut.Save();
                }
                else
                {
                    // Fallback: write .url file
                    string urlPath = Path.Combine(desktop, shortcutName + ".url");
                    string content = "[InternetShortcut]" + Environment.NewLine + "URL=file:///" + exePath;
                    File.WriteAllText(urlPath, content);
                }
            }
            catch
            {
                // ignore shortcut creation failures
            }
        }

        // Copy the .appref-ms so the ClickOnce shortcut works when launched from the Desktop
        private static void CopyAppRefToDesktop(string apprefPath)
        {
            // The destination name is fixed, and overwrite true replaces an earlier copy instead
            // of throwing.
            try
            {
                string desktop = Environment.GetFolderPath(Environment.SpecialFolder.DesktopDirectory);
                string dest = Path.Combine(desktop, "XFormViewer.appref-ms");
                File.Copy(apprefPath, dest, true);
            }
            catch
            {
                // ignore copy failures
            }
        }

        /// <summary>
        /// Wired to Load in InitializeComponent but has no body.
        /// </summary>
        private void FileAssociateForm_Load(object? sender, EventArgs e)
        {
        }

        private void CancelButton_Click(object? sender, EventArgs e)
        {
            // Closes without touching the registry or the desktop.
            Close();
        }

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        /// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
        protected override void Dispose(bool disposing)
        {
            // InitializeComponent never assigns components, so here it stays null and only the
            // base disposal runs.
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Windows Form Designer generated code

        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.chkFVP = new CheckBox();
            this.chkAVI = new CheckBox();
            this.chkMP4 = new CheckBox();
            this.chkM4V = new CheckBox();
            this.label1 = new Label();
            this.CancelButton = new Button();
            this.OkButton = new Button();
            this.chkAddAppIcon = new CheckBox();
            this.SuspendLayout();
            // 
            // chkFVP
            // 
            this.chkFVP.AutoSize = true;
            this.chkFVP.Location = new System.Drawing.Point(35, 73);
            this.chkFVP.Margin = new Padding(3, 4, 3, 4);
            this.chkFVP.Name = "chkFVP";
            this.chkFVP.Size = new System.Drawing.Size(64, 24);
            this.chkFVP.TabIndex = 0;
            this.chkFVP.Text = "*.FVP";
            this.chkFVP.UseVisualStyleBackColor = true;
            // 
            // chkAVI
            // 
            this.chkAVI.AutoSize = true;
            this.chkAVI.Location = new System.Drawing.Point(35, 40);
            this.chkAVI.Margin = new Padding(3, 4, 3, 4);
            this.chkAVI.Name = "chkAVI";
            this.chkAVI.Size = new System.Drawing.Size(62, 24);
            this.chkAVI.TabIndex = 1;
            this.chkAVI.Text = "*.AVI";
            this.chkAVI.UseVisualStyleBackColor = true;
            // 
            // chkMP4
            // 
            this.chkMP4.AutoSize = true;
            this.chkMP4.Location = new System.Drawing.Point(127, 40);
            this.chkMP4.Margin = new Padding(3, 4, 3, 4);
            this.chkMP4.Name = "chkMP4";
            this.chkMP4.Size = new System.Drawing.Size(69, 24);
            this.chkMP4.TabIndex = 2;
            this.chkMP4.Text = "*.MP4";
            this.chkMP4.UseVisualStyleBackColor = true;
            // 
            // chkM4V
            // 
            this.chkM4V.AutoSize = true;
            this.chkM4V.Location = new System.Drawing.Point(225, 40);
            this.chkM4V.Margin = new Padding(3, 4, 3, 4);
            this.chkM4V.Name = "chkM4V";
            this.chkM4V.Size = new System.Drawing.Size(70, 24);
            this.chkM4V.TabIndex = 3;
            this.chkM4V.Text = "*.M4V";
            this.chkM4V.UseVisualStyleBackColor = true;
            // 
            // label1
            // 
            this.label1.AutoSize = true;
            this.label1.Location = new System.Drawing.Point(9, 8);
            this.label1.Name = "label1";
            this.label1.Size = new System.Drawing.Size(324, 20);
            this.label1.TabIndex = 4;
            this.label1.Text = "Check Extensions to  Associate with FormViewer";
            // 
            // CancelButton
            // 
            this.CancelButton.Location = new System.Drawing.Point(178, 136);
            this.CancelButton.Margin = new Padding(3, 4, 3, 4);
            this.CancelButton.Name = "CancelButton";
            this.CancelButton.Size = new System.Drawing.Size(71, 29);
            this.CancelButton.TabIndex = 5;
            this.CancelButton.Text = "Cancel";
            this.CancelButton.UseVisualStyleBackColor = true;
            this.CancelButton.Click += new EventHandler(this.CancelButton_Click);
            // 
            // OkButton
            // 
            this.OkButton.Location = new System.Drawing.Point(256, 136);
            this.OkButton.Margin = new Padding(3, 4, 3, 4);
            this.OkButton.Name = "OkButton";
            this.OkButton.Size = new System.Drawing.Size(71, 29);
            this.OkButton.TabIndex = 6;
            this.OkButton.Text = "Set";
            this.OkButton.UseVisualStyleBackColor = true;
            this.OkButton.Click += new EventHandler(this.OkButton_Click);
            // 
            // chkAddAppIcon
            // 
            this.chkAddAppIcon.AutoSize = true;
            this.chkAddAppIcon.Location = new System.Drawing.Point(35, 105);
            this.chkAddAppIcon.Margin = new Padding(3, 4, 3, 4);
            this.chkAddAppIcon.Name = "chkAddAppIcon";
            this.chkAddAppIcon.Size = new System.Drawing.Size(240, 24);
            this.chkAddAppIcon.TabIndex = 7;
            this.chkAddAppIcon.Text = "Add FormView Icon on Desktop";
            this.chkAddAppIcon.UseVisualStyleBackColor = true;
            // 
            // FileAssociateForm
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(8F, 20F);
            this.AutoScaleMode = AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(343, 172);
            this.Controls.Add(this.chkAddAppIcon);
            this.Controls.Add(this.OkButton);
            this.Controls.Add(this.CancelButton);
            this.Controls.Add(this.label1);
            this.Controls.Add(this.chkM4V);
            this.Controls.Add(this.chkMP4);
            this.Controls.Add(this.chkAVI);
            this.Controls.Add(this.chkFVP);
            this.FormBorderStyle = FormBorderStyle.FixedDialog;
            this.Margin = new Padding(3, 4, 3, 4);
            this.Name = "FileAssociateForm";
            this.StartPosition = FormStartPosition.Manual;
            this.Text = "File Association";
            this.TopMost = true;
            this.Load += new EventHandler(this.FileAssociateForm_Load);
            this.ResumeLayout(false);
            this.PerformLayout();
        }

        #endregion
    }
}
