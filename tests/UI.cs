using System;
using System.Collections;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Reflection;
using System.Runtime.ExceptionServices;
using System.Text;
using System.Threading;
using System.Windows.Forms;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>Drives the program's forms from a test as a user would, through their own controls and handlers.</summary>
static class UI
{
    public const string Diary = "/My Documents/MyDiary";
    public static readonly Encoding SJis = Encoding.GetEncoding("Shift-JIS");

    public static T Get<T>(object o, string field)
    {
        Type t = o as Type ?? o.GetType();
        return (T)t.GetField(field, BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance | BindingFlags.Static).GetValue(o is Type ? null : o);
    }

    public static object Call(object o, string method, params object[] args)
    {
        return o.GetType().GetMethod(method, BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance).Invoke(o, args);
    }

    /// <summary>
    /// Runs start on this thread; while it runs (and after it returns) the steps run one after the
    /// other on timer ticks, so they reach modal dialogs and loops that start opens. A step that
    /// returns false is tried again at the next tick. A step that fails, or a minute gone, closes
    /// every window so that start returns, and fails the test.
    /// </summary>
    public static void Drive(Action start, params Func<bool>[] steps)
    {
        int next = 0;
        Exception failure = null;
        DateTime end = DateTime.Now.AddSeconds(60);
        bool posted = false;
        // A step runs from the message queue, not inside the tick: a timer does not tick again
        // while its own handler is in a dialog that the step opened.
        Control queue = new Control();
        IntPtr handle = queue.Handle;
        System.Windows.Forms.Timer timer = new System.Windows.Forms.Timer { Interval = 50 };
        timer.Tick += delegate
        {
            if (failure == null && DateTime.Now > end) failure = new TimeoutException("step " + next + " did not finish");
            if (failure != null)
            {
                foreach (Form f in new ArrayList(Application.OpenForms)) f.Close();
                return;
            }
            if (posted || next >= steps.Length) return;
            int i = next++;
            posted = true;
            queue.BeginInvoke((MethodInvoker)delegate
            {
                posted = false;
                try { if (!steps[i]()) next = i; }
                catch (Exception e) { failure = e; }
            });
        };
        timer.Start();
        try
        {
            start();
            while ((next < steps.Length || posted) && failure == null && DateTime.Now < end) { Application.DoEvents(); Thread.Sleep(10); }
        }
        finally { timer.Dispose(); queue.Dispose(); }
        if (failure != null) ExceptionDispatchInfo.Capture(failure).Throw();
        Assert.True(next == steps.Length, "step " + next + " did not finish");
    }

    /// <summary>A step that answers the open message box and adds its text to seen.</summary>
    public static Func<bool> Answer(List<string> seen, DialogResult result = DialogResult.OK)
    {
        return delegate
        {
            foreach (Form f in new ArrayList(Application.OpenForms))
            {
                if (f.GetType().Name != "MessageBoxForm") continue;
                seen.Add(Get<string>(f, "msgbox_text"));
                f.DialogResult = result;
                return true;
            }
            return false;
        };
    }

    /// <summary>The shown window of type T, or null.</summary>
    public static T Shown<T>() where T : Form
    {
        return System.Linq.Enumerable.FirstOrDefault(System.Linq.Enumerable.OfType<T>(Application.OpenForms), f => f.Visible);
    }

    public static void Click(Form f, string button) { Get<Button>(f, button).PerformClick(); }

    /// <summary>A pen tap at the point where the gallery drew a marker (its hit box is centred there).</summary>
    public static void Tap(Form gallery, int x, int y)
    {
        Call(gallery, "OnMouseDown", new MouseEventArgs(MouseButtons.Left, 1, x, y, 0));
        Call(gallery, "OnMouseUp", new MouseEventArgs(MouseButtons.Left, 1, x, y, 0));
    }

    public static void WriteEntry(string date, string title, string body)
    {
        Directory.CreateDirectory(Diary + "/text");
        File.WriteAllText(Diary + "/text/" + date + ".txt", title + "\r\n\r\n" + body + "\r\n", SJis);
    }

    public static void WritePhoto(string date, int width, int height)
    {
        Directory.CreateDirectory(Diary + "/image");
        using (Bitmap photo = new Bitmap(width, height))
        {
            using (Graphics g = Graphics.FromImage(photo)) g.Clear(Color.Red);
            photo.Save(Diary + "/image/" + date + ".jpg", ImageFormat.Jpeg);
        }
    }

    /// <summary>What the screen shows of a rectangle of a control, once its window has painted.</summary>
    public static Bitmap OnScreen(Control c, Rectangle r)
    {
        for (int i = 0; i < 50; i++) { Application.DoEvents(); Thread.Sleep(10); }
        Bitmap b = new Bitmap(r.Width, r.Height);
        using (Graphics g = Graphics.FromImage(b)) g.CopyFromScreen(c.PointToScreen(r.Location), Point.Empty, r.Size);
        return b;
    }

    public static string[] ReadEntry(string date)
    {
        return File.ReadAllLines(Diary + "/text/" + date + ".txt", SJis);
    }

    public static void Remove(params string[] dates)
    {
        foreach (string d in dates)
        {
            File.Delete(Diary + "/text/" + d + ".txt");
            File.Delete(Diary + "/image/" + d + ".jpg");
        }
    }
}
