/*
 * Each test gets a fresh temp site folder holding cgi-bin/dalylog.dat, a DiaryServer.exe process
 * run with mono on a free loopback port, and the default web proxy pointed at that port, so the
 * gallery's requests reach the local server. The log holds three records whose fields are joined
 * by "<>", each with a base64 JPEG photo, plus a short two-field line between the second and third
 * records. NetGallery presses ネットギャラリー, answers the download question, runs the given steps inside
 * the gallery and closes it. Dispose kills the server, deletes the site, the kept copy and the
 * written photos, and writes user.xml back.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Windows.Forms;
using Meshes;
using Xunit;

/// <summary>The net gallery, fetching from the stand-in diary server through a proxy setting.</summary>
public class NetGalleryTests : IDisposable
{
    /// <summary>
    /// Expected titles of map[0] to map[2], in log order.
    /// </summary>
    static readonly string[] Titles = { "春の日", "夏の海", "秋の山" };
    /// <summary>
    /// xUnit makes a new instance per test, so every test gets its own site folder.
    /// </summary>
    readonly string site = Path.Combine(Path.GetTempPath(), "site-" + Guid.NewGuid().ToString("N"));
    /// <summary>
    /// The gallery's kept copy of the downloaded log; it is compared with the log and deleted after
    /// each test.
    /// </summary>
    readonly string kept = UI.Diary + "/data/netdata.txt";
    /// <summary>
    /// user.xml as the first start wrote it; Dispose writes it back.
    /// </summary>
    readonly string settings;
    /// <summary>
    /// The exact JPEG bytes of each record, compared with the photo files the gallery writes.
    /// </summary>
    readonly List<byte[]> photos = new List<byte[]>();
    readonly string log;
    readonly int port;
    Process server;

    public NetGalleryTests()
    {
        // The first start writes the settings that the gallery needs.
        TitleScreenTests.Start().Dispose();
        settings = File.ReadAllText(ClassTool.GetFullPath("data\\user.xml"));
        List<string> lines = new List<string>();
        for (int i = 0; i < 3; i++)
        {
            MemoryStream jpeg = new MemoryStream();
            using (Bitmap photo = new Bitmap(4 + i, 3)) photo.Save(jpeg, ImageFormat.Jpeg);
            photos.Add(jpeg.ToArray());
            // Fields: id net + i, x, name, base64 photo, title, body with <br> and &, date; e.g. i
            // = 1 gives id net1 and 2007年01月02日.
            lines.Add("net" + i + "<>x<>名前" + i + "<>" + Convert.ToBase64String(photos[i]) + "<>" + Titles[i] + "<>本文" + i + "<br>雨&風<>2007年01月0" + (i + 1) + "日");
        }
        // Index 2 puts the short line after net0 and net1 and before net2; ShowsRecords still
        // expects the three titles in a row.
        lines.Insert(2, "短い<>行");
        log = string.Join("\n", lines) + "\n";
        Directory.CreateDirectory(site + "/cgi-bin");
        File.WriteAllText(site + "/cgi-bin/dalylog.dat", log);
        // Port 0 lets the system choose a free port, which is released at once so the server can
        // bind it.
        TcpListener probe = new TcpListener(IPAddress.Loopback, 0);
        probe.Start();
        port = ((IPEndPoint)probe.LocalEndpoint).Port;
        probe.Stop();
        // Runs DiaryServer.exe from the test assembly's folder with the port and site folder as
        // arguments, quoted for paths with spaces.
        server = Process.Start(new ProcessStartInfo("mono", "\"" + Path.Combine(Path.GetDirectoryName(typeof(NetGalleryTests).Assembly.Location), "DiaryServer.exe") + "\" " + port + " \"" + site + "\"") { UseShellExecute = false });
        // Polls up to 100 times, 100 ms apart, until a connection succeeds; if none does, the
        // constructor goes on and the tests fail later.
        for (int i = 0; i < 100; i++)
        {
            try { new TcpClient("127.0.0.1", port).Close(); break; }
            catch (SocketException) { System.Threading.Thread.Sleep(100); }
        }
        WebRequest.DefaultWebProxy = new WebProxy("127.0.0.1", port);
        InitialData idata = InitialData.LoadInitialData();
        // Every test starts with helpGaller set, whatever earlier tests left.
        idata.helpGaller = true;
        InitialData.SaveInitialData(idata);
    }

    public void Dispose()
    {
        // The third test kills the server itself, and Kill on an exited process would throw.
        if (!server.HasExited) server.Kill();
        Directory.Delete(site, true);
        File.Delete(kept);
        for (int i = 0; i < 3; i++) File.Delete(UI.Diary + "/netimage/net" + i + ".jpg");
        File.WriteAllText(ClassTool.GetFullPath("data\\user.xml"), settings);
    }

    /// <summary>ネットギャラリー, answering the download question; steps run in the gallery, which is then closed.</summary>
    static void NetGallery(List<string> seen, bool download, params Func<Meshes.Meshes, ClassMap[], bool>[] steps)
    {
        // Set by the wait step and read by every later step through the closures.
        Meshes.Meshes m = null;
        // The first message is the download question, answered Yes or No.
        List<Func<bool>> all = new List<Func<bool>> { UI.Answer(seen, download ? DialogResult.Yes : DialogResult.No) };
        // After a download one more message follows and is answered.
        if (download) all.Add(UI.Answer(seen));
        all.Add(() => (m = Application.OpenForms.OfType<Meshes.Meshes>().FirstOrDefault(g => g.Created)) != null);
        // Each step gets the gallery and its map as they stand when the step runs, not when it was
        // built.
        all.AddRange(steps.Select(s => (Func<bool>)(() => s(m, UI.Get<ClassMap[]>(m, "map")))));
        // Closing the gallery last lets Drive return.
        all.Add(() => { UI.Get<MenuItem>(m, "menuItemClose").PerformClick(); return true; });
        using (Form3 f = TitleScreenTests.Start()) UI.Drive(() => UI.Get<Button>(f, "buttonNet").PerformClick(), all.ToArray());
    }

    static bool ShowsRecords(ClassMap[] map)
    {
        Assert.Equal(Titles, map.Take(3).Select(s => s.Title));
        // Only three records come through; the short line adds none, so slot 3 stays empty.
        Assert.Equal("", map[3].Date);
        Assert.Equal("2007年01月02日", map[1].Date);
        Assert.Equal("名前1", map[1].Name);
        // The body is kept as the log has it, with <br> and & unchanged.
        Assert.Equal("本文1<br>雨&風", map[1].Content);
        // The photo path is the device diary path plus netimage and the record id.
        Assert.Equal(@"\My Documents\MyDiary\netimage\net1.jpg", map[1].ImageFile);
        return true;
    }

    [Fact]
    public void YesDownloadsKeepsTheRecordsAndWritesThePhotos()
    {
        List<string> seen = new List<string>();
        NetGallery(seen, true, (m, map) =>
        {
            ShowsRecords(map);
            // 5 wide means the slot shows record 1's own downloaded photo.
            Assert.Equal(5, UI.Get<Bitmap>(UI.Get<object>(map[1], "meshObjTextures"), "Picture").Width);
            return true;
        });
        Assert.Equal("サーバから最新日記を取得しますか？", seen[0]);
        // Read as Shift-JIS; CRLF is turned into LF and the trailing newlines into exactly one, so
        // the kept copy must hold every line, the short one included.
        Assert.Equal(log, File.ReadAllText(kept, UI.SJis).Replace("\r\n", "\n").TrimEnd('\n') + "\n");
        for (int i = 0; i < 3; i++) Assert.Equal(photos[i], File.ReadAllBytes(UI.Diary + "/netimage/net" + i + ".jpg"));
    }

    [Fact]
    public void DetailViewWritesTheEntrysPageAndMovesToItsNeighbours()
    {
        // The page that the detail view writes for the shown entry.
        string page = ClassTool.GetFullPath("data\\view.html");
        NetGallery(new List<string>(), true, (m, map) =>
        {
            // The same 64 shift as in GalleryTests puts the tap on slot 1.
            UI.Tap(m, map[1].dispX - 64, map[1].dispY);
            Assert.Same(map[1], UI.Get<ClassMap>(m, "selectMap"));
            UI.Get<MenuItem>(m, "menuItemView").PerformClick();
            return true;
        }, (m, map) =>
        {
            FormNetView view = UI.Shown<FormNetView>();
            if (view == null) return false;
            string html = File.ReadAllText(page, UI.SJis);
            // & must come out as &amp; in the page while <br> stays markup.
            foreach (string part in new[] { map[1].ImageFile, "2007年01月02日", "名前1", "夏の海", "本文1<br>雨&amp;風" }) Assert.Contains(part, html);
            // Right goes from record 1 to 2; pressing it again on the last record leaves 秋の山 in
            // place.
            UI.Get<MenuItem>(view, "menuRight").PerformClick();
            Assert.Contains("秋の山", File.ReadAllText(page, UI.SJis));
            UI.Get<MenuItem>(view, "menuRight").PerformClick();
            Assert.Contains("秋の山", File.ReadAllText(page, UI.SJis));
            // Two lefts go from record 2 back to record 0, 春の日.
            UI.Get<MenuItem>(view, "menuLeft").PerformClick();
            UI.Get<MenuItem>(view, "menuLeft").PerformClick();
            Assert.Contains("春の日", File.ReadAllText(page, UI.SJis));
            view.Close();
            return true;
        });
    }

    [Fact]
    public void NoShowsTheKeptCopyAndYesWithTheServerDownSaysSo()
    {
        // The first run downloads, so a kept copy exists for the No run.
        NetGallery(new List<string>(), true);
        server.Kill();
        // Waits for the exit so the next run really finds the server down.
        server.WaitForExit();
        // No reads the kept copy, so the records show without the server.
        NetGallery(new List<string>(), false, (m, map) => ShowsRecords(map));

        List<string> seen = new List<string>();
        using (Form3 f = TitleScreenTests.Start())
            UI.Drive(() => UI.Get<Button>(f, "buttonNet").PerformClick(), UI.Answer(seen, DialogResult.Yes), UI.Answer(seen));
        Assert.StartsWith("ギャラリーの初期化でエラーが発生しました:", seen[1]);
    }
}
