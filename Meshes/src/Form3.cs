/*
 * Runs the diary program's start window. On load it creates the MyDiary folders and, on a first
 * run, seeds a sample entry and default settings, then shows a background picture. A one-shot
 * timer builds the diary input window after the form is up. Every activation rebuilds the picture
 * with upcoming diary entries drawn over it. The gallery buttons open a Direct3D window and drive
 * its render loop from here, while viewFlag stops a second gallery from starting during one.
 * Input, help and option dialogs are modal, and each is followed by a manual redraw of the list.
 */
using System;
using System.IO;
using System.Collections;
using System.Text;
using System.Threading;
using System.Windows.Forms;
using System.Drawing;
using System.Xml.Serialization;
using Microsoft.WindowsMobile.DirectX;
using Microsoft.WindowsMobile.DirectX.Direct3D;
using Microsoft.WindowsCE.Forms;
using DiaryGaller;
using Font = System.Drawing.Font;

namespace Meshes
{
	/// <summary>
	/// Form4 の概要の説明です。
	/// </summary>
	public class Form4 : System.Windows.Forms.Form
	{
		private System.ComponentModel.IContainer components;
		private System.Windows.Forms.MainMenu mainMenu1;
		private System.Windows.Forms.TreeView treeView1;

		public Form4()
		{
			//
			// Windows Form デザイナ サポートに必要です。
			//
			InitializeComponent();
		}

		/// <summary>
		/// 使用されているすべてのリソースを解放します。
		/// </summary>
		protected override void Dispose( bool disposing )
		{
			if( disposing )
			{
				if (components != null) 
				{
					components.Dispose();
				}
			}
			base.Dispose( disposing );
		}


		#region Windows Form デザイナで生成されたコード
		/// <summary>
		/// デザイナ サポートに必要なメソッドです。このメソッドの内容を
		/// コード エディタで変更しないでください。
		/// </summary>
		private void InitializeComponent()
		{
			this.mainMenu1 = new System.Windows.Forms.MainMenu();
			this.treeView1 = new System.Windows.Forms.TreeView();
			this.SuspendLayout();
			// 
			// treeView1
			// 
			this.treeView1.Location = new System.Drawing.Point(12, 16);
			this.treeView1.Name = "treeView1";
			this.treeView1.Size = new System.Drawing.Size(200, 200);
			this.treeView1.TabIndex = 0;
			// 
			// Form4
			// 
			this.AutoScaleDimensions = new System.Drawing.SizeF(96F, 96F);
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
			this.AutoScroll = true;
			this.ClientSize = new System.Drawing.Size(638, 455);
			this.Controls.Add(this.treeView1);
			this.Menu = this.mainMenu1;
			this.Name = "Form4";
			this.Text = "Form4";
			this.ResumeLayout(false);
		}
		#endregion
	}


	/// <summary>
	/// Form3 の概要の説明です。
	/// </summary>
	public class Form3 : System.Windows.Forms.Form
	{
		private const string dataDir="\\My Documents\\MyDiary";
		private Meshes meshForm;


		/// <summary>
		/// Shared diary input window. It stays null until the first timer tick creates it, and
		/// Form3_Activated returns early while it is null.
		/// </summary>
		public static Form1 form1;
		/// <summary>
		/// Set while a gallery is starting or running. Every early return in viewShow clears it
		/// again, so the buttons work the next time.
		/// </summary>
		bool viewFlag=false;
		ArrayList upcomingList=new ArrayList();
		private System.Windows.Forms.Timer timer;

		private System.ComponentModel.IContainer components;
		private System.Windows.Forms.MainMenu mainMenu1;
		private System.Windows.Forms.Button buttonStart;
		private System.Windows.Forms.Button buttonInput;
		private System.Windows.Forms.PictureBox pictureBox;
		private System.Windows.Forms.Button buttonNet;

