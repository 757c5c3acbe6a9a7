/*
 * Lets the user choose the pictures for the gallery's left and right walls. Each text box holds a
 * file name, and any change to it redraws the small preview below it; the browse buttons fill a
 * box from a file dialog and so redraw the same way. OK stores both names in the InitialData
 * loaded by the constructor, saves it and closes; Cancel closes without saving.
 */
using System;
using System.IO;
using System.Drawing;
using System.Windows.Forms;

namespace Meshes {
	/// <summary>
	/// FormOption の概要の説明です。ギャラリーの左右の壁の画像を設定します。
	/// </summary>
	public class FormOption : System.Windows.Forms.Form {

		private System.ComponentModel.IContainer components;

		private System.Windows.Forms.MainMenu mainMenu1;
		private System.Windows.Forms.MenuItem menuOk;
		private System.Windows.Forms.MenuItem menuCancel;
		private System.Windows.Forms.Label labelLeft;
		private System.Windows.Forms.TextBox textLeft;
		private System.Windows.Forms.Button buttonLeft;
		private System.Windows.Forms.PictureBox pictureLeft;
		private System.Windows.Forms.Label labelRight;
		private System.Windows.Forms.TextBox textRight;
		private System.Windows.Forms.Button buttonRight;
		private System.Windows.Forms.PictureBox pictureRight;

		private InitialData idata;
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
			this.menuOk = new System.Windows.Forms.MenuItem();
			this.menuCancel = new System.Windows.Forms.MenuItem();
			this.labelLeft = new System.Windows.Forms.Label();
			this.textLeft = new System.Windows.Forms.TextBox();
			this.buttonLeft = new System.Windows.Forms.Button();
			this.pictureLeft = new System.Windows.Forms.PictureBox();
			this.labelRight = new System.Windows.Forms.Label();
			this.textRight = new System.Windows.Forms.TextBox();
			this.buttonRight = new System.Windows.Forms.Button();
			this.pictureRight = new System.Windows.Forms.PictureBox();
			this.SuspendLayout();
			// 
			// mainMenu1
			// 
			this.mainMenu1.MenuItems.Add(this.menuOk);
			this.mainMenu1.MenuItems.Add(this.menuCancel);
			// 
			// menuOk
			// 
			this.menuOk.Text = "OK";
			this.menuOk.Click += new System.EventHandler(this.menuOk_Click);
			// 
			// menuCancel
			// 
			this.menuCancel.Text = "キャンセル";
			this.menuCancel.Click += new System.EventHandler(this.menuCancel_Click);
			// 
			// labelLeft
			// 
			this.labelLeft.Location = new System.Drawing.Point(4, 2);
			this.labelLeft.Size = new System.Drawing.Size(160, 20);
			this.labelLeft.Text = "左の壁の画像";
			// 
			// textLeft
			// 
			this.textLeft.Location = new System.Drawing.Point(4, 24);
			this.textLeft.Name = "textLeft";
			this.textLeft.Size = new System.Drawing.Size(160, 19);
			this.textLeft.TextChanged += new System.EventHandler(this.textLeft_TextChanged);
			// 
			// buttonLeft
			// 
			this.buttonLeft.Location = new System.Drawing.Point(168, 20);
			this.buttonLeft.Name = "buttonLeft";
			this.buttonLeft.Size = new System.Drawing.Size(64, 26);
			this.buttonLeft.Text = "参照...";
			this.buttonLeft.Click += new System.EventHandler(this.buttonLeft_Click);
			// 
			// pictureLeft
			// 
			this.pictureLeft.Location = new System.Drawing.Point(4, 48);
			this.pictureLeft.Name = "pictureLeft";
			this.pictureLeft.Size = new System.Drawing.Size(64, 48);
			this.pictureLeft.SizeMode = System.Windows.Forms.PictureBoxSizeMode.StretchImage;
			// 
			// labelRight
			// 
			this.labelRight.Location = new System.Drawing.Point(4, 102);
			this.labelRight.Size = new System.Drawing.Size(160, 20);
			this.labelRight.Text = "右の壁の画像";
			// 
			// textRight
			// 
			this.textRight.Location = new System.Drawing.Point(4, 124);
			this.textRight.Name = "textRight";
			this.textRight.Size = new System.Drawing.Size(160, 19);
			this.textRight.TextChanged += new System.EventHandler(this.textRight_TextChanged);
			// 
			// buttonRight
			// 
			this.buttonRight.Location = new System.Drawing.Point(168, 120);
			this.buttonRight.Name = "buttonRight";
			this.buttonRight.Size = new System.Drawing.Size(64, 26);
			this.buttonRight.Text = "参照...";
			this.buttonRight.Click += new System.EventHandler(this.buttonRight_Click);
			// 
			// pictureRight
			// 
			this.pictureRight.Location = new System.Drawing.Point(4, 148);
			this.pictureRight.Name = "pictureRight";
			this.pictureRight.Size = new System.Drawing.Size(64, 48);
			this.pictureRight.SizeMode = System.Windows.Forms.PictureBoxSizeMode.StretchImage;
			// 
			// FormOption
			// 
			this.AutoScaleDimensions = new System.Drawing.SizeF(96F, 96F);
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
			this.BackColor = System.Drawing.Color.White;
			this.ClientSize = new System.Drawing.Size(238, 215);
			this.Controls.Add(this.labelLeft);
			this.Controls.Add(this.textLeft);
			this.Controls.Add(this.buttonLeft);
			this.Controls.Add(this.pictureLeft);
			this.Controls.Add(this.labelRight);
			this.Controls.Add(this.textRight);
			this.Controls.Add(this.buttonRight);
			this.Controls.Add(this.pictureRight);
			this.Menu = this.mainMenu1;
			this.Name = "FormOption";
			this.Text = "オプション";
			this.ResumeLayout(false);

		}
		#endregion

