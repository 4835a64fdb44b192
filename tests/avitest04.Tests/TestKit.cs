using System.Reflection;
using OpenCvSharp;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace avitest04.Tests;

/// <summary>
/// Small videos made at run time, a started controller, and calls into the forms' private
/// handlers the way their menus and keys reach them.
/// </summary>
internal static class TestKit
{
    public static readonly string Folder = Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), "avitest04-tests-" + Guid.NewGuid().ToString("N"))).FullName;

    private static FrmController? controller;

    /// <summary>
    /// Frame i is filled with blue 8 * i, green 100 and red 200, with a white square at the top
    /// left so that rotation and mirroring show.
    /// </summary>
    public static string MakeVideo(string name, int frames = 30, int width = 160, int height = 120)
    {
        string path = Path.Combine(Folder, name);
        using var writer = new VideoWriter(path, FourCC.MJPG, 30, new OpenCvSharp.Size(width, height));
        for (int i = 0; i < frames; i++)
        {
            using var frame = new Mat(height, width, MatType.CV_8UC3, new Scalar(8 * i % 256, 100, 200));
            Cv2.Rectangle(frame, new Rect(10, 10, width / 4, height / 4), Scalar.White, -1);
            writer.Write(frame);
        }
        return path;
    }

    /// <summary>
    /// The controller, started once as the program starts it, and cleared before each use.
    /// </summary>
    public static FrmController Controller()
    {
        if (controller == null)
        {
            controller = new FrmController();
            controller.Show();
            FrmController.TmpWorkFolder = Folder + Path.DirectorySeparatorChar;
            Directory.CreateDirectory(Path.Combine(Folder, ".TmpFormViewer"));
        }
        Call(controller, "ClearFormInstace");
        FrmController.ControllerTime = 0;
        FrmController.stepTime = 333;
        FrmController.autoLayout = true;
        FrmController.deletedPath.Clear();
        Application.DoEvents();
        return controller;
    }

    /// <summary>
    /// Opens the files as a drop on the controller does.
    /// </summary>
    public static void Drop(FrmController c, params string[] paths)
    {
        var data = new DataObject(DataFormats.FileDrop, paths);
        c.FrmController_DragDrop(c, new DragEventArgs(data, 0, 0, 0, DragDropEffects.Copy, DragDropEffects.Copy));
        Application.DoEvents();
    }

    /// <summary>
    /// Runs answer on the first modal form of type T (with that caption) that opens, once the
    /// loop is idle.
    /// </summary>
    public static void WhenShown<T>(Action<T> answer, string? caption = null) where T : Form
    {
        EventHandler? onIdle = null;
        onIdle = (s, e) =>
        {
            T? form = Application.OpenForms.OfType<T>().FirstOrDefault(f => f.Visible && (caption == null || f.Text == caption));
            if (form == null) return;
            Application.Idle -= onIdle;
            answer(form);
        };
        Application.Idle += onIdle;
    }

    /// <summary>
    /// Presses or releases Shift in Mono's X11 keyboard state, which Control.ModifierKeys reads.
    /// </summary>
    public static void HoldShift(bool down)
    {
        var all = BindingFlags.Static | BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public;
        object keyboard = typeof(Form).Assembly.GetType("System.Windows.Forms.XplatUIX11")!.GetField("Keyboard", all)!.GetValue(null)!;
        ((byte[])keyboard.GetType().GetField("key_state_table", all)!.GetValue(keyboard)!)[(int)Keys.ShiftKey] = (byte)(down ? 0x80 : 0);
    }

    public static object? Call(object target, string method, params object?[] args)
    {
        MethodInfo m = target.GetType().GetMethod(method, BindingFlags.Instance | BindingFlags.Static | BindingFlags.NonPublic | BindingFlags.Public)!;
        return m.Invoke(target, args);
    }

    public static T Field<T>(object target, string name) =>
        (T)target.GetType().GetField(name, BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public)!.GetValue(target)!;

    /// <summary>
    /// Blue value that a movie window shows away from the white square, which tells the frame.
    /// </summary>
    public static int ShownBlue(frmMovie movie)
    {
        var image = (Bitmap)movie.pictureBox1.Image;
        return image.GetPixel(image.Width * 3 / 4, image.Height * 3 / 4).B;
    }
}
