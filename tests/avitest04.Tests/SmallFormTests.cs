/*
 * Drives two small dialogs through their buttons and checks a self-closing message box. Saving
 * defaults must persist to settings storage, cancelling must change nothing, and the timed box
 * must dispose of itself while the test pumps messages. Shared files and settings are put back in
 * finally blocks.
 */
using avitest04.Properties;

namespace avitest04.Tests;

public class SmallFormTests
{
    [Fact]
    public void SaveSettingAsDefaultWritesTheDialogValuesThatANewSettingsReadsBack()
    {
        var c = TestKit.Controller();
        // The dialog's work folder also goes to this file, which a later start reads.
        string info = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.MyDocuments), "XFormViwer.info");
        string oldInfo = File.ReadAllText(info);
        try
        {
            // The handler waits for the modal dialog to appear, because saveDefaultMenu_Click
            // blocks until the dialog closes.
            TestKit.WhenShown<frmDefaultSetting>(dialog =>
            {
                dialog.Controls.OfType<TextBox>().First().Text = "512";   // Video Width
                ((Button)dialog.AcceptButton).PerformClick();
            });
            TestKit.Call(c, "saveDefaultMenu_Click", c, EventArgs.Empty);

            Assert.Equal(512, FrmController.TmpWidth);
            // A fresh Settings reads from storage, so these checks prove the values were saved and
            // not only held in memory.
            var saved = new Settings();
            Assert.Equal(512, saved.dWidth);
            Assert.Equal(FrmController.timeUnit, saved.dTimeUnit);
        }
        finally
        {
            // The tests keep a settings file of their own; it goes back to the defaults.
            Settings.Default.Reset();
            FrmController.TmpWidth = Settings.Default.dWidth;
            File.WriteAllText(info, oldInfo);
        }
    }

    [Fact]
    public void CancelledDefaultSettingLeavesTheFields()
    {
        TestKit.Controller();
        int width = FrmController.TmpWidth;
        TestKit.WhenShown<frmDefaultSetting>(dialog =>
        {
            // Text that cannot be a number, then Cancel: nothing may be parsed or stored.
            dialog.Controls.OfType<TextBox>().First().Text = "not a number";
            ((Button)dialog.CancelButton).PerformClick();
        });
        new frmDefaultSetting().ShowDialog();
        Assert.Equal(width, FrmController.TmpWidth);
    }

    [Fact]
    public void TimedMessageBoxClosesItself()
    {
        var box = new frmMyMessageBox("Some Video Forms are Off Screen.", 200);
        box.Show();
        var until = DateTime.Now.AddSeconds(3);
        // No message loop runs in a test, so DoEvents lets the box's own timer fire; the loop
        // gives up after three seconds.
        while (!box.IsDisposed && DateTime.Now < until)
        {
            Application.DoEvents();
            System.Threading.Thread.Sleep(20);
        }
        Assert.True(box.IsDisposed);
    }
}
