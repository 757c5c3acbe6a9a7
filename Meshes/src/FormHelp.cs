/*
 * A read-only help window: one multiline, vertically scrolling text box fills the form and shows
 * fixed text on the diary entry, diary gallery, net gallery, options and exit items. The
 * constructor only builds these controls.
 */
using System;
using System.Windows.Forms;

namespace Meshes {
	/// <summary>
	/// FormHelp の概要の説明です。
	/// </summary>
	public class FormHelp : System.Windows.Forms.Form {

		private System.ComponentModel.IContainer components;

		private System.Windows.Forms.TextBox textHelp;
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
			this.textHelp = new System.Windows.Forms.TextBox();
			this.SuspendLayout();
			// 
			// textHelp
			// 
			this.textHelp.Dock = System.Windows.Forms.DockStyle.Fill;
			this.textHelp.Multiline = true;
			this.textHelp.Name = "textHelp";
			this.textHelp.ReadOnly = true;
			this.textHelp.ScrollBars = System.Windows.Forms.ScrollBars.Vertical;
			this.textHelp.Text = "■日記入力\r\n"
				+"日付ごとに題名と本文を書きます。日付を変えるか閉じると保存されます。"
				+"題名と本文を消して日付を変えると、その日の日記は削除されます。\r\n"
				+"■日記ギャラリー\r\n"
				+"書いた日記を新しい順に20件ずつ部屋に並べます。"
				+"ペンで上辺を押すと前に、右辺を押すと右を見ます。カーソルキーでも歩けます。"
				+"□をクリックすると選択状態になり、詳細表示(または決定キー)で日記を開きます。"
				+"壁の次へで新しい、前へで古い日記を参照できます。閉じるで戻ります。\r\n"
				+"■ネットギャラリー\r\n"
				+"サーバから最新の日記を取得して部屋に並べます。"
				+"取得しない場合は前回取得した日記を表示します。"
				+"詳細表示で日記を開き、前へ・次へで隣の日記に移ります。\r\n"
				+"■オプション\r\n"
				+"ギャラリーの左右の壁に貼る画像を設定します。\r\n"
				+"■終了\r\n"
				+"ダイアリーギャラリーを終了します。";
			// 
			// FormHelp
			// 
			this.AutoScaleDimensions = new System.Drawing.SizeF(96F, 96F);
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
			this.BackColor = System.Drawing.Color.White;
			this.ClientSize = new System.Drawing.Size(238, 215);
			this.Controls.Add(this.textHelp);
			this.Name = "FormHelp";
			this.Text = "ヘルプ";
			this.ResumeLayout(false);

		}
		#endregion

		public FormHelp() {
			InitializeComponent();
		}
	}
}
