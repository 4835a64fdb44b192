/*
 * Round-trips the controller's project files. A saved project is reopened and then appended, and
 * it must bring back every movie setting. Closing the controller must write the last session, and
 * queued paths from later starts must open one per timer tick. The last test also launches three
 * real copies of the program under mono with a private HOME, to check that only one keeps running
 * while each leaves a queue file.
 */
using avitest04.Services;

namespace avitest04.Tests;

public class ProjectTests
{
    [Fact]
    public void SavedProjectOpensWithEveryMovieSettingAndAddAppends()
    {
        var c = TestKit.Controller();
        TestKit.Drop(c, TestKit.MakeVideo("p1.avi"), TestKit.MakeVideo("p2.avi"));
        frmMovie m = c.Movies[1];
        m.title = "Side";
        m.triggerFrame = 3;
        m.frameRate = 60;
        m.mirrorImage = true;
        m.virLine = true;
        m.VirLine_Loc_X = 40;
        m.horLineColor = Color.Blue;
        m.cR = 1.25;
        m.cA = -7.5;
        m.cGamma = 1.4;
        m.oX = 3.5f;
        m.offsetFrame = 2;
        m.Left += 30;
        FrmController.playbackSpeed = 30;
        // Captured before saving so the reopened movie can be compared field by field in one
        // tuple; the color is compared by its name.
        var expected = (m.aviPath, m.title, m.Left, m.Top, m.triggerFrame, m.frameRate, m.mirrorImage, m.virLine, m.VirLine_Loc_X, m.horLineColor.Name, m.cR, m.cA, m.cGamma, m.oX, m.offsetFrame);

        string project = Path.Combine(TestKit.Folder, "movies.fvp");
        ProjectService.SaveProject(c, project);
        string[] lines = File.ReadAllLines(project);
        // One header line plus one line per movie, so two movies give three lines; each movie line
        // carries 23 tab-separated fields.
        Assert.Equal(3, lines.Length);
        Assert.All(lines.Skip(1), line => Assert.Equal(23, line.Split('\t').Length));

        TestKit.Call(c, "ClearFormInstace");
        // -1 means no slot is in use; after opening the two movies the number is 1, the index of
        // the last filled slot.
        Assert.Equal(-1, c.OpenedMovieNumber);
        ProjectService.OpenProject(c, project);
        m = c.Movies[1];
        Assert.Equal(1, c.OpenedMovieNumber);
        Assert.Equal(expected, (m.aviPath, m.title, m.Left, m.Top, m.triggerFrame, m.frameRate, m.mirrorImage, m.virLine, m.VirLine_Loc_X, m.horLineColor.Name, m.cR, m.cA, m.cGamma, m.oX, m.offsetFrame));
        Assert.Equal("Side", m.Text);
        // playbackSpeed was 30 when the project was saved; opening it is expected to leave timer1
        // at an interval of 5 ms.
        Assert.Equal(5, TestKit.Field<System.Windows.Forms.Timer>(c, "timer1").Interval);

        ProjectService.AppendProject(c, project);
        // Appending puts the project's two movies after the two already open, filling slots 2 and
        // 3, so slot 2 repeats slot 0's file.
        Assert.Equal(3, c.OpenedMovieNumber);
        Assert.Equal(c.Movies[0].aviPath, c.Movies[2].aviPath);
    }

    [Fact]
    public void ClosingTheControllerWritesTheLastSession()
    {
        var c = TestKit.Controller();
        TestKit.Drop(c, TestKit.MakeVideo("last.avi"));
        Properties.Settings.Default.dWorkFolder = TestKit.Folder;
        try
        {
            // The FormClosed handler is invoked directly; it writes LastSession.fvp into
            // dWorkFolder, and the file's second line holds the first movie.
            TestKit.Call(c, "FrmController_FormClosed", c, new FormClosedEventArgs(CloseReason.UserClosing));
            string[] lines = File.ReadAllLines(Path.Combine(TestKit.Folder, "LastSession.fvp"));
            Assert.StartsWith(c.Movies[0].aviPath + "\t", lines[1]);
        }
        finally
        {
            // Runs even when an assertion fails, so the work folder setting does not carry into
            // other tests.
            Properties.Settings.Default.dWorkFolder = "";
        }
    }

    [Fact]
    public void QueuedFilesFromASecondStartOpenOneATick()
    {
        var c = TestKit.Controller();
        string a = TestKit.MakeVideo("q1.avi"), b = TestKit.MakeVideo("q2.avi");
        // program.cs writes the paths of a second start this way.
        File.WriteAllLines(Path.Combine(FrmController.TmpWorkFolder, "2026121300000000.que"), new[] { a, b });

        TestKit.Call(c, "tmrAddFiles_Tick", c, EventArgs.Empty);
        Assert.Equal(a, c.Movies[0].aviPath);
        TestKit.Call(c, "tmrAddFiles_Tick", c, EventArgs.Empty);
        Assert.Equal(b, c.Movies[1].aviPath);
        // Each tick takes one path; once the queue file is used up it is deleted, and
        // ProcessQueueFile then has nothing left to return.
        Assert.Empty(Directory.GetFiles(FrmController.TmpWorkFolder, "*.que"));
        Assert.Null(SessionService.ProcessQueueFile(FrmController.TmpWorkFolder));

        // Three starts at the same moment: each writes its own queue file, and the first keeps
        // running. The queue folder named by XFormViwer.info is not the survivor's work folder,
        // so the files stay to be counted.
        string home = Directory.CreateDirectory(Path.Combine(TestKit.Folder, "home")).FullName;
        string queue = Directory.CreateDirectory(Path.Combine(TestKit.Folder, "queue")).FullName;
        File.WriteAllText(Path.Combine(home, "XFormViwer.info"), queue);
        var starts = new[] { a, b, a }.Select(file =>
        {
            var info = new System.Diagnostics.ProcessStartInfo("mono", $"\"{typeof(FrmController).Assembly.Location}\" \"{file}\"") { UseShellExecute = false };
            info.EnvironmentVariables["HOME"] = home;
            return info;
        }).ToList().Select(System.Diagnostics.Process.Start).ToList();
        System.Threading.Thread.Sleep(10000);
        // Counted before any kill; after ten seconds the later starts are expected to have exited.
        int running = starts.Count(p => !p.HasExited);
        // Kills whatever still runs so that no copy outlives the test.
        starts.ForEach(p => { if (!p.HasExited) p.Kill(); });
        Assert.Equal(1, running);
        Assert.Equal(3, Directory.GetFiles(queue, "*.que").Length);
    }
}
