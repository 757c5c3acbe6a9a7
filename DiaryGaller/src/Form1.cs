/*
 * Keeps one diary entry per day on the PC and syncs it with a Windows CE device over RAPI. Each
 * day is a Shift-JIS text file (title, blank line, body) plus an optional JPEG, both named by the
 * day. The date picker is the one cursor: the arrows, the list, the neighbour search and SetDate
 * all set its value, and its ValueChanged handler saves the old day and then loads the new one.
 * Save and LoadFile share dateSave and changeFlag. ReloadList rebuilds the list and the fileTime
 * table, and the sync uses that table to decide which way each text file travels.
 */
using System;
using System.Drawing;
using System.Text;
using System.Windows.Forms;
using System.IO;
using System.Runtime.InteropServices;
using System.Collections;

namespace DiaryGaller
{
    public partial class Form1 : Form
    {

        /// <summary>
        /// RAPI calls act on the connected device's file system from the PC; file and find handles
        /// come back as int, and the callers below test for -1 as the invalid handle.
        /// </summary>
        [DllImport("rapi.dll")]
        public static extern int CeRapiInit();
        [DllImport("rapi.dll")]
        public static extern void CeRapiInitEx(ref RAPIINIT pRapiInit);
        [DllImport("rapi.dll", CharSet = CharSet.Unicode)]
        public static extern int CeCreateFile(string lpFileName, UInt32 dwDesiredAccess, Int32 dwShareMode, Int32 lpSecurityAttributes, Int32 dwCreationDisposition, Int32 dwFlagsAndAttributes, Int32 hTemplateFile);
        [DllImport("rapi.dll")]
        public static extern int CeCloseHandle(Int32 hObject);
        [DllImport("rapi.dll")]
        public static extern int CeRapiUninit();
        /// <summary>
        /// Returns 0 in nBytesRead once the end of the file is reached, which ends the loop in
        /// CeToPcCopyFile.
        /// </summary>
        [DllImport("rapi.dll", CharSet = CharSet.Unicode)]
        public static extern int CeReadFile(
            Int32 hFile,
            byte[] lpBuffer,
            Int32 nNumberOfbytesToRead,
            out Int32 lpNumberOfbytesRead,
            Int32 lpOverlapped
        );
        /// <summary>
        /// Reports the bytes actually written through the out value; PcToCeCopyFile stops when that
        /// is zero.
        /// </summary>
        [DllImport("rapi.dll", CharSet = CharSet.Unicode)]
        public static extern int CeWriteFile(
            Int32 hFile,
            byte[] lpBuffer,
            Int32 nNumberOfBytesToWrite,
            out Int32 nNumberOfBytesWritten,
            Int32 lpOverlapped
        );

        /// <summary>
        /// Fills lpFindFileData with the first match and returns its handle, or -1 when nothing
        /// matches.
        /// </summary>
        [DllImport("rapi.dll", CharSet = CharSet.Unicode)]
        public static extern int CeFindFirstFile(
            string lpFileName, ref CE_FIND_DATA lpFindFileData
        );
        /// <summary>
        /// Returns nonzero each time it fills the struct with another match, so the do-while loops
        /// visit every entry after the first.
        /// </summary>
        [DllImport("rapi.dll")]
        public static extern int CeFindNextFile(
            int handle, ref CE_FIND_DATA lpFindFileData
        );
        [DllImport("rapi.dll")]
        public static extern int CeFindClose(int hFindFile);


        /// <summary>
        /// Win32 file flag values that the copy helpers hand to CeCreateFile.
        /// </summary>
        short FILE_ATTRIBUTE_NORMAL = 128;
        short FILE_ATTRIBUTE_DIRECTORY = 0x10;
        short FILE_ATTRIBUTE_TEMPORARY = 0x100;
        uint GENERIC_READ = 0x80000000;
        uint GENERIC_WRITE = 0x40000000;
        short CREATE_NEW = 1;
        short CREATE_ALWAYS = 2;
        short OPEN_EXISTING = 3;