		public Form3()
		{
			//
			// Windows Form デザイナ サポートに必要です。
			//
			InitializeComponent();
		}

		static void Main() 
		{
			Application.Run(new Form3());
		}


		private void buttonStart_Click(object sender, System.EventArgs e1)
		{
			viewShow(false);
		}

		private void viewShow(bool netFlag){

			//ギャラリーの起動中なら何もしない
			if (viewFlag){
				return;
			}

			// Set before anything slow happens. The render loop below pumps messages with
			// DoEvents, so a second button click would otherwise re-enter this method and start
			// another gallery.
			viewFlag=true;

			//画面の回転状態を判定
			if (SystemSettings.ScreenOrientation!=ScreenOrientation.Angle0){
				MessageBox.Show("ギャラリーは回転時は使用できません","ギャラリー");
				viewFlag=false;
				return;
			}
			
			// Both texture files named in the saved settings must exist before the graphics are
			// built. On a first run these are the default bitmaps that Form3_Load stores.
			InitialData idata=InitialData.LoadInitialData();
			if (!System.IO.File.Exists(idata.leftFile) || !System.IO.File.Exists(idata.rightFile)){
				MessageBox.Show("ファイルが見つかりません。\nオプションを設定し直して下さい","ギャラリー");
				viewFlag=false;
				return;
			}

			Cursor.Current = Cursors.WaitCursor;
			Application.DoEvents();
			try{
				meshForm = new Meshes();
				if (!meshForm.InitializeGraphics(netFlag)) // Initialize Direct3D
				{
					Cursor.Current = Cursors.Default;
					MessageBox.Show("Direct3Dの初期化に失敗しました","ギャラリー");
					viewFlag=false;
					return;
				}
			}catch(Exception ex){
				Cursor.Current = Cursors.Default;
				MessageBox.Show("ギャラリーの初期化でエラーが発生しました:"+ex.Message);
				viewFlag=false;
				return;
			}
			Cursor.Current = Cursors.Default;

			try{	
				meshForm.Show();
				// The gallery has no loop of its own. This loop renders a frame, handles pending
				// messages and refocuses the gallery until its window is destroyed, so control
				// returns here only after it closes.
				while(meshForm.Created){
					meshForm.Render();
					Application.DoEvents();
					meshForm.Focus();
				}
				viewFlag=false;
				OnActivated(EventArgs.Empty);
			}catch(Exception ex){
				viewFlag=false;
				MessageBox.Show("ギャラリーの表示でエラーが発生しました:"+ex.Message);
			}

		}

		private void buttonInput_Click(object sender, System.EventArgs e)
		{
			form1.ShowDialog();
			// Mono raises no Activated when one of this window's windows closes; the list is drawn here.
			OnActivated(EventArgs.Empty);
		}

		private void buttonNet_Click(object sender, System.EventArgs e)
		{
			viewShow(true);	
		}

		private void Form3_Load(object sender, System.EventArgs e)
		{
			try{
				Directory.CreateDirectory(Form3.dataDir);
				Directory.CreateDirectory("\\My Documents\\MyDiary\\data");
				Directory.CreateDirectory("\\My Documents\\MyDiary\\text");
				Directory.CreateDirectory("\\My Documents\\MyDiary\\image");
				Directory.CreateDirectory("\\My Documents\\MyDiary\\netimage");
				Directory.CreateDirectory("\\My Documents\\MyDiary\\iti");

				if (!System.IO.File.Exists(ClassTool.GetFullPath("data\\user.xml"))){
					System.IO.File.Copy(ClassTool.GetFullPath("data\\sam.txt"),ClassTool.GetFullPath("\\My Documents\\MyDiary\\text\\2006年11月03日.txt"),true);
					System.IO.File.Copy(ClassTool.GetFullPath("data\\sam.jpg"),ClassTool.GetFullPath("\\My Documents\\MyDiary\\image\\2006年11月03日.jpg"),true);
					
					InitialData idata=new InitialData();
					idata.leftFile=ClassTool.GetFullPath(@"data\tx_def"+1+".bmp");
					idata.rightFile=ClassTool.GetFullPath(@"data\tx_def"+2+".bmp");
					Random rd=new Random();
					string	strkey="V1"+DateTime.Today.ToString("YYMMDD")+rd.Next(5000);
					
					InitialData.SaveInitialData(idata);
				}
				// The loaded file is copied and then disposed at once, so the picture box owns a
				// bitmap that no longer holds ti.jpg open.
				Bitmap backimage=new Bitmap(ClassTool.GetFullPath("data\\ti.jpg"));
				// libgdiplus paints a 24-bit picture in a box it fills only from a 32-bit copy.
				pictureBox.Image=new Bitmap(backimage);
				backimage.Dispose();
			}catch(Exception ex){
				MessageBox.Show("初期起動でエラーが発生しました:"+ex.Message);
			}
		}

