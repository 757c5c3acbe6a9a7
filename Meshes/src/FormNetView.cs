/*
 * Shows one net gallery entry in a web browser. The entry is written as a Shift-JIS HTML page to
 * data\view.html, which the browser then loads, and the two menu items move to a neighbouring
 * entry and rewrite the page. SetMap must be called before the form is shown, because loading
 * builds the page from the selected entry.
 */
using System;
using System.IO;
using System.Drawing;
using System.Windows.Forms;

namespace Meshes {
	/// <summary>
	/// FormNetView の概要の説明です。
	/// </summary>
	public class FormNetView : System.Windows.Forms.Form {

		private System.ComponentModel.IContainer components;

		private System.Windows.Forms.MainMenu mainMenu1;
		private System.Windows.Forms.Panel panel1;
		private System.Windows.Forms.MenuItem menuLeft;
		private System.Windows.Forms.WebBrowser webBrowser;
		private System.Windows.Forms.MenuItem menuRight;

		private ClassMap[]	map;
		private ClassMap	selectMap;
		/// <summary>
		/// 使用されているすべてのリソースをクリーンアップします。
		/// </summary>
		protected override void Dispose(bool disposing) {
			if (disposing){
				if (this.components != null){
					this.components.Dispose();
				}
			}
			base.Dispose(disposing);
		}

		#region Windows フォーム デザイナで生成されたコード
		/// <summary>
		/// デザイナ サポートに必要なメソッドです。このメソッドの内容を
		/// コード エディタで変更しないでください。
		/// </summary>
		private void InitializeComponent() {
			this.mainMenu1 = new System.Windows.Forms.MainMenu();
			this.menuLeft = new System.Windows.Forms.MenuItem();
			this.panel1 = new System.Windows.Forms.Panel();
			this.webBrowser = new System.Windows.Forms.WebBrowser();
			this.menuRight = new System.Windows.Forms.MenuItem();
			this.panel1.SuspendLayout();
			this.SuspendLayout();
			// 
			// mainMenu1
			// 
			this.mainMenu1.MenuItems.Add(this.menuLeft);
			this.mainMenu1.MenuItems.Add(this.menuRight);
			// 
			// menuLeft
			// 
			this.menuLeft.Text = "前へ";
			this.menuLeft.Click += new System.EventHandler(this.menuLeft_Click);
			// 
			// panel1
			// 
			this.panel1.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
			| System.Windows.Forms.AnchorStyles.Left) 
			| System.Windows.Forms.AnchorStyles.Right)));
			this.panel1.AutoScroll = true;
			this.panel1.Controls.Add(this.webBrowser);
			this.panel1.Location = new System.Drawing.Point(0, 0);
			this.panel1.Name = "panel1";
			this.panel1.Size = new System.Drawing.Size(238, 215);
			// 
			// webBrowser
			// 
			this.webBrowser.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
			| System.Windows.Forms.AnchorStyles.Left) 
			| System.Windows.Forms.AnchorStyles.Right)));
			this.webBrowser.Location = new System.Drawing.Point(0, 0);
			this.webBrowser.Name = "webBrowser";
			this.webBrowser.Size = new System.Drawing.Size(238, 214);
			// 
			// menuRight
			// 
			this.menuRight.Text = "次へ";
			this.menuRight.Click += new System.EventHandler(this.menuRight_Click);
			// 
			// FormNetView
			// 
			this.AutoScaleDimensions = new System.Drawing.SizeF(96F, 96F);
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
			this.AutoScroll = true;
			this.BackColor = System.Drawing.Color.White;
			this.ClientSize = new System.Drawing.Size(238, 215);
			this.Controls.Add(this.panel1);
			this.Menu = this.mainMenu1;
			this.Name = "FormNetView";
			this.Text = "ネットギャラリー詳細";
			this.Load += new System.EventHandler(this.FormNetView_Load);
			this.panel1.ResumeLayout(false);
			this.ResumeLayout(false);

		}
		#endregion

		public FormNetView() {
			InitializeComponent();
		}

		/// <summary>
		/// map is read with MaxMap.Count as its length, and selectMap is located in it with Equals.
		/// </summary>
		public void SetMap(ClassMap[] m,ClassMap sm){
			this.map=m;
			this.selectMap=sm;
		}


		private void FormNetView_Load(object sender, EventArgs e){
			NetView();

			webBrowser.Url = new Uri(ClassTool.GetFullPath("data\\view.html"));
		}

		private void NetView(){
			StreamWriter sw =  new System.IO.StreamWriter(ClassTool.GetFullPath("data\\view.html"),false,System.Text.Encoding.GetEncoding("Shift-JIS"));
			sw.WriteLine("<html>");
			sw.WriteLine("<BODY TEXT='#0F0F1F' LINK='#00FFD0' VLINK='#00FFA0' BGCOLOR='#FAFEFF'>");
			sw.WriteLine("<TABLE CELLSPACING=0><TR>");
			sw.WriteLine("<TD ROWSPAN=2>");
			sw.WriteLine("<img src='"+HtmlEncode(selectMap.ImageFile)+"'>");
			sw.WriteLine("<TD>"+HtmlEncode(selectMap.Date)+"");
			sw.WriteLine("<TR><TD>"+HtmlEncode(selectMap.Name)+"");
			sw.WriteLine("<TR><TD COLSPAN=2>");
			sw.WriteLine("<FONT SIZE=+2>"+HtmlEncode(selectMap.Title)+"</FONT>　");
			
			sw.WriteLine("<TR><TD COLSPAN=2>");
			// This is a relative path, so the browser looks for line.png beside view.html in the
			// data folder.
			sw.WriteLine("<img src='line.png'>");
			sw.WriteLine("<TR><TD COLSPAN=2>");
			// The body is text with <br> between lines; only those breaks stay markup.
			sw.WriteLine(HtmlEncode(selectMap.Content).Replace("&lt;br&gt;","<br>"));
			sw.WriteLine("</TABLE>");
		
			sw.WriteLine("</html>");
		
			sw.Close();
		
			webBrowser.Refresh();
		}

		/// <summary>
		/// Null becomes an empty string. &amp; is replaced first so the entities added afterwards
		/// are not escaped twice; for example, a&lt;b becomes a&amp;lt;b.
		/// </summary>
		private static string HtmlEncode(string s){
			if (s==null){
				return "";
			}
			return s.Replace("&","&amp;").Replace("<","&lt;").Replace(">","&gt;").Replace("\"","&quot;").Replace("'","&#39;");
		}

		private void menuRight_Click(object sender, EventArgs e){
			int m;
			ClassMap m2=null;
			// Walks down from the last index to the selected entry, overwriting m2 with every
			// entry that has a date. m2 therefore ends as the nearest dated entry after the
			// selected one, and when there is none the page stays as it is.
			for(m=(int)MaxMap.Count-1;m>=0;m--){
				if (map[m].Equals(selectMap)){
					break;
				}
				if (map[m].Date!=""){
					m2=map[m];
				}
			}
			if (m2!=null){
				selectMap=m2;
				NetView();
			}
		}

		private void menuLeft_Click(object sender, EventArgs e){
			int m;
			ClassMap m2=null;
			// Mirror of menuRight_Click: walking up from index 0 leaves m2 at the nearest dated
			// entry before the selected one.
			for(m=0;m<(int)MaxMap.Count;m++){
				if (map[m].Equals(selectMap)){
					break;
				}
				if (map[m].Date!=""){
					m2=map[m];
				}
			}
			if (m2!=null){
				selectMap=m2;
				NetView();
			}
		}
	}
}