		public FormOption() {
			InitializeComponent();
			idata=InitialData.LoadInitialData();
			// Setting Text raises TextChanged when the saved name differs from the empty box,
			// which is what draws the first previews; a null or empty name leaves the preview
			// blank.
			textLeft.Text=idata.leftFile;
			textRight.Text=idata.rightFile;
		}

		/// <summary>
		/// 画像をプレビューに表示(見つからなければ空)
		/// </summary>
		private static void ShowPicture(PictureBox picture,string fileName){
			// The old bitmap is disposed before it is dropped, so repeated edits of the box do not
			// pile up undisposed images.
			if (picture.Image!=null){
				picture.Image.Dispose();
				picture.Image=null;
			}
			// Each keystroke lands here. A partly typed name that resolves to no file just leaves
			// the preview empty instead of throwing.
			if (fileName!=null && File.Exists(ClassTool.GetFullPath(fileName))){
				picture.Image=new Bitmap(ClassTool.GetFullPath(fileName));
			}
		}

		private static void SelectPicture(TextBox text){
			OpenFileDialog dialog=new OpenFileDialog();
			dialog.Filter="画像 (*.bmp;*.jpg)|*.bmp;*.jpg";
			if (dialog.ShowDialog()==DialogResult.OK){
				text.Text=dialog.FileName;
			}
		}

		private void textLeft_TextChanged(object sender, EventArgs e){
			ShowPicture(pictureLeft,textLeft.Text);
		}

		private void textRight_TextChanged(object sender, EventArgs e){
			ShowPicture(pictureRight,textRight.Text);
		}

		private void buttonLeft_Click(object sender, EventArgs e){
			SelectPicture(textLeft);
		}

		private void buttonRight_Click(object sender, EventArgs e){
			SelectPicture(textRight);
		}

		private void menuOk_Click(object sender, EventArgs e){
			// GetFullPath keeps a rooted name from the file dialog as it is and puts a relative
			// typed name under the program folder. An empty box becomes the program folder itself.
			idata.leftFile=ClassTool.GetFullPath(textLeft.Text);
			idata.rightFile=ClassTool.GetFullPath(textRight.Text);
			InitialData.SaveInitialData(idata);
			Close();
		}

		private void menuCancel_Click(object sender, EventArgs e){
			Close();
		}
	}
}