		private void buttonClose_Click(object sender, System.EventArgs e)
		{
			Close();
			System.Windows.Forms.Application.Exit();	
		}

		private void buttonHelp_Click(object sender, System.EventArgs e)
		{
			Cursor.Current = Cursors.WaitCursor;
			FormHelp helpForm=new FormHelp();
			Cursor.Current = Cursors.Default;
			helpForm.ShowDialog();
			OnActivated(EventArgs.Empty);
		}

		private void menuClose_Click(object sender, System.EventArgs e)
		{
			Close();
			System.Windows.Forms.Application.Exit();	
		}

		private void buttonOption_Click(object sender, System.EventArgs e)
		{
			Cursor.Current = Cursors.WaitCursor;
			FormOption optionForm=new FormOption();
			Cursor.Current = Cursors.Default;
			optionForm.ShowDialog();
			OnActivated(EventArgs.Empty);
		}

		private void Form3_Activated(object sender, System.EventArgs e)
		{
			// The first activation can arrive before the timer has built form1. The timer calls
			// this method again once form1 exists.
			if (form1==null){
				return;
			}

			string jname,tdate="",fname="";
			upcomingList.Clear();
			System.DateTime dt=new DateTime();

			//今日をもとに表示したい、MMddの値のファイルがあれば操作する
			string	selectName=(DateTime.Now).ToString("yyyy年MM月dd日")+".txt";
			DirectoryInfo	dirInfo=new DirectoryInfo("\\My Documents\\MyDiary\\text");
			FileInfo[]		files=dirInfo.GetFiles();
			// The names (yyyy年MM月dd日) carry the year, so the list follows them, not its MM/dd text.
			Array.Sort(files, delegate(FileInfo f1, FileInfo f2) { return f1.Name.CompareTo(f2.Name); });
			foreach(System.IO.FileInfo file in files){
				// Names compare as strings, so yyyy年MM月dd日 order is date order and only entries
				// from today onward are listed.
				if (file.Name.CompareTo(selectName)>=0){
					string	itiName;
					fname=file.FullName;
					dt=DateTime.Parse(file.Name.Substring(0,file.Name.Length-file.Extension.Length));

					StreamReader	sr=new System.IO.StreamReader(fname,Encoding.GetEncoding("Shift-JIS"));
					jname=sr.ReadLine();
					itiName=sr.ReadLine();
					sr.Close();

					TimeSpan	ts=dt.Subtract(DateTime.Now.Date);
					// Whole days from today's midnight to the entry's date. An entry three days
					// ahead gives 3 and the label "   3日後", and today's entry gives 0 and "
					// 本日".
					long		tmpDay=ts.Days;
					if (tmpDay==0){
						tdate="    本日";
					}else{
						tdate="   "+tmpDay+"日後";
					}
					// Example: "11/05   2日後 Walk". MM/dd (5 characters), a 6-character day label
					// for a one-digit count and the space fill the first 12 characters, which the
					// drawing loop splits off.
					upcomingList.Add(dt.ToString("MM/dd")+tdate+" "+jname);
				
				}
			}
		
			// The picture is rebuilt from the clean background each time and the old bitmap is
			// disposed, so new entries are never drawn over the previous list.
			Bitmap backimage=new Bitmap(ClassTool.GetFullPath("data\\ti.jpg"));
			pictureBox.Image.Dispose();
			pictureBox.Image=new Bitmap(backimage);
			backimage.Dispose();

			Graphics g = Graphics.FromImage(this.pictureBox.Image);
			Font drawFont = null;
			drawFont=new Font("Arial",7,FontStyle.Regular);
			SolidBrush drawBrush= new SolidBrush(Color.Black);
			// Text starts at (16,180). Each entry takes 46 pixels: its date line at y and its
			// title 20 pixels lower, indented 20. So the first two entries sit at 180/200 and the
			// next at 226/246.
			float	 x = 16.0F;
			float	 y = 180.0F;
			StringFormat drawFormat = new StringFormat();
			foreach(string t in upcomingList){
				g.DrawString(t.Substring(0,12),drawFont,drawBrush,x,y,drawFormat);
				y=y+20;
				g.DrawString(t.Substring(12),drawFont,drawBrush,x+20,y,drawFormat);
				y=y+26;
			}
			pictureBox.Invalidate();
			g.Dispose();
			drawFont.Dispose();
			drawBrush.Dispose();

		}


