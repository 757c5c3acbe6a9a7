/*
 * Drives the diary gallery opened from the title screen through UI.Drive, which takes a starting
 * action and then a series of step delegates; a step returns false while what it waits for has not
 * happened yet and true once it has done its part. The first test writes 25 entries dated
 * 2090年01月01日 to 25日, with a photo for the last one. It then checks paging, selecting and opening
 * an entry, and that the view holds still. The second test checks the two messages with which the
 * gallery refuses to open. Entries, settings and screen orientation are put back in finally blocks
 * so later tests start from the same state.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using DiaryGaller;
using Meshes;
using Microsoft.WindowsCE.Forms;
using Xunit;

/// <summary>The diary gallery, from the title screen's 日記ギャラリー.</summary>
public class GalleryTests
{
    /// <summary>
    /// Zero-pads the day so names sort and match the entry files, e.g. Day(5) gives "2090年01月05日".
    /// </summary>
    static string Day(int i) { return "2090年01月" + i.ToString("00") + "日"; }

    static Meshes.Meshes Gallery()
    {
        // Null until a created gallery form has filled its map field, so it doubles as the wait
        // condition for the gallery being ready.
        return Application.OpenForms.OfType<Meshes.Meshes>().FirstOrDefault(m => m.Created && UI.Get<ClassMap[]>(m, "map") != null);
    }

    static float Heading(Meshes.Meshes gallery)
    {
        // Reads the float R of element 0 of the gallery's pl array; the test only compares two
        // readings of it taken a second apart.
        return UI.Get<float>(UI.Get<Array>(gallery, "pl").GetValue(0), "R");
    }

    static Bitmap Photo(ClassMap slot)
    {
        // The slot's texture object holds the bitmap actually loaded for it, so its width shows
        // which picture the slot got.
        return UI.Get<Bitmap>(UI.Get<object>(slot, "meshObjTextures"), "Picture");
    }

    [Fact]
    public void GalleryShowsNewestPagesSelectsAndOpensTheEntry()
    {
        // Entry i gets title 日記i and body 本文i; only day 25 gets a photo, 8 by 6, so map[0] can be
        // told apart from its neighbours.
        for (int i = 1; i <= 25; i++) UI.WriteEntry(Day(i), "日記" + i, "本文" + i);
        UI.WritePhoto(Day(25), 8, 6);
        int files = 0;
        List<string> seen = new List<string>();
        Meshes.Meshes m = null;
        ClassMap[] map = null;
        // Time of the last step that starts a one-second pause; later steps return false until
        // that second has passed.
        DateTime closed = DateTime.MaxValue;
        float heading = 0;
        try
        {
            using (Form3 f = Start())
            {
                InitialData idata = InitialData.LoadInitialData();
                idata.helpGaller = false;
                InitialData.SaveInitialData(idata);
                // Counted after Start, so entries made by the first start, such as the sample, are
                // included in the page count below.
                files = Directory.GetFiles(UI.Diary + "/text").Length;
                UI.Drive(() => UI.Get<Button>(f, "buttonStart").PerformClick(),
                    () => (m = Gallery()) != null,
                    UI.Answer(seen),
                    delegate
                    {
                        map = UI.Get<ClassMap[]>(m, "map");
                        // A page holds 20 slots, newest first: Range(6, 20) reversed gives days 25
                        // down to 6.
                        Assert.Equal(Enumerable.Range(6, 20).Reverse().Select(Day), map.Select(s => s.Date));
                        Assert.Equal("日記25", map[0].Title);
                        Assert.Equal(8, Photo(map[0]).Width);
                        // Day 24 has no photo, and its slot is expected to carry a 32-wide picture
                        // instead of the 8-wide one written for day 25.
                        Assert.Equal(32, Photo(map[1]).Width);
                        Assert.Equal(1, UI.Get<int>(m, "page"));
                        // Rounds up to whole pages of 20, e.g. files = 26 gives 45 / 20 = 2.
                        Assert.Equal((files + 19) / 20, UI.Get<int>(m, "totalPage"));
                        // Picks the first slot whose shifted point lies inside the client area,
                        // using the same 64 shift that the taps apply, so the tap lands on that
                        // slot.
                        ClassMap slot = map.First(s => s.dispX - 64 > 0 && s.dispX < m.ClientSize.Width && s.dispY > 0 && s.dispY < m.ClientSize.Height);
                        UI.Tap(m, slot.dispX - 64, slot.dispY);
                        Assert.Same(slot, UI.Get<ClassMap>(m, "selectMap"));
                        // 詳細表示 by the Enter key (the menu item calls the same ItemView).
                        UI.Call(m, "OnKeyDown", new KeyEventArgs(Keys.Return));
                        return true;
                    },
                    delegate
                    {
                        // Waits until the entry window is on screen, then checks that it opened
                        // the selected slot's entry.
                        Form1 diary = UI.Shown<Form1>();
                        if (diary == null) return false;
                        Assert.Equal(UI.Get<ClassMap>(m, "selectMap").Title, UI.Get<TextBox>(diary, "textTitle").Text);
                        diary.Close();
                        closed = DateTime.Now;
                        return true;
                    },
                    delegate
                    {
                        // The gallery goes on drawing; the entry does not open again.
                        if (DateTime.Now < closed.AddSeconds(1)) return false;
                        Form1 again = UI.Shown<Form1>();
                        // A second window is closed before the assertion fails, so it is not left
                        // open for the next test.
                        if (again != null) { m.Created = false; again.Close(); }
                        Assert.Null(again);
                        return true;
                    },
                    delegate
                    {
                        // wall[0] is tapped to go forward a page and wall[1] to go back.
                        ClassWall[] wall = UI.Get<ClassWall[]>(m, "wall");
                        UI.Tap(m, wall[0].dispX - 64, wall[0].dispY);
                        Assert.Equal(2, UI.Get<int>(m, "page"));
                        // Page 2 starts with days 5 down to 1. When fewer than 40 files exist,
                        // slot files - 20 is the first past the last entry and stays empty, e.g.
                        // files = 26 gives map[6].
                        Assert.Equal(Enumerable.Range(1, 5).Reverse().Select(Day), map.Take(5).Select(s => s.Date));
                        if (files < 40) Assert.Equal("", map[files - 20].Date);
                        UI.Tap(m, wall[1].dispX - 64, wall[1].dispY);
                        Assert.Equal(1, UI.Get<int>(m, "page"));
                        Assert.Equal(Day(25), map[0].Date);
                        // A mouse passing over with no button down is no pen: the view stays.
                        UI.Call(m, "OnMouseMove", new MouseEventArgs(MouseButtons.None, 0, 0, 0, 0));
                        // The heading and the time are recorded here so the next step can compare
                        // them after a second.
                        heading = Heading(m);
                        closed = DateTime.Now;
                        return true;
                    },
                    delegate
                    {
                        if (DateTime.Now < closed.AddSeconds(1)) return false;
                        Assert.Equal(heading, Heading(m));
                        // Closing from the menu ends the run, since this is the last step.
                        UI.Get<MenuItem>(m, "menuItemClose").PerformClick();
                        return true;
                    });
                // The title screen's viewFlag must be clear again once the gallery has closed.
                Assert.False(UI.Get<bool>(f, "viewFlag"));
            }
            // Exactly one message box was answered over the whole run.
            Assert.Single(seen);
            Assert.True(InitialData.LoadInitialData().helpGaller);
        }
        finally { UI.Remove(Enumerable.Range(1, 25).Select(Day).ToArray()); }
    }

    [Fact]
    public void GalleryRefusesWithoutWallPicturesOrWhenTurned()
    {
        // Stays null if Start fails, so finally writes settings back only when they were read.
        string before = null;
        List<string> seen = new List<string>();
        try
        {
            using (Form3 f = Start())
            {
                before = File.ReadAllText(ClassTool.GetFullPath("data\\user.xml"));
                SystemSettings.ScreenOrientation = ScreenOrientation.Angle90;
                // Only the start click and one answer: the refusal message is the whole run, and
                // no gallery opens.
                UI.Drive(() => UI.Get<Button>(f, "buttonStart").PerformClick(), UI.Answer(seen));
                SystemSettings.ScreenOrientation = ScreenOrientation.Angle0;
                InitialData idata = InitialData.LoadInitialData();
                // Points the left wall picture at a file that the expected message reports as not
                // found.
                idata.leftFile = ClassTool.GetFullPath("data\\none.bmp");
                InitialData.SaveInitialData(idata);
                UI.Drive(() => UI.Get<Button>(f, "buttonStart").PerformClick(), UI.Answer(seen));
            }
        }
        finally
        {
            // Put back even when an assertion failed, since the orientation is shared with every
            // later test.
            SystemSettings.ScreenOrientation = ScreenOrientation.Angle0;
            if (before != null) File.WriteAllText(ClassTool.GetFullPath("data\\user.xml"), before);
        }
        // Order matters: the turned-screen refusal comes first, then the missing-file one.
        Assert.Equal(new[] { "ギャラリーは回転時は使用できません", "ファイルが見つかりません。\nオプションを設定し直して下さい" }, seen);
    }

    /// <summary>
    /// Shares the title screen start with the other test classes.
    /// </summary>
    static Form3 Start() { return TitleScreenTests.Start(); }
}
