using avitest04.Properties;

namespace avitest04.Tests;

public class SmallFormTests
{
    [Fact]
    public void SaveSettingAsDefaultWritesTheDialogValuesThatANewSettingsReadsBack()
    {
        var c = TestKit.Controller();
        int oldWidth = Settings.Default.dWidth;
        try
        {
            TestKit.WhenShown<frmDefaultSetting>(dialog =>
            {
                dialog.Controls.OfType<TextBox>().First().Text = "512";   // Video Width
                ((Button)dialog.AcceptButton).PerformClick();
            });
            TestKit.Call(c, "saveDefaultMenu_Click", c, EventArgs.Empty);

            Assert.Equal(512, FrmController.TmpWidth);
            Assert.Equal(512, new Settings().dWidth);
        }
        finally
        {
            FrmController.TmpWidth = oldWidth;
            Settings.Default.dWidth = oldWidth;
            Settings.Default.Save();
        }
    }

    [Fact]
    public void CancelledDefaultSettingLeavesTheFields()
    {
        TestKit.Controller();
        int width = FrmController.TmpWidth;
        TestKit.WhenShown<frmDefaultSetting>(dialog =>
        {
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
        while (!box.IsDisposed && DateTime.Now < until)
        {
            Application.DoEvents();
            System.Threading.Thread.Sleep(20);
        }
        Assert.True(box.IsDisposed);
    }
}