		private void Form3_Paint(object sender, System.Windows.Forms.PaintEventArgs e)
		{
		}


		private void menuYotei_Click(object sender, System.EventArgs e)
		{
			
		}

		private void timer_Tick(object sender, System.EventArgs e)
		{
			// Disabled at once, so the 10 ms timer fires only this one time. Building form1 here
			// lets the start window appear before that slow construction runs.
			timer.Enabled=false;
			Cursor.Current = Cursors.WaitCursor;
			form1=new Form1();
			Cursor.Current = Cursors.Default;
			// The window may have been activated before the diary window existed.
			OnActivated(EventArgs.Empty);
			buttonInput.Focus();
		}

		/// <summary>
		/// 使用されているすべてのリソースを解放します。
		/// </summary>
		protected override void Dispose( bool disposing )
		{
			if( disposing )
			{
				if (components != null) 
				{
					components.Dispose();
				}
			}
			base.Dispose( disposing );
		}


		#region Windows Form デザイナで生成されたコード
		/// <summary>
		/// デザイナ サポートに必要なメソッドです。このメソッドの内容を
		/// コード エディタで変更しないでください。
		/// </summary>
		/// 
		private System.Windows.Forms.Button buttonHelp;
		private System.Windows.Forms.Button buttonOption;
		private System.Windows.Forms.MenuItem menuYotei;
		private System.Windows.Forms.MenuItem menuClose;
		private void InitializeComponent()
		{
			this.mainMenu1 = new System.Windows.Forms.MainMenu();
			this.menuYotei = new System.Windows.Forms.MenuItem();
			this.menuClose = new System.Windows.Forms.MenuItem();
			this.buttonStart = new System.Windows.Forms.Button();
			this.buttonInput = new System.Windows.Forms.Button();
			this.pictureBox = new System.Windows.Forms.PictureBox();
			this.buttonNet = new System.Windows.Forms.Button();
			this.buttonOption = new System.Windows.Forms.Button();
			this.buttonHelp = new System.Windows.Forms.Button();
			this.timer = new System.Windows.Forms.Timer();
			this.SuspendLayout();
			// 
			// mainMenu1
			// 
			this.mainMenu1.MenuItems.Add(this.menuYotei);
			this.mainMenu1.MenuItems.Add(this.menuClose);
			// 
			// menuYotei
			// 
			this.menuYotei.Enabled = false;
			this.menuYotei.Text = " ";
			this.menuYotei.Click += new System.EventHandler(this.menuYotei_Click);
			// 
			// menuClose
			// 
			this.menuClose.Text = "終了";
			this.menuClose.Click += new System.EventHandler(this.menuClose_Click);
			// 
			// buttonStart
			// 
			this.buttonStart.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
			this.buttonStart.Location = new System.Drawing.Point(130, 76);
			this.buttonStart.Name = "buttonStart";
			this.buttonStart.Size = new System.Drawing.Size(92, 26);
			this.buttonStart.TabIndex = 1;
			this.buttonStart.Text = "日記ギャラリー";
			this.buttonStart.Click += new System.EventHandler(this.buttonStart_Click);
			// 
			// buttonInput
			// 
			this.buttonInput.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
			this.buttonInput.Location = new System.Drawing.Point(130, 44);
			this.buttonInput.Name = "buttonInput";
			this.buttonInput.Size = new System.Drawing.Size(92, 26);
			this.buttonInput.TabIndex = 0;
			this.buttonInput.Text = "日記入力";
			this.buttonInput.Click += new System.EventHandler(this.buttonInput_Click);
			// 
			// pictureBox
			// 
			this.pictureBox.Location = new System.Drawing.Point(0, 0);
			this.pictureBox.Name = "pictureBox";
			this.pictureBox.Size = new System.Drawing.Size(480, 480);
			// 
			// buttonNet
			// 
			this.buttonNet.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
			this.buttonNet.Location = new System.Drawing.Point(130, 108);
			this.buttonNet.Name = "buttonNet";
			this.buttonNet.Size = new System.Drawing.Size(92, 26);
			this.buttonNet.TabIndex = 2;
			this.buttonNet.Text = "ネットギャラリー";
			this.buttonNet.Click += new System.EventHandler(this.buttonNet_Click);
			// 
			// buttonOption
			// 
			this.buttonOption.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
			this.buttonOption.Location = new System.Drawing.Point(130, 171);
			this.buttonOption.Name = "buttonOption";
			this.buttonOption.Size = new System.Drawing.Size(92, 26);
			this.buttonOption.TabIndex = 4;
			this.buttonOption.Text = "オプション";
			this.buttonOption.Click += new System.EventHandler(this.buttonOption_Click);
			// 
			// buttonHelp
			// 
			this.buttonHelp.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
			this.buttonHelp.Location = new System.Drawing.Point(130, 139);
			this.buttonHelp.Name = "buttonHelp";
			this.buttonHelp.Size = new System.Drawing.Size(92, 26);
			this.buttonHelp.TabIndex = 3;
			this.buttonHelp.Text = "ヘルプ";
			this.buttonHelp.Click += new System.EventHandler(this.buttonHelp_Click);
			// 
			// timer
			// 
			this.timer.Enabled = true;
			this.timer.Interval = 10;
			this.timer.Tick += new System.EventHandler(this.timer_Tick);
			// 
			// Form3
			// 
			this.AutoScaleDimensions = new System.Drawing.SizeF(96F, 96F);
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
			this.BackColor = System.Drawing.Color.White;
			this.ClientSize = new System.Drawing.Size(238, 215);
			this.Controls.Add(this.buttonHelp);
			this.Controls.Add(this.buttonOption);
			this.Controls.Add(this.buttonNet);
			this.Controls.Add(this.buttonInput);
			this.Controls.Add(this.buttonStart);
			this.Controls.Add(this.pictureBox);
			this.Menu = this.mainMenu1;
			this.Name = "Form3";
			this.Text = "ダイアリーギャラリー";
			this.Paint += new System.Windows.Forms.PaintEventHandler(this.Form3_Paint);
			this.Activated += new System.EventHandler(this.Form3_Activated);
			this.Load += new System.EventHandler(this.Form3_Load);
			this.ResumeLayout(false);

		}
		#endregion
	}
}