        /// <summary>
        /// Packed to 4 bytes, the fields take the native CE_FIND_DATA offsets (0, 4, 12, 20, 28,
        /// 32, 36, 40): each FILETIME takes 8 bytes, and Name is a fixed buffer of 260 characters.
        /// (Mono gives a broken Name back through an explicit layout.)
        /// </summary>
        [StructLayout(LayoutKind.Sequential, Pack = 4, CharSet = CharSet.Unicode)]
        public struct CE_FIND_DATA {
            public UInt32 dwFileAttributes;
            public FILETIME ftCreationTime;
            public FILETIME ftLastAccessTime;
            public FILETIME ftLastWriteTime;
            public UInt32 nFileSizeHigh;
            public UInt32 nFileSizeLow;
            public UInt32 dwOID;
            [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 260)]
            public string Name;
        }

        /// <summary>
        /// Root of the diary on the device; the PC copy uses the same path, so one layout of text
        /// and image folders serves both sides.
        /// </summary>
        private const string dataDir = "\\My Documents\\MyDiary";
        /// <summary>
        /// Passed to CeRapiInitEx: cbsize must hold the struct's own size before the call, and
        /// hrRapiInit carries back the result that buttonSync_Click checks.
        /// </summary>
        public struct RAPIINIT
        {
            public Int32 cbsize;

            public IntPtr heRapiInit;
            public UInt32 hrRapiInit;
        }

        /// <summary>
        /// Maps each PC text file's date stem to its last write time. ReloadList fills it, and the
        /// sync nulls each entry whose device copy is equal or newer, leaving only the ones to
        /// upload.
        /// </summary>
        private Hashtable fileTime;

        public Form1()
        {
            InitializeComponent();
            fileTime = new Hashtable();
        }

        /// <summary>
        /// Either text box's TextChanged sets this, and each load and save clears it, so Save
        /// writes only after an edit.
        /// </summary>
        private bool changeFlag;

        /// <summary>
        /// Date stem of the day the boxes show. Save writes to this day rather than to the picker,
        /// because the picker already holds the new day when ValueChanged runs.
        /// </summary>
        private string dateSave = "";

        private void LoadFile()
        {
            //ファイルを読み込み
            dateSave = dateTimePicker.Value.ToString("yyyy年MM月dd日");
            if (!File.Exists(textUrl))
            {
                textTitle.Text = "";
                textContent.Text = "";
            }
            else
            {
                // Line one is the title, line two is the blank separator that Save writes, and the
                // rest is the body.
                StreamReader reader = new StreamReader(textUrl, Encoding.GetEncoding("Shift-JIS"));
                textTitle.Text = reader.ReadLine();
                reader.ReadLine();
                textContent.Text = reader.ReadToEnd();
                reader.Close();
            }
            // Assigning Text above fires TextChanged and sets changeFlag, so it is reset here;
            // otherwise an unedited day would be rewritten on the next Save.
            changeFlag = false;
            imageLoad();
        }
        /// <summary>
        /// 画像の割り当て
        /// </summary>
        private void imageLoad()
        {
            // With no image for this day, the previous day's picture is released and cleared so it
            // is not shown here.
            if (!File.Exists(jpgUrl))
            {
                if (picture.Image != null)
                {
                    picture.Image.Dispose();
                    picture.Image = null;
                }
                return;
            }
            // GDI+ opens the file itself, so the path takes this system's separator.
            Bitmap bmp = new System.Drawing.Bitmap(jpgUrl.Replace('\\', Path.DirectorySeparatorChar));
            // libgdiplus paints a 24-bit photo in a box it fills only from a 32-bit copy; the copy
            // also lets the file go at once.
            picture.Image = new Bitmap(bmp);
            bmp.Dispose();
        }

