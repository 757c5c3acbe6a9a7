/*
 * xUnit facts for DiaryGaller's Form1. Each test writes diary entries under fixed 1999 dates (or
 * today), opens the form, and drives its date picker, text boxes, buttons, list and link by
 * control name. It then asserts what the form shows and what was written to disk. The expectations
 * fix the form's rules: list items are "date title" in ordinal order, an entry is saved on a day
 * change or on close, and an emptied entry is deleted. A day's photo shows only on that day. Each
 * finally block passes every date the test used to UI.Remove, even when an assert fails.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using DiaryGaller;
using Xunit;

/// <summary>The diary window, started as DiaryGaller.Program starts it.</summary>
public class DiaryWindowTests
{
    static TextBox Title(Form1 f) { return UI.Get<TextBox>(f, "textTitle"); }
    static TextBox Body(Form1 f) { return UI.Get<TextBox>(f, "textContent"); }
    static DateTimePicker Picker(Form1 f) { return UI.Get<DateTimePicker>(f, "dateTimePicker"); }
    static List<string> Items(Form1 f) { return UI.Get<ListBox>(f, "listBox").Items.Cast<string>().ToList(); }

    [Fact]
    public void StartShowsTodaysEntryAndEveryEntryOldestFirst()
    {
        // The zero-padded form, e.g. 1999年01月02日, gives every item a fixed-width date prefix, so
        // ordinal string order matches date order.
        string today = DateTime.Today.ToString("yyyy年MM月dd日");
        // The dates are written out of order, so the ordering asserts below cannot pass just
        // because items appear in write order.
        UI.WriteEntry("1999年01月02日", "二日", "b");
        UI.WriteEntry(today, "今日", "本文");
        UI.WriteEntry("1999年01月01日", "元日", "a");
        try
        {
            using (Form1 f = new Form1())
            {
                f.Show();
                Assert.Equal("今日", Title(f).Text);
                // TrimEnd lets the check pass whether or not the loaded body ends with a line
                // break.
                Assert.Equal("本文", Body(f).Text.TrimEnd());
                List<string> items = Items(f);
                Assert.Equal(items.OrderBy(i => i, StringComparer.Ordinal), items);
                Assert.True(items.IndexOf("1999年01月01日 元日") < items.IndexOf("1999年01月02日 二日"));
                Assert.Contains(today + " 今日", items);
            }
        }
        finally { UI.Remove("1999年01月01日", "1999年01月02日", today); }
    }

    [Fact]
    public void WrittenEntryIsSavedOnDayChangeAndOnCloseAndComesBack()
    {
        try
        {
            // There is no using block because the test closes and disposes the form itself, to
            // check that closing saves the open day.
            Form1 f = new Form1();
            f.Show();
            Picker(f).Value = new DateTime(1999, 2, 1);
            Title(f).Text = "題名";
            Body(f).Text = "一行目\r\n二行目";
            // buttonRightLow steps to the next day (the move test shows 8 March to 9 March), and
            // leaving the day is what must save it.
            UI.Click(f, "buttonRightLow");
            // The entry is expected back as lines: the title, one empty line, then each body line,
            // so a two-line body gives four lines.
            Assert.Equal(new[] { "題名", "", "一行目", "二行目" }, UI.ReadEntry("1999年02月01日"));
            Assert.Contains("1999年02月01日 題名", Items(f));

            // Stepping back one day must reload the entry just saved, with its line break intact.
            UI.Click(f, "buttonLeftlow");
            Assert.Equal("題名", Title(f).Text);
            Assert.Equal("一行目\r\n二行目", Body(f).Text.TrimEnd());

            Picker(f).Value = new DateTime(1999, 2, 2);
            Title(f).Text = "閉じる前";
            // The 2 February title was never followed by a day change, so only closing can have
            // saved it.
            f.Close();
            f.Dispose();
            Assert.Equal("閉じる前", UI.ReadEntry("1999年02月02日")[0]);
        }
        finally { UI.Remove("1999年02月01日", "1999年02月02日"); }
    }

    [Fact]
    public void EmptiedEntryIsDeletedOnDayChange()
    {
        UI.WriteEntry("1999年02月10日", "消す", "本文");
        try
        {
            using (Form1 f = new Form1())
            {
                f.Show();
                Picker(f).Value = new DateTime(1999, 2, 10);
                Title(f).Text = "";
                Body(f).Text = "";
                // With both title and body empty, leaving the day must remove the file and its
                // list item instead of saving an empty entry.
                UI.Click(f, "buttonRightLow");
                Assert.False(System.IO.File.Exists(UI.Diary + "/text/1999年02月10日.txt"));
                Assert.DoesNotContain("1999年02月10日 消す", Items(f));
            }
        }
        finally { UI.Remove("1999年02月10日"); }
    }

    [Fact]
    public void ButtonsAndListMoveBetweenDays()
    {
        UI.WriteEntry("1999年03月01日", "一", "a");
        UI.WriteEntry("1999年03月05日", "五", "b");
        UI.WriteEntry("1999年03月09日", "九", "c");
        try
        {
            using (Form1 f = new Form1())
            {
                f.Show();
                Picker(f).Value = new DateTime(1999, 3, 5);
                Assert.Equal("五", Title(f).Text);
                // buttonLeft and buttonRight jump to the previous or next day that has an entry:
                // from 5 March, left gives 1 March, and right twice gives 5 then 9 March.
                UI.Click(f, "buttonLeft");
                Assert.Equal(new DateTime(1999, 3, 1), Picker(f).Value.Date);
                Assert.Equal("一", Title(f).Text);
                UI.Click(f, "buttonRight");
                UI.Click(f, "buttonRight");
                Assert.Equal("九", Title(f).Text);
                // The low buttons move one calendar day, so from 9 March this lands on 8 March,
                // which has no entry and shows an empty title.
                UI.Click(f, "buttonLeftlow");
                Assert.Equal(new DateTime(1999, 3, 8), Picker(f).Value.Date);
                Assert.Equal("", Title(f).Text);
                UI.Click(f, "buttonRightLow");
                Assert.Equal("九", Title(f).Text);
                ListBox list = UI.Get<ListBox>(f, "listBox");
                // Selecting a list item must move the picker to that item's date and load its
                // entry.
                list.SelectedIndex = list.Items.IndexOf("1999年03月01日 一");
                Assert.Equal(new DateTime(1999, 3, 1), Picker(f).Value.Date);
                Assert.Equal("一", Title(f).Text);
            }
        }
        finally { UI.Remove("1999年03月01日", "1999年03月05日", "1999年03月09日"); }
    }

    [Fact]
    public void DaysPhotoShowsBesideTheEntry()
    {
        UI.WriteEntry("1999年04月01日", "写真", "a");
        UI.WritePhoto("1999年04月01日", 200, 150);
        try
        {
            using (Form1 f = new Form1())
            {
                f.Show();
                PictureBox picture = UI.Get<PictureBox>(f, "picture");
                Picker(f).Value = new DateTime(1999, 4, 1);
                Assert.Equal(new Size(200, 150), picture.Image.Size);
                Color shown;
                // The test expects a strongly red pixel at (48, 48) inside the picture box on
                // screen. This checks what is actually drawn, not only the Image property.
                using (Bitmap screen = UI.OnScreen(picture, new Rectangle(48, 48, 1, 1))) shown = screen.GetPixel(0, 0);
                Assert.True(shown.R > 200 && shown.G < 60 && shown.B < 60, shown.ToString());
                UI.Click(f, "buttonRightLow");
                // Moving on to a day without a photo must clear the image, not keep the previous
                // one.
                Assert.Null(picture.Image);
            }
        }
        finally { UI.Remove("1999年04月01日"); }
    }

    [Fact]
    public void LinkThatCannotOpenSaysSo()
    {
        List<string> seen = new List<string>();
        using (Form1 f = new Form1())
        {
            f.Show();
            // The click handler is called directly with null sender and arguments. The form must
            // mark the link visited and show exactly one message when the link cannot be opened.
            UI.Drive(() => UI.Call(f, "linkLabel1_LinkClicked", null, null), UI.Answer(seen));
            Assert.True(UI.Get<LinkLabel>(f, "linkLabel1").LinkVisited);
        }
        Assert.Equal(new[] { "Unable to open link that was clicked." }, seen);
    }
}
