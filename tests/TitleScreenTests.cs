/*
 * Start resets Form3.form1, shows a new title screen and waits until form1 is set again; the other
 * test classes use it to begin. The tests cover what the first start creates, the upcoming list,
 * the input, help and option windows, and quitting. Each test puts back the entries and settings
 * it changed.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using DiaryGaller;
using Meshes;
using Xunit;

/// <summary>The title screen, started as Form3.Main starts it.</summary>
public class TitleScreenTests
{
    /// <summary>Shows the title screen and waits for its timer to make the diary window.</summary>
    public static Form3 Start()
    {
        // Cleared so the wait below sees the window made by this start, not one left by an earlier
        // test.
        Form3.form1 = null;
        Form3 f = new Form3();
        f.Show();
        // No action, one step: it returns true once form1 is set.
        UI.Drive(() => { }, () => Form3.form1 != null);
        return f;
    }


    [Fact]
    public void FirstStartMakesTheDiaryFolderSampleAndSettings()
    {
        // With the settings and the sample entry deleted, Start takes its first-start path.
        File.Delete(ClassTool.GetFullPath("data\\user.xml"));
        UI.Remove("2006年11月03日");
        using (Form3 f = Start())
        {
            foreach (string dir in new[] { "data", "text", "image", "netimage", "iti" })
                Assert.True(Directory.Exists(UI.Diary + "/" + dir), dir);
            // The sample entry is copied byte for byte from data\sam.txt.
            Assert.Equal(File.ReadAllBytes(ClassTool.GetFullPath("data\\sam.txt")), File.ReadAllBytes(UI.Diary + "/text/2006年11月03日.txt"));
            Assert.True(File.Exists(UI.Diary + "/image/2006年11月03日.jpg"));
            InitialData idata = InitialData.LoadInitialData();
            Assert.Equal(ClassTool.GetFullPath("data\\tx_def1.bmp"), idata.leftFile);
            Assert.Equal(ClassTool.GetFullPath("data\\tx_def2.bmp"), idata.rightFile);
            Assert.True(File.Exists(idata.leftFile) && File.Exists(idata.rightFile));
            // The title picture loaded is 480 wide.
            Assert.Equal(480, UI.Get<PictureBox>(f, "pictureBox").Image.Width);
        }
    }

    [Fact]
    public void UpcomingListShowsTodayAndLaterWithTheirTitles()
    {
        DateTime today = DateTime.Today;
        // Yesterday, today and three days ahead, formatted like the entry file names.
        string[] dates = new[] { today.AddDays(-1), today, today.AddDays(3) }.Select(d => d.ToString("yyyy年MM月dd日")).ToArray();
        // Only today's entry exists when the screen starts.
        UI.WriteEntry(dates[1], "今日の予定", "b");
        try
        {
            using (Form3 f = Start())
            {
                // The first line and its title below it are drawn at the bottom left of the title picture.
                using (Bitmap screen = UI.OnScreen(f, new Rectangle(16, 180, 100, 35)))
                    Assert.Contains(Enumerable.Range(0, 100 * 35), i => screen.GetPixel(i % 100, i / 100).GetBrightness() < 0.5);
                // Written after start; the list is read only after the help window has been opened
                // and closed, and by then it holds the day-three entry.
                UI.WriteEntry(dates[0], "昨日の日記", "a");
                UI.WriteEntry(dates[2], "三日後の予定", "c");
                UI.Drive(() => UI.Click(f, "buttonHelp"), () => { Form h = UI.Shown<FormHelp>(); if (h != null) h.Close(); return h != null; });
                List<string> shown = UI.Get<ArrayList>(f, "upcomingList").Cast<string>().ToList();
                // Today shows as 本日 and the later day as 3日後, each with its title.
                Assert.Contains(today.ToString("MM/dd") + "    本日 今日の予定", shown);
                Assert.Contains(today.AddDays(3).ToString("MM/dd") + "   3日後 三日後の予定", shown);
                // Past entries are left out.
                Assert.DoesNotContain(shown, s => s.Contains("昨日の日記"));
            }
        }
        finally { UI.Remove(dates); }
    }

    [Fact]
    public void DiaryInputOpensTheDiaryWindowOnTheSharedFolder()
    {
        string today = DateTime.Today.ToString("yyyy年MM月dd日");
        UI.WriteEntry(today, "共有", "本文");
        try
        {
            using (Form3 f = Start())
            {
                UI.Drive(() => UI.Click(f, "buttonInput"), delegate
                {
                    Form1 diary = UI.Shown<Form1>();
                    if (diary == null) return false;
                    Assert.Equal("共有", UI.Get<TextBox>(diary, "textTitle").Text);
                    // Changing the title and closing the window must save it to the entry file.
                    UI.Get<TextBox>(diary, "textTitle").Text = "入力した";
                    diary.Close();
                    return true;
                });
                Assert.Equal("入力した", UI.ReadEntry(today)[0]);
            }
        }
        finally { UI.Remove(today); }
    }

    [Fact]
    public void HelpAndOptionOpenTheirWindowsAndOptionSavesTheWallPictures()
    {
        string before = null;
        string picture = ClassTool.GetFullPath("data\\tx_no.bmp");
        try
        {
            using (Form3 f = Start())
            {
                // Read after Start so finally writes back the settings the option window changes.
                before = File.ReadAllText(ClassTool.GetFullPath("data\\user.xml"));
                string help = null;
                UI.Drive(() => UI.Click(f, "buttonHelp"), delegate
                {
                    Form h = UI.Shown<FormHelp>();
                    if (h == null) return false;
                    help = UI.Get<TextBox>(h, "textHelp").Text;
                    h.Close();
                    return true;
                });
                Assert.Contains("日記ギャラリー", help);

                UI.Drive(() => UI.Click(f, "buttonOption"), delegate
                {
                    Form o = UI.Shown<FormOption>();
                    if (o == null) return false;
                    // The option window starts with the saved left picture.
                    Assert.Equal(InitialData.LoadInitialData().leftFile, UI.Get<TextBox>(o, "textLeft").Text);
                    UI.Get<TextBox>(o, "textLeft").Text = picture;
                    // Setting the path loads that picture into the preview at once.
                    Assert.NotNull(UI.Get<PictureBox>(o, "pictureLeft").Image);
                    // OK saves the new path, checked through a fresh load below.
                    UI.Get<MenuItem>(o, "menuOk").PerformClick();
                    return true;
                });
                Assert.Equal(picture, InitialData.LoadInitialData().leftFile);
            }
        }
        finally { if (before != null) File.WriteAllText(ClassTool.GetFullPath("data\\user.xml"), before); }
    }

    [Fact]
    public void QuitClosesTheProgram()
    {
        // Not in a using block: the quit menu item has to dispose the form itself.
        Form3 f = Start();
        UI.Get<MenuItem>(f, "menuClose").PerformClick();
        Assert.True(f.IsDisposed);
    }
}
