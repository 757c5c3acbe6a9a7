/*
 * Tests シンクロ between the PC diary folder UI.Diary and a phone folder under the temp path, which is
 * handed over through the RAPI_PHONE_DIR environment variable. Write makes entries with a chosen
 * last-write time so the newer-copy rule can be tested, and Contents takes a snapshot of every
 * file's bytes for before-and-after comparisons. Sync opens a diary window, presses the button and
 * answers Yes and then every message. Each test clears the variable and removes the phone folder
 * and its entries in finally.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using DiaryGaller;
using Xunit;

/// <summary>シンクロ with a phone, through the stand-in for rapi.dll (a folder named by RAPI_PHONE_DIR).</summary>
public class SyncTests
{
    /// <summary>
    /// One folder for the whole class; each test makes what it needs under it and deletes it at the
    /// end.
    /// </summary>
    static readonly string Phone = Path.Combine(Path.GetTempPath(), "phone-" + Guid.NewGuid().ToString("N"));
    static readonly string PhoneDiary = Phone + "/My Documents/MyDiary";
    static readonly string[] Days = { "1998年05月01日", "1998年05月02日", "1998年05月03日", "1998年05月04日" };

    /// <summary>
    /// First line is the title, then a blank line and the body, in Shift-JIS with CRLF.
    /// </summary>
    static void Write(string file, string title, DateTime time)
    {
        Directory.CreateDirectory(Path.GetDirectoryName(file));
        File.WriteAllText(file, title + "\r\n\r\n本文\r\n", UI.SJis);
        // Set after writing, since the write itself moves the time to now.
        File.SetLastWriteTime(file, time);
    }

    static Dictionary<string, string> Contents(string dir)
    {
        // Keyed by full path with base64 values, so two snapshots compare as plain dictionaries.
        return Directory.GetFiles(dir, "*", SearchOption.AllDirectories).ToDictionary(f => f, f => Convert.ToBase64String(File.ReadAllBytes(f)));
    }

    /// <summary>Presses シンクロ in a new diary window, answers Yes and then every message; returns the messages.</summary>
    static List<string> Sync(Action<Form1> check = null)
    {
        List<string> seen = new List<string>();
        using (Form1 f = new Form1())
        {
            f.Show();
            UI.Drive(() => UI.Get<Button>(f, "buttonSync").PerformClick(), UI.Answer(seen, DialogResult.Yes), UI.Answer(seen));
            // Runs while the window is still open, before the using block disposes it.
            if (check != null) check(f);
        }
        return seen;
    }

    [Fact]
    public void SyncCopiesTextBothWaysByTimeAndPhotosFromThePhone()
    {
        // One hour apart, so each pair has a clear newer side.
        DateTime old = DateTime.Now.AddHours(-2), recent = DateTime.Now.AddHours(-1);
        Directory.CreateDirectory(PhoneDiary + "/text");
        Directory.CreateDirectory(PhoneDiary + "/image");
        // Four cases in order: phone only, phone newer, PC newer, PC only.
        Write(PhoneDiary + "/text/" + Days[0] + ".txt", "電話だけ", old);
        Write(PhoneDiary + "/text/" + Days[1] + ".txt", "電話が新しい", recent);
        Write(UI.Diary + "/text/" + Days[1] + ".txt", "PCが古い", old);
        Write(PhoneDiary + "/text/" + Days[2] + ".txt", "電話が古い", old);
        Write(UI.Diary + "/text/" + Days[2] + ".txt", "PCが新しい", recent);
        Write(UI.Diary + "/text/" + Days[3] + ".txt", "PCだけ", recent);
        // A photo that exists only on the phone, checked later as copied byte for byte.
        File.WriteAllBytes(PhoneDiary + "/image/" + Days[0] + ".jpg", new byte[] { 0xFF, 0xD8, 0, 1, 2 });
        Environment.SetEnvironmentVariable("RAPI_PHONE_DIR", Phone);
        try
        {
            // The list shows an entry fetched from the phone as date, space, title.
            List<string> seen = Sync(f => Assert.Contains(Days[0] + " 電話だけ", UI.Get<ListBox>(f, "listBox").Items.Cast<string>()));
            Assert.Equal("シンクロ完了しました。", seen.Last());
            Assert.Equal("電話だけ", UI.ReadEntry(Days[0])[0]);
            Assert.Equal("電話が新しい", UI.ReadEntry(Days[1])[0]);
            Assert.Equal("PCが新しい", UI.ReadEntry(Days[2])[0]);
            Assert.Equal("PCが新しい", File.ReadAllLines(PhoneDiary + "/text/" + Days[2] + ".txt", UI.SJis)[0]);
            Assert.Equal("PCだけ", File.ReadAllLines(PhoneDiary + "/text/" + Days[3] + ".txt", UI.SJis)[0]);
            Assert.Equal(new byte[] { 0xFF, 0xD8, 0, 1, 2 }, File.ReadAllBytes(UI.Diary + "/image/" + Days[0] + ".jpg"));

            // Snapshots after the first sync; a second sync must leave both sides byte for byte
            // the same.
            Dictionary<string, string> pc = Contents(UI.Diary + "/text"), phone = Contents(PhoneDiary);
            Assert.Equal("シンクロ完了しました。", Sync().Last());
            Assert.Equal(pc, Contents(UI.Diary + "/text"));
            Assert.Equal(phone, Contents(PhoneDiary));
        }
        finally
        {
            Environment.SetEnvironmentVariable("RAPI_PHONE_DIR", null);
            Directory.Delete(Phone, true);
            UI.Remove(Days);
        }
    }

    [Fact]
    public void SyncWithAnEmptyPhoneSendsThePcEntries()
    {
        // An empty text folder and no image folder on the phone.
        Directory.CreateDirectory(PhoneDiary + "/text");
        Write(UI.Diary + "/text/" + Days[3] + ".txt", "PCだけ", DateTime.Now);
        Environment.SetEnvironmentVariable("RAPI_PHONE_DIR", Phone);
        try
        {
            Assert.Equal("シンクロ完了しました。", Sync().Last());
            Assert.Equal("PCだけ", File.ReadAllLines(PhoneDiary + "/text/" + Days[3] + ".txt", UI.SJis)[0]);
        }
        finally
        {
            Environment.SetEnvironmentVariable("RAPI_PHONE_DIR", null);
            Directory.Delete(Phone, true);
            UI.Remove(Days[3]);
        }
    }

    [Fact]
    public void SyncWithNoPhoneSaysSoAndChangesNothing()
    {
        Write(UI.Diary + "/text/" + Days[3] + ".txt", "PCだけ", DateTime.Now);
        Dictionary<string, string> pc = Contents(UI.Diary);
        try
        {
            // No variable at all and a path that does not exist must both count as no phone.
            foreach (string dir in new[] { null, Phone + "-missing" })
            {
                Environment.SetEnvironmentVariable("RAPI_PHONE_DIR", dir);
                // Skip(1) drops the answer to the first question; only the no-phone message may
                // follow.
                Assert.Equal(new[] { "W-Zero3を接続してから再度実行してください" }, Sync().Skip(1));
                // The whole PC diary folder is compared, not just text.
                Assert.Equal(pc, Contents(UI.Diary));
            }
        }
        finally
        {
            Environment.SetEnvironmentVariable("RAPI_PHONE_DIR", null);
            UI.Remove(Days[3]);
        }
    }
}