        /// <summary>
        /// The stem is the day in the fixed yyyy年MM月dd日 form, 11 characters with a zero-padded
        /// month and day; the three paths differ only in folder and extension.
        /// </summary>
        private string jpgUrl
        {
            get
            {
                return dataDir + @"\image\" + dateTimePicker.Value.ToString("yyyy年MM月dd日") + ".jpg";
            }
        }
        /// <summary>
        /// Same day-stamped pattern under the iti folder.
        /// </summary>
        private string itiUrl
        {
            get
            {
                return dataDir + @"\iti\" + dateTimePicker.Value.ToString("yyyy年MM月dd日") + ".txt";
            }
        }
        private string textUrl
        {
            get
            {
                return dataDir + @"\text\" + dateTimePicker.Value.ToString("yyyy年MM月dd日") + ".txt";
            }
        }

        /// <summary>
        /// Asks for confirmation and opens a RAPI session. It then saves pending edits, syncs text
        /// files both ways by last write time and copies every device image to the PC. Finally it
        /// reloads the shown day and the list.
        /// </summary>
        private void buttonSync_Click(object sender, EventArgs e)
        {
            if (MessageBox.Show("日記をシンクロしてPC⇔W-Zero3間で同期します。よろしいですか。\n（ActiveSyncが必要）", 
                "シンクロ", MessageBoxButtons.YesNo, MessageBoxIcon.Question, MessageBoxDefaultButton.Button1) == DialogResult.No) return;

            CE_FIND_DATA lpFindFileData;
            lpFindFileData = new CE_FIND_DATA();
            int handle;

            RAPIINIT rapiInit = new RAPIINIT();
            // RAPI reads cbsize to learn the struct's size, so it is set before the call.
            rapiInit.cbsize = Marshal.SizeOf(rapiInit);

            try
            {
                CeRapiInitEx(ref rapiInit);
                // A nonzero result is treated as no device: the session is closed and nothing is
                // copied.
                if (rapiInit.hrRapiInit != 0)
                {
                    CeRapiUninit();
                    MessageBox.Show("W-Zero3を接続してから再度実行してください", "シンクロ");
                    return;
                }
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message);
                return;
            }
            try
            {
                // Saving first puts pending edits on disk, and a save that writes also refreshes
                // fileTime, so the comparison below sees them.
                Save();
                // The shown picture is dropped before device images overwrite the PC copies;
                // LoadFile at the end shows the current day's image again.
                if (picture.Image != null)
                {
                    picture.Image.Dispose();
                    picture.Image = null;
                }
                //text
                handle = CeFindFirstFile(
                    "/My Documents/MyDiary/text/*",
                    ref lpFindFileData
                );
                // An empty or missing folder gives the invalid handle -1 and no file.
                if (handle != -1)
                do
                {
                    // The two 32-bit halves of FILETIME join into one 100-nanosecond count. The
                    // low half is cast to uint so a set top bit adds, e.g. 0x80000000 as
                    // 2147483648, instead of subtracting as a negative int. FromFileTime gives
                    // local time, like the LastWriteTime values in fileTime.
                    DateTime time = DateTime.FromFileTime(lpFindFileData.ftLastWriteTime.dwHighDateTime * 0x100000000 + (uint)lpFindFileData.ftLastWriteTime.dwLowDateTime);
                    // Cutting the 4 characters of .txt gives the same stem key that ReloadList
                    // stores.
                    object oTime = fileTime[lpFindFileData.Name.Substring(0, lpFindFileData.Name.Length - 4)];
                    // The device copy wins when the PC has no such day or an older one, and the PC
                    // file then takes the device time so the two match. Against a PC time of
                    // 10:00, a device time of 11:00 downloads and 09:00 does not.
                    if (oTime == null || time > (DateTime)oTime)
                    {
                        CeToPcCopyFile("/My Documents/MyDiary/text/" + lpFindFileData.Name,
                            dataDir + "/text/" + lpFindFileData.Name);
                        File.SetLastWriteTime(dataDir + "/text/" + lpFindFileData.Name, time);
                    }
                    // An equal or newer device copy needs no upload, so its entry is nulled.
                    // Against PC 10:00, device 11:00 or 10:00 clears it, while 09:00 keeps it for
                    // upload.
                    if (oTime != null && time >= (DateTime)oTime)
                    {
                        fileTime[lpFindFileData.Name.Substring(0, lpFindFileData.Name.Length - 4)] = null;
                    }
                } while ((CeFindNextFile(handle, ref lpFindFileData) != 0));
                CeFindClose(handle);
                // The entries still non-null are days the device lacks or holds in an older form,
                // and each one is pushed to the device.
                foreach (DictionaryEntry entry in fileTime)
                {
                    if (entry.Value != null)
                    {
                        PcToCeCopyFile(dataDir + "/text/" + entry.Key + ".txt",
                            "/My Documents/MyDiary/text/" + entry.Key + ".txt");
                    }
                }
                //image
                handle = CeFindFirstFile(
                    "/My Documents/MyDiary/image/*",
                    ref lpFindFileData
                );
                // Images go one way only: each device image is copied to the PC with no time
                // check, replacing any copy there.
                if (handle != -1)
                do
                {
                    CeToPcCopyFile("/My Documents/MyDiary/image/" + lpFindFileData.Name,
                        dataDir + "/image/" + lpFindFileData.Name);
                } while ((CeFindNextFile(handle, ref lpFindFileData) != 0));
                CeFindClose(handle);
                // The session is closed before the UI reload; the catch below also closes it when
                // any step throws.
                CeRapiUninit();
                LoadFile();
                ReloadList();
                MessageBox.Show("シンクロ完了しました。", "シンクロ");
            }
            catch (Exception ex)
            {
                CeRapiUninit();
                MessageBox.Show("シンクロに失敗しました\n"+ex.Message, "シンクロ");
            }
        }
        /// <summary>
        /// Copies one device file to a PC path in 10000-byte chunks; a file the device cannot open
        /// is reported and skipped, and the PC side is left untouched.
        /// </summary>
        private void CeToPcCopyFile(string ce, string pc)
        {
            byte[] buf = new byte[10000];
            int nBytesRead;

            int hFile = CeCreateFile(
                ce,
                GENERIC_READ,
                1,
                0,
                OPEN_EXISTING,
                FILE_ATTRIBUTE_NORMAL,
                0);

            if (hFile == -1)
            {
                MessageBox.Show("取得できないファイルがありました\n" + ce);
                return;
            }
            FileStream stream = null;
            BinaryWriter fsw = null;
            try
            {
                // FileMode.Create truncates an existing PC file, so the copy replaces it whole.
                stream = new FileStream(pc, FileMode.Create);
                // Only byte arrays are written, so the Unicode encoding never touches the data.
                fsw = new BinaryWriter(stream, System.Text.Encoding.Unicode);
                // Reads until a read returns 0 bytes: a 25000-byte file takes reads of 10000,
                // 10000, 5000 and 0, and the last, empty write adds nothing.
                do
                {
                    CeReadFile(hFile, buf, 10000, out nBytesRead, 0);
                    fsw.Write(buf, 0, nBytesRead);
                } while (nBytesRead != 0);
                fsw.Close();
            }
            finally
            {
                if (fsw != null) fsw.Dispose();
                CeCloseHandle(hFile);
            }
            stream.Close();
        }

        /// <summary>
        /// Copies one PC file over the device path; CREATE_ALWAYS creates the device file or
        /// truncates the existing one.
        /// </summary>
        private void PcToCeCopyFile(string pc, string ce)
        {
            byte[] buf;
            int nBytes, nBytesRead;
            int hFile;

            hFile = CeCreateFile(
                ce,
                GENERIC_WRITE,
                1,
                0,
                CREATE_ALWAYS,
                FILE_ATTRIBUTE_NORMAL,
                0);

            if (hFile == -1)
            {
                MessageBox.Show("取得できないファイルがありました\n" + ce);
                return;
            }
            buf = new byte[10000];

            FileStream stream = null;
            BinaryReader fsr = null;
            try
            {
                stream = new FileStream(pc, FileMode.Open);
                fsr = new BinaryReader(stream, System.Text.Encoding.Unicode);
                // The loop ends when the device reports 0 bytes written, which follows the local
                // Read returning 0 at end of file; 25000 bytes take writes of 10000, 10000, 5000
                // and 0.
                do
                {
                    nBytes = fsr.Read(buf, 0, 10000);
                    CeWriteFile(hFile, buf, nBytes, out nBytesRead, 0);
                } while (nBytesRead != 0);
                fsr.Close();
            }
            finally
            {
                if (fsr != null) fsr.Dispose();
                CeCloseHandle(hFile);
            }
            stream.Close();
        }
        private void Form1_Load(object sender, EventArgs e)
        {
            // CreateDirectory does nothing when the folder exists, so every start makes sure both
            // folders are there before the first load lists them.
            Directory.CreateDirectory(dataDir + "\\text");
            Directory.CreateDirectory(dataDir + "\\image");
            LoadFile();
            ReloadList();
        }
        //読み込んでリストを更新
        private void ReloadList()
        {
            string title = "";
            // Rebuilds the list and fileTime together: one item per text file, shown as its stem
            // followed by its first line, the title.
            listBox.Items.Clear();
            fileTime.Clear();

            DirectoryInfo directory = new DirectoryInfo(dataDir + "\\text");
            FileInfo[] files = directory.GetFiles();
            // Not every system returns the names sorted; the list shows the oldest entry first.
            Array.Sort(files, delegate(FileInfo a, FileInfo b) { return a.Name.CompareTo(b.Name); });

            foreach (FileInfo file in files)
            {
                // The stem keys fileTime by day, and listBox_SelectedIndexChanged cuts its 11
                // characters back off the item.
                title = file.Name.Substring(0, file.Name.Length - file.Extension.Length);
                fileTime.Add(title, file.LastWriteTime);
                StreamReader reader = new StreamReader(file.FullName, Encoding.GetEncoding("Shift-JIS"));
                title = title + " " + reader.ReadLine();
                reader.Close();
                listBox.Items.Add(title);
            }
        }

        /// <summary>
        /// Jumps to the nearest earlier day that has an entry by keeping the greatest name that
        /// sorts before the current one. The fixed-width stem makes name order follow date order,
        /// and with no earlier entry the picker stays put.
        /// </summary>
        private void buttonLeft_Click(object sender, EventArgs e)
        {
            string now = dateTimePicker.Value.ToString("yyyy年MM月dd日") + ".txt";
            string work = "";
            string date = "";

            DirectoryInfo directory = new DirectoryInfo(dataDir + "\\text");
            FileInfo[] files = directory.GetFiles();
            foreach (FileInfo file in files)
            {
                if (file.Name.CompareTo(now) < 0)
                {
                    if (work == "" || file.Name.CompareTo(work) > 0)
                    {
                        work = file.Name;
                        date = file.Name.Substring(0, file.Name.Length - file.Extension.Length);
                    }
                }
            }
            if (date != "")
            {
                dateTimePicker.Value = DateTime.Parse(date);
            }
        }
        //日付が変わったとき、保存してロード
        private void dateTimePicker_ValueChanged(object sender, EventArgs e)
        {
            //変ったとき、保存
            Save();
            // Save must run first, because LoadFile overwrites dateSave and the boxes with the new
            // day.
            LoadFile();
        }

        /// <summary>
        /// Mirror of buttonLeft_Click: it takes the smallest name that sorts after the current day.
        /// </summary>
        private void buttonRight_Click(object sender, EventArgs e)
        {
            string now = dateTimePicker.Value.ToString("yyyy年MM月dd日") + ".txt";
            string work = "";
            string date = "";

            DirectoryInfo directory = new DirectoryInfo(dataDir + "\\text");
            FileInfo[] files = directory.GetFiles();
            foreach (FileInfo file in files)
            {
                if (file.Name.CompareTo(now) > 0)
                {
                    if (work == "" || file.Name.CompareTo(work) < 0)
                    {
                        work = file.Name;
                        date = file.Name.Substring(0, file.Name.Length - file.Extension.Length);
                    }
                }
            }
            if (date != "")
            {
                dateTimePicker.Value = DateTime.Parse(date);
            }
        }
        /// <summary>
        ///テキストファイルに保存
        /// </summary>
        private void Save()
        {
            // The file is picked by dateSave, not by the picker, so edits land on the day they
            // were made for.
            string url = dataDir + "\\text\\" + dateSave + ".txt";

            // When title and body are both empty or only whitespace, the existing file is deleted,
            // even with changeFlag false, before the change check runs.
            if (textContent.Text.Trim() == "" && textTitle.Text.Trim() == "" && File.Exists(url))
            {
                File.Delete(url);
                // The list and fileTime must lose the entry too, or sync would copy a missing file.
                ReloadList();
                return;
            }
            // Nothing is written before the first load, while dateSave is still empty, or when
            // nothing was edited.
            if (dateSave == "" || !changeFlag) return;
            // Overwrites the file in the layout LoadFile reads: title, blank line, body.
            StreamWriter writer = new StreamWriter(url, false, Encoding.GetEncoding("Shift-JIS"));
            writer.WriteLine(textTitle.Text);
            writer.WriteLine("");
            writer.WriteLine(textContent.Text);
            writer.Close();
            changeFlag = false;
            // Refreshes the list, whose item carries the title, and fileTime, which now needs the
            // new write time.
            ReloadList();
        }
        //変化したことを記録
        private void textContent_TextChanged(object sender, EventArgs e)
        {
            changeFlag = true;
        }

        private void textTitle_TextChanged(object sender, EventArgs e)
        {
            changeFlag = true;
        }

        /// <summary>
        /// Moves the window to the day of an entry's date stem (yyyy年MM月dd日); ValueChanged saves
        /// and loads as usual.
        /// </summary>
        public void SetDate(string date)
        {
            dateTimePicker.Value = DateTime.Parse(date);
        }

        private void buttonRightLow_Click(object sender, EventArgs e)
        {
            // Steps one calendar day whether or not it has an entry; ValueChanged then saves and
            // loads.
            dateTimePicker.Value = dateTimePicker.Value.AddDays(1);
        }

        private void buttonLeftlow_Click(object sender, EventArgs e)
        {
            dateTimePicker.Value = dateTimePicker.Value.AddDays(-1);
        }

        private void Form1_FormClosed(object sender, FormClosedEventArgs e)
        {
            //終了時にも保存
            Save();
        }

        private void listBox_SelectedIndexChanged(object sender, EventArgs e)
        {
            if (listBox.SelectedItem == null) return;
            // Each item starts with the 11-character stem, which is parsed back into a day;
            // ReloadList clears the list, and the null check above covers the moments with no
            // selection.
            dateTimePicker.Value = DateTime.Parse(listBox.SelectedItem.ToString().Substring(0, 11));
        }

        private void linkLabel1_LinkClicked(object sender, LinkLabelLinkClickedEventArgs e)
        {
            // Any failure to start the browser is shown as a message and does not end the
            // application.
            try
            {
                VisitLink();
            }
            catch (Exception)
            {
                MessageBox.Show("Unable to open link that was clicked.");
            }
        }
        private void VisitLink()
        {
            // Change the color of the link text by setting LinkVisited 
            // to true.
            linkLabel1.LinkVisited = true;
            // Call the Process.Start method to open the default browser 
            // with a URL:
            System.Diagnostics.Process.Start("http://www.diary.example/");
        }

    }
}
