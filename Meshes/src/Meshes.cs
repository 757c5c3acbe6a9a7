/*
 * Shows diary entries as a walk-through 3D gallery on a Direct3D Mobile form, with up to twenty
 * markers that each carry an entry's photo and title. InitializeGraphics creates the device and
 * calls OnResetDevice. OnResetDevice builds the models, lays out the markers and fills them from
 * the diary's text files (ReadDiary) or from server or cached data (Download, NetDataLoad). Render
 * draws one frame, applies the pen and key input that the event handlers keep in mouse and keyg,
 * and moves the player and camera. A tap selects a marker into selectMap or, offline, turns the
 * page, and ItemView opens the selected entry in a detail window.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using System.IO;
using System.Text;
using System.Net;
using System.Threading;
using Microsoft.WindowsMobile.DirectX.Direct3D;
using Microsoft.WindowsMobile.DirectX;
using Microsoft.WindowsCE.Forms;

namespace Meshes
{
	/// <summary>
	/// Summary description for Meshes.
	/// </summary>
	public class Meshes : System.Windows.Forms.Form
	{
		/// <summary>
		/// Root folder of the diary: entries are files under \text, and their photos are .jpg files
		/// under \image named after the entry file without its extension.
		/// </summary>
		private const string dataDir="\\My Documents\\MyDiary";
		/// <summary>
		/// Number of page walls and their models, and of marker models in mdl.
		/// </summary>
		private const int objCount=2;
		/// <summary>
		/// Degrees-to-radians factor (pi/180 at float precision), used by AddX and AddY, which take
		/// angles in degrees.
		/// </summary>
		private const double rad=(float)(Math.PI/180);
		/// <summary>
		/// Font height in pixels, also used as a text offset in Render.
		/// </summary>
		private const int fontSize1=15;
		private System.Windows.Forms.MainMenu mainMenu;
		private System.Windows.Forms.MenuItem menuItemView;
		private System.Windows.Forms.MenuItem menuItemClose;
		/// <summary>
		/// Counts frames that get through Render, so the help text comes up once the count reaches
		/// 5.
		/// </summary>
		private int helpCount=0;
		/// <summary>
		/// Set once InitializeGraphics succeeds; cleared again by the menu's close item, OnClosed
		/// and a screen rotation.
		/// </summary>
		public bool Created=false;
		/// <summary>
		/// A single player: R is its heading in degrees and Point is its place on the ground, which
		/// the camera follows.
		/// </summary>
		private ClassPlayer[] pl;
		/// <summary>
		/// Together with AddY this gives the unit vector (sin R, -cos R), which points from the
		/// player toward the camera; e.g. R=0 gives (0,-1), so the camera sits on -Z looking toward
		/// +Z.
		/// </summary>
		public float AddX(float input){
			return (float)System.Math.Sin(input * rad);
		}
		public float AddY(float input){
			return -(float)System.Math.Cos(input * rad);
		}
		private Device device;
		private PresentParameters presentParams = new PresentParameters();
		/// <summary>
		/// viewPoint is the point the camera looks at (the player) and arrowPoint is the camera
		/// eye; see SetupMatrices.
		/// </summary>
		private Vector3 viewPoint = new Vector3();
		private Vector3 arrowPoint =new Vector3();
		private ClassMap[] map;
		/// <summary>
		/// The marker last tapped, as one of map's own entries; null until the first tap.
		/// </summary>
		private ClassMap selectMap=null;
		private ClassMdl[] mdl;
		/// <summary>
		/// Ground model, drawn each frame at the origin with size 33.
		/// </summary>
		private ClassMdl gimen;
		/// <summary>
		/// Models of the two page walls: index 0 takes InitialData.leftFile as its texture and
		/// index 1 takes rightFile.
		/// </summary>
		private ClassMdl[] kitai;
		private ClassWall[] wall;

		private Microsoft.WindowsMobile.DirectX.Direct3D.Font font2;
		private Sprite textDrawerSprite;
		private string fontName = "Arial";
		private KeyPressEventArgs key;
		/// <summary>
		/// The press or drag in progress, or null once the pen is lifted; Render steers the player
		/// with it on every frame.
		/// </summary>
		private MouseEventArgs mouse;
		/// <summary>
		/// TickCount at the end of the previous frame, used to pace frames.
		/// </summary>
		private int m_tickOld=0;
		/// <summary>
		/// One-based page of entries; page 1 holds the 20 newest files.
		/// </summary>
		private int page=1;
		private int totalPage=1;
		/// <summary>
		/// Set by OnResize on rotation, after which Render draws nothing.
		/// </summary>
		private bool orientationChanged = false;
		/// <summary>
		/// Key held down, kept from KeyDown until KeyUp, so Render repeats its movement on every
		/// frame.
		/// </summary>
		private System.Windows.Forms.KeyEventArgs keyg;
		private Texture _texture;
		/// <summary>
		/// 16x16 arrow icons drawn at the two page walls.
		/// </summary>
		private Texture textureLeft,textureRight;
		/// <summary>
		/// Flips on every frame; the selected marker's box is drawn only on frames where it is
		/// true.
		/// </summary>
		private bool blink=false;
		/// <summary>
		/// Server-fed mode: no page walls, no reload on activation, and ItemView opens FormNetView.
		/// </summary>
		private bool netFlag=false;

		public Meshes()
		{
			this.Text="ギャラリー";
			this.MinimizeBox=false;
			InitializeComponent();
		}

		/// <summary>
		/// Chooses net or offline mode, creates the device and builds the scene; it must run before
		/// Render. It returns true or rethrows, leaving Created false.
		/// </summary>
		public bool InitializeGraphics(bool flag) 
		{
			try 
			{
				netFlag=flag;

				// Windowed, with discarded back buffers and a 16-bit depth buffer, which Render
				// clears along with the target.
				presentParams.Windowed = true;
				presentParams.SwapEffect = SwapEffect.Discard;
				presentParams.EnableAutoDepthStencil = true;
				presentParams.AutoDepthStencilFormat = DepthFormat.D16;

				device = new Device(0, DeviceType.Default, this, CreateFlags.None, presentParams);

				// DeviceReset fires only on later resets, so OnResetDevice is called once by hand
				// to build the scene the first time.
				device.DeviceReset += new EventHandler(this.OnResetDevice);
				OnResetDevice(device, null);

				FontDescription fd = new FontDescription();
				fd.CharSet = CharacterSet.Default;
				fd.FaceName = fontName;
				fd.Height = fontSize1;
				fd.OutputPrecision = Precision.Default;
				fd.PitchAndFamily = PitchAndFamily.DefaultPitch;
				fd.Quality = FontQuality.Default;
				fd.Weight = FontWeight.Bold;
				fd.Width = 0;

				// A bold Arial font of fontSize1, drawn through the same sprite batch as the
				// overlay icons.
				font2=new Microsoft.WindowsMobile.DirectX.Direct3D.Font(device,fd);
				textDrawerSprite=new Sprite(device);
				// Start of the camera eye; Render recomputes it from the player on every frame.
				arrowPoint=new Vector3(0,0,-3);

				pl=new ClassPlayer[1];
				pl[0]=new ClassPlayer();
				// The player starts at (-15, -15) facing 320 degrees.
				pl[0].R=320;
				pl[0].Point.X=-15;
				pl[0].Point.Z=-15;
				Created=true;
			}
			catch(Exception e)
			{
				throw e;
			}

			return true;
		}
		protected override void OnKeyDown(KeyEventArgs key) {
			keyg=key;
		}
		protected override void OnKeyUp(KeyEventArgs key) {
			keyg=null;
		}
		/// <summary>
		/// Rebuilds every model, marker and texture and reloads the entries, so each device reset
		/// rereads the diary files or asks again about the server.
		/// </summary>
		private void OnResetDevice(object sender, EventArgs e) 
		{
			String netDataFile;
			// px is the offset used in the marker layout; py is the distance from the centre to
			// the side rows and to the page walls.
			int px=10;
			float py=(float)30.8;
			int i,j,w;

			InitialData id=InitialData.LoadInitialData();
			Device dev = (Device)sender;
			dev.RenderState.Ambient = Color.White;
			dev.RenderState.TexturePerspective = true;

			kitai=new ClassMdl[objCount];
			wall=new ClassWall[objCount];
			// The two page walls stand at X=21, height 5, on opposite sides: wall 0 at Z=30.8 and
			// wall 1 at Z=-30.8, turned 180 degrees.
			for(i=0;i<objCount;i++){
				kitai[i] = new ClassMdl(device);
				kitai[i].LoadMdl("Meshes.Content.obj2.md3dm", dev);
				if(i==0){
					kitai[i].SetTexture(0, id.leftFile,device);
				}else{
					kitai[i].SetTexture(0, id.rightFile,device);
				}
				kitai[i].dispPoint.Y=-4;

				wall[i]=new ClassWall();
				wall[i].SetMdl(kitai[i]);
				wall[i].Size=(float)2.9;
				if(i==0){
					wall[i].X=21;
					wall[i].Y=5;
					wall[i].Z=py;
				}else{
					wall[i].X=21;
					wall[i].Y=5;
					wall[i].Z=-1*py;
				}
				wall[i].Rotate=i*180;
			}

			gimen = new ClassMdl(device);
			gimen.LoadMdl("Meshes.Content.gimen.md3dm", dev);


			// mdl[0] is the model for the four large centre markers and mdl[1] the one for the
			// small side markers.
			mdl=new ClassMdl[objCount];
			for(i=0;i<objCount;i++){
				mdl[i] = new ClassMdl(device);
				mdl[i].LoadMdl("Meshes.Content.obj"+(i+1).ToString()+".md3dm", dev);
			}
			mdl[0].dispPoint.Y=0;
			mdl[1].dispPoint.Y=-3;
			// Each slot first gets the small model, size 1.3 and the fire texture; the loops below
			// then give the first four slots the large model.
			map=new ClassMap[(int)MaxMap.Count];
			w=0;
			for(;w<(int)MaxMap.Count;w++){
				map[w]=new ClassMap();
				map[w].SetMdl(mdl[1]);
				map[w].Size=(float)1.3;
				map[w].SetTexture(0,ClassTool.GetFullPath(@"data\tx_fire.bmp"),device);			
			}

			// Four centre markers on a 20-unit grid: w=0 at (-10,-10) turned 45, w=1 at (10,-10)
			// turned 315, w=2 at (-10,10) turned 135, w=3 at (10,10) turned 225.
			w=0;
			for(j=0;j<2;j++){
				for(i=0;i<2;i++){
					map[w].SetMdl(mdl[0]);
					map[w].Size=5;
					switch(w){
						case 0:
							map[w].Rotate=45;
							break;
						case 1:
							map[w].Rotate=315;
							break;
						case 2:
							map[w].Rotate=135;
							break;
						case 3:
							map[w].Rotate=225;
							break;
					}
					map[w].X=i*20-1*px;
					map[w].Y=0;
					map[w].Z=j*20-1*px;
					w++;
				}
			}

			// The other slots line the four sides at height 5, 30.8 from the centre and 10 apart
			// from -20, e.g. X = -20, -10, 0, 10 for MaxMap.X=4. The layout fills exactly 4+2X+2Y
			// slots, which must equal Count (4+8+8=20).
			for(i=0;i<(int)MaxMap.X;i++){
				map[w].Rotate=180;
				map[w].X=i*10-2*px;
				map[w].Y=5;
				map[w].Z=-1*py;
				w++;
			}
			for(j=0;j<(int)MaxMap.Y;j++){
				map[w].Rotate=270;
				map[w].X=-1*py;
				map[w].Y=5;
				map[w].Z=j*10-2*px;
				w++;
			}

			for(i=0;i<(int)MaxMap.X;i++){
				map[w].Rotate=0;
				map[w].X=i*10-2*px;
				map[w].Y=5;
				map[w].Z=py;
				w++;
			}
			for(j=0;j<(int)MaxMap.Y;j++){
				map[w].Rotate=90;
				map[w].X=py;
				map[w].Y=5;
				map[w].Z=j*10-2*px;
				w++;
			}

			// Net mode: Yes downloads and caches the data in netdata.txt as Shift-JIS, No reuses
			// that cache, and with no cache the empty string makes NetDataLoad change nothing.
			if(netFlag){
				String str;
				netDataFile="\\My Documents\\MyDiary\\data\\netdata.txt";
				if(MessageBox.Show("サーバから最新日記を取得しますか？","ネットギャラリー",MessageBoxButtons.YesNo,
					MessageBoxIcon.Question,MessageBoxDefaultButton.Button1)==DialogResult.Yes){
					str=Download();
					StreamWriter sw=new StreamWriter(netDataFile,false,Encoding.GetEncoding("Shift-JIS"));
					sw.WriteLine(str);
					sw.Close();
					MessageBox.Show("日記を取得しました\nネットを使用しない場合、切断してください","ネットギャラリー",MessageBoxButtons.OK,
						MessageBoxIcon.Asterisk,MessageBoxDefaultButton.Button1);
				}else{
					if(File.Exists(netDataFile)){
						StreamReader sr=new StreamReader(netDataFile,Encoding.GetEncoding("Shift-JIS"));
						str=sr.ReadToEnd();
						sr.Close();
					}else{
						str="";
					}
				}

				//サーバからデータを受取る
				NetDataLoad(str);
			}else{
				//ファイルから記入した日記を取得する
				ReadDiary();
			}
			// _texture is the box drawn at each marker; the arrows are loaded at 16x16 A8R8G8B8 in
			// the managed pool without filtering.
			_texture = TextureLoader.FromFile(dev, ClassTool.GetFullPath(@"data\tx_bal.bmp"));
			textureLeft=TextureLoader.FromFile(dev, ClassTool.GetFullPath(@"data\tx_left.bmp"),16,16,0,0,Format.A8R8G8B8,Pool.Managed,Filter.None,Filter.None,-1);
			textureRight=TextureLoader.FromFile(dev, ClassTool.GetFullPath(@"data\tx_right.bmp"),16,16,0,0,Format.A8R8G8B8,Pool.Managed,Filter.None,Filter.None,-1);
		}
		/// <summary>
		/// 日記データをファイルから取得する(オフラインモード)
		/// </summary>
		public void ReadDiary(){
			// i counts the files in newest-first order; a is the next slot to fill.
			int a,i;
			FileInfo fi;
			i=0;
			a=0;
			DirectoryInfo pdi=new DirectoryInfo(dataDir+"\\text");
			FileInfo[] di=pdi.GetFiles();
			// Not every system returns the names sorted; sorted, the last is the newest.
			Array.Sort(di, delegate(FileInfo x, FileInfo y) { return x.Name.CompareTo(y.Name); });
			//逆順にする(降順にする)
			for(int j=di.Length-1; j>=0; j--){
				fi = di[j];		
				// Keeps only this page's window, e.g. page 2 keeps i from 20 to 39, the 21st to
				// 40th newest files.
				if(i < page*(int)MaxMap.Count && i >= page*(int)MaxMap.Count-(int)MaxMap.Count ){
					// Date is the file name without its extension; it also names the photo and is
					// what ItemView passes on.
					map[a].Date=fi.Name.Substring(0,fi.Name.Length-fi.Extension.Length);
					FileInfo fi2=new FileInfo(dataDir+@"\image\"+map[a].Date+".jpg");
					if(fi2.Exists){
						map[a].SetTexture(0,dataDir+@"\image\"+map[a].Date+".jpg",device);
					}else{
						map[a].SetTexture(0,ClassTool.GetFullPath(@"data\tx_no.bmp"),device);
					}
					StreamReader sr=new StreamReader(fi.FullName,Encoding.GetEncoding("Shift-JIS"));
					// File layout: the first line is the title, the second is skipped and the rest
					// is the body.
					map[a].Title=sr.ReadLine();
					sr.ReadLine();
					map[a].Content=sr.ReadToEnd();
					map[a].View=map[a].Content;
					sr.Close();
					a++;
					if(a>=(int)MaxMap.Count){
						break;
					}
				}
				i++;
			}
			// Slots that this page leaves over are emptied, so they no longer show the page before.
			for(;a<(int)MaxMap.Count;a++){
				map[a].Date="";
			}
			// The number of pages that all the files fill; e.g. 50 files give 49/20+1 = 3.
			totalPage=(di.Length-1)/(int)MaxMap.Count+1;

		}
		/// <summary>
		/// サーバから新しいネット日記をダウンロード
		/// </summary>
		/// <returns></returns>
		public string Download(){
		// Blocks until the whole response body is read, decoded by StreamReader's default UTF-8
		// detection. The wait cursor is shown meanwhile (DoEvents lets it appear) and is put back
		// on success and on failure before the rethrow.
		try{
			Cursor.Current=Cursors.WaitCursor;
			Application.DoEvents();

			//文字列を受信する
			String url="http://diary-server.example/cgi-bin/dalylog.dat";
			//HttpWebRequest要求オブジェクトを作成
			System.Net.HttpWebRequest http = (HttpWebRequest)WebRequest.Create(url);
			// 応答を取得
			WebResponse web = http.GetResponse();
			//応答元のストリームを取得
			Stream stream=web.GetResponseStream();
			//TextReaderの作成
			StreamReader sr=new StreamReader(stream);
			//文字列として読み取る
			String content=sr.ReadToEnd();
			//閉じる
			sr.Close();
			stream.Close();
			Cursor.Current=Cursors.Default;
			return content;
		}catch(Exception e){
			Cursor.Current=Cursors.Default;
			throw e;
		}
		}
		/// <summary>
		/// 取得した日記データをオブジェクトに登録する
		/// </summary>
		/// <param name="data"></param>
		public void NetDataLoad(String data){
		// Each line is one entry whose "<>"-separated fields are: 0 image name, 2 name, 3 Base64
		// photo, 4 title, 5 body with <br> breaks, 6 date. Lines that are empty, only "\r" (left
		// by CRLF after splitting on '\n'), shorter than seven fields or failing IsPlainFileName
		// use no slot; slots fill from 0 up to Count.
		try{
			if(data=="")
			{
				return;
			}
			String[] st,st2;
			int i;
			String[] g;
			st=data.Split('\n');
			i=0;
			foreach(String str in st){
				if(str!="" && str!="\r"){
					st2=ClassTool.DSplit(str,"<>");
					if(st2.Length>=7 && IsPlainFileName(st2[0])){
						map[i].Date=st2[6];
						map[i].Name=st2[2];
						map[i].Title=st2[4];
						map[i].Content=st2[5];
						map[i].ImageFile=@"\My Documents\MyDiary\netimage\"+st2[0]+".jpg";

						//写真をファイルに書き込む
						FileStream fs = new FileStream(@"\My Documents\MyDiary\netimage\"+st2[0]+".jpg",FileMode.Create,FileAccess.Write);
						BinaryWriter bw=new BinaryWriter(fs);
						bw.Write(Convert.FromBase64String(st2[3]));
						bw.Close();
						fs.Close();

						map[i].SetTexture(0,map[i].ImageFile,device);
						//本文を表示できる形に
						g=ClassTool.DSplit(st2[5],"<br>");
						foreach(String str2 in g){
							map[i].View+=str2+"\n";
						}
						i++;
						if(i>=(int)MaxMap.Count){
							break;
						}
					}
				}
			}
		}catch(Exception e){
			Cursor.Current=Cursors.Default;
			throw e;
		}
		}

		/// <summary>
		/// 画像ファイル名がフォルダ区切りを含まない単純な名前か判定する
		/// </summary>
		private static bool IsPlainFileName(String name){
			// Field 0 becomes part of a path under netimage, so a name with '\\', '/' or ':' is
			// refused and stays out of any other folder.
			return name.IndexOfAny(new char[]{'\\','/',':'})<0;
		}

		private void SetupMatrices()
		{
			// The eye is at arrowPoint and looks at viewPoint, with +Y as up.
			device.Transform.View = Microsoft.WindowsMobile.DirectX.Matrix.LookAtLH(arrowPoint, viewPoint, new Vector3(0.0F, 0.5f, 0));
			// A 45-degree field of view, the aspect of the client area and a depth range of 1 to
			// 100.
			device.Transform.Projection = Microsoft.WindowsMobile.DirectX.Matrix.PerspectiveFovLH((float) System.Math.PI / 4, (float)this.ClientSize.Width / this.ClientSize.Height, 1, 100);
		}

		/// <summary>
		/// レンダリング
		/// </summary>
		public void Render()
		{
			try 
			{
				// After a rotation the form is closing, so nothing more is drawn.
				if ( orientationChanged ) 
				{
					return;
				}
				
				if (device == null) 
				{
					return;
				}
				//背景色でデバイスをクリア
				device.Clear(ClearFlags.Target|ClearFlags.ZBuffer, Color.Black, 1.0f, 0);
				device.BeginScene();
				
				//描画準備
				SetupMatrices();

				gimen.Size=33;
				gimen.X=0;
				gimen.Y=0;
				gimen.Z=0;
				gimen.Render();

				int w,i;
				// The 2D overlay below is placed at each object's dispX and dispY.
				for(w=0;w<(int)MaxMap.Count;w++){
					map[w].Render();
					map[w].GetDisp();
				}
				for(w=0;w<objCount;w++){
					wall[w].Render();
					wall[w].GetDisp();
				}
				
				// All icons and text are batched in one alpha-blended sprite pass, sorted by
				// texture, that must be ended before EndScene.
				textDrawerSprite.Begin(SpriteFlags.AlphaBlend|SpriteFlags.SortTexture);
				Rectangle rectSize;
				// Slots whose Date is empty hold no entry on this page; they still render in 3D
				// but get no box or text.
				for(i=0;i<(int)MaxMap.Count;i++){
					if(map[i].Date!=""){
						if(!map[i].Equals(selectMap) || blink){
							textDrawerSprite.Draw(_texture, Rectangle.Empty,new Vector3(), 
								new Vector3(map[i].dispX-64, map[i].dispY, 0), Color.White); 
				
						}
					
						// A zero-size rectangle with NoClip starts the text at that point without
						// clipping it.
						rectSize = new Rectangle(map[i].dispX-32, map[i].dispY, 0, 0);
						font2.DrawText(textDrawerSprite, map[i].Title, rectSize, 
							DrawTextFormat.NoClip, Color.White);

						if(map[i].Equals(selectMap)){
							rectSize = new Rectangle(map[i].dispX-32, map[i].dispY-16, 0, 0);
							font2.DrawText(textDrawerSprite, map[i].Date, rectSize, 
							DrawTextFormat.NoClip, Color.LightGreen);

							// The body starts fontSize1+5 = 20 pixels below the marker, with the
							// date 16 pixels above it.
							rectSize = new Rectangle(map[i].dispX-32, map[i].dispY+fontSize1+5, 0, 0);
							font2.DrawText(textDrawerSprite, map[i].View, rectSize, 
								DrawTextFormat.NoClip, Color.LightSkyBlue);
						}
					}
				}
				blink=!blink;
				// Offline, both walls show the page counter, e.g. "前へ(2/3)".
				if(!this.netFlag){
					for(w=0;w<objCount;w++){
							rectSize = new Rectangle(wall[w].dispX-fontSize1, wall[w].dispY, 0, 0);
						if(w==0){

							textDrawerSprite.Draw(textureLeft, Rectangle.Empty,new Vector3(), 
								new Vector3(wall[w].dispX-64, wall[w].dispY, 0), Color.White); 
							font2.DrawText(textDrawerSprite, "前へ("+page.ToString()+"/"+totalPage.ToString()+")", rectSize, 
								DrawTextFormat.NoClip, Color.White);
						}else{
							textDrawerSprite.Draw(textureRight, Rectangle.Empty,new Vector3(), 
								new Vector3(wall[w].dispX-64, wall[w].dispY, 0), Color.White); 
							font2.DrawText(textDrawerSprite, "次へ("+page.ToString()+"/"+totalPage.ToString()+")", rectSize, 
								DrawTextFormat.NoClip, Color.White);
						}
				
					}
				}

				textDrawerSprite.End();
				
				//バックバッファ->画面へ
				device.EndScene();

				device.Present();
				// While the pen is down, the distance from the centre turns and moves the player,
				// using integer division. With width 240 and X=200, (200-120)/30 = 2, so R falls
				// by 2 per frame, turning right. zoom is whole: a press 100 or more pixels above
				// centre gives -1 and a step forward, below gives +1 and a step back, and in
				// between it gives 0.
				if(mouse!=null){
					//マウスを使用して本体を操作
					pl[0].R-=(mouse.X - this.ClientRectangle.Width/2)/30;
					float zoom=(mouse.Y - this.ClientRectangle.Height/2)/100;
					pl[0].Point.Add(new Vector3((AddX(pl[0].R)*zoom),0,(AddY(pl[0].R)*zoom)));
					pl[0].CheckMap();
				}
				if(keyg!=null){
					//決定キーで詳細表示
					if(keyg.KeyCode==Keys.Return){
						// The key comes up in the window that ItemView opens, not here, so it is let
						// go first; otherwise the window would open again at every frame.
						keyg=null;
						ItemView();
						return;
					}
					//カーソルキーで本体を操作
					switch(keyg.KeyData){
						// Each key moves 2 units per frame: Up goes away from the camera (R+180),
						// Down toward it, and Left and Right sidestep at R+270 and R+90.
						case Keys.Left:
							pl[0].Point.Add(new Vector3(AddX(pl[0].R+270)*2,0,AddY(pl[0].R+270)*2));
							break;
						case Keys.Right:
							pl[0].Point.Add(new Vector3(AddX(pl[0].R+90)*2,0,AddY(pl[0].R+90)*2));
							break;
						case Keys.Up:
							pl[0].Point.Add(new Vector3(AddX(pl[0].R+180)*2,0,AddY(pl[0].R+180)*2));
							break;
						case Keys.Down:
							pl[0].Point.Add(new Vector3(AddX(pl[0].R)*2,0,AddY(pl[0].R)*2));
							break;
						// Dropping this key stops it repeating on later frames.
						case Keys.ProcessKey:
							keyg=null;
							break;
					}
					pl[0].CheckMap();
				}
				// Height is fixed at 5; the camera eye sits 10 units behind the player along
				// (AddX, AddY) at height 8 and looks at the player at height 5.
				pl[0].Point.Y=5;
				//視点を変更
				viewPoint=pl[0].Point;
				viewPoint.Y=5;
				arrowPoint.X=pl[0].Point.X+AddX(pl[0].R)*10;
				arrowPoint.Y=8;
				arrowPoint.Z=pl[0].Point.Z+AddY(pl[0].R)*10;

				//描写間隔調整
				int m_tickNow=System.Environment.TickCount;
				int time=m_tickOld+14-m_tickNow;
				if(time>0)
				{ 
					System.Threading.Thread.Sleep(time);
				}
				m_tickOld=System.Environment.TickCount;
				// The help text appears on the sixth frame, only while InitialData.helpGaller is
				// false; saving it as true keeps it from showing again on later openings.
				if(helpCount==5){
					InitialData id=InitialData.LoadInitialData();
					if(!id.helpGaller){
						MessageBox.Show("■ペンで上辺を押すと前に、右辺を押すと右を見ます。\n"
							+"■□をクリックすると選択状態になり、"
							+"詳細表示ボタンを押すと詳細を表示します。\n"
							+"■次へで新しい、前へで古い日記を参照できます。","ギャラリー操作説明");
						id.helpGaller=true;
						InitialData.SaveInitialData(id);
					}
				}
				helpCount++;
			} 
			catch (Exception ex) 
			{
				// On a frame error the cooperative level is checked: one result code waits 10 ms
				// and the other resets the device with the same presentParams, which raises
				// DeviceReset and so runs OnResetDevice again.
				MessageBox.Show("device error"+ex.Message,"デバイスの初期化に失敗しました");
				int i;
				if (device.CheckCooperativeLevel(out i)) 
				{
					if (i == -1925379992) 
					{
						Thread.Sleep(10);
					} 
					else if (i == -1925379991) 
					{
						device.Reset(presentParams);
					}
				}
			}
		}


		protected override void OnPaint(System.Windows.Forms.PaintEventArgs e) 
		{
		}
		
		protected override void OnPaintBackground(PaintEventArgs e) 
		{
			//何もしない
		}

		protected override void OnClosed(EventArgs e) 
		{
			Created=false;
			Close();
			this.Dispose();
		}
		protected override void OnKeyPress(KeyPressEventArgs e) 
		{
			key=e;
			// Character 27 (Escape) closes the form.
			if (e.KeyChar == 27) 
			{
				Close();
			}

		}
		protected override void OnMouseDown(MouseEventArgs e) 
		{
			int i;
			Rectangle rect;
			for(i=0;i<(int)MaxMap.Count;i++){
				// A 32x32 square from dispX-72 to dispX-40 and from dispY-8 to dispY+24, over the
				// box drawn at (dispX-64, dispY). The first marker hit becomes selectMap; a tap
				// that hits no marker keeps the old selection.
				rect=new Rectangle(map[i].dispX-64-16+8,map[i].dispY-16+8,32,32);
				if(rect.Contains(e.X, e.Y)){
					selectMap=map[i];
					break;
				}
			}
			// The page walls act as buttons only offline; a hit turns the page and reloads it from
			// files: 前へ (wall 0) to older entries, 次へ (wall 1) to newer, page 1 the newest.
			if(!netFlag){
				for(int j=0;j<objCount;j++){
					rect=new Rectangle(wall[j].dispX-64-16+8,wall[j].dispY-16+8,32,32);
					if(rect.Contains(e.X, e.Y)){
						// The page is clamped to 1..totalPage: page 3 of 3 on 前へ gives min(3,4) =
						// 3, and page 1 on 次へ gives max(1,0) = 1.
						page=Math.Max(1,Math.Min(totalPage,page+(j==0?1:-1)));
						ReadDiary();
						break;
					}
				}
			}
			// The same press also starts steering in Render until the pen is lifted.
			mouse=e;
		}
		protected override void OnMouseMove(MouseEventArgs e) 
		{
			// A pen moves only while it touches the screen; a mouse also moves with no button down.
			if(e.Button!=MouseButtons.None){
				mouse=e;
			}
		}
		protected override void OnMouseUp(MouseEventArgs e) 
		{
			// Lifting the pen ends the steering.
			mouse=null;
		}		

		protected override void OnResize(EventArgs e) 
		{
			// Any orientation but the default closes the gallery, with a note that it can't be
			// used rotated.
			if (ScreenOrientation.Angle0 != SystemSettings.ScreenOrientation) 
			{
				this.orientationChanged = true;
				this.Created=false;
				Close();
				this.Dispose();
				MessageBox.Show("ギャラリーは回転時は使用できません","ギャラリー");
			}

		}
		/// <summary>
		/// Returns false only after a rotation, when reading the screen orientation throws;
		/// otherwise true.
		/// </summary>
		private bool CheckOrientation() 
		{
			if ( this.orientationChanged ) 
			{
				try 
				{
					ScreenOrientation so = SystemSettings.ScreenOrientation;
				} 
				catch (Exception exception) 
				{
					return false;
				}
			}

			return true;
		}
		/// <summary>
		/// Angle in degrees, within [0,360), of the direction from (x1,y1) to (x2,y2), taking dy as
		/// y1-y2. E.g. (0,10) to (0,0) gives atan 0, then -180+360 = 180, and (0,0) to (0,10) gives
		/// 0-180+180 = 0. A zero dy becomes 0.001 to avoid dividing by zero, so a point straight to
		/// the right gives about 270.
		/// </summary>
		private float GetArrow(float x1,float y1,float x2,float y2){
			float dx,dy,_z;
			bool high=false;
			dx=x2-x1;
			dy=y1-y2;
			if(dy<0){
				high=true;
			}
			if(dy==0){
				dy=(float)0.001;
			}
			_z=(float)(System.Math.Atan(dx/dy)*180/System.Math.PI-180);
			if(high){
				_z+=180;
			}
			if(_z>=360){
				_z-=360;
			}
			if(_z<0){
				_z+=360;
			}
			return _z;
		}
		#region Windows Form Designer generated code
		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			this.mainMenu = new System.Windows.Forms.MainMenu();
			this.menuItemView = new System.Windows.Forms.MenuItem();
			this.menuItemClose = new System.Windows.Forms.MenuItem();
			this.SuspendLayout();
			// 
			// mainMenu
			// 
			this.mainMenu.MenuItems.Add(this.menuItemView);
			this.mainMenu.MenuItems.Add(this.menuItemClose);
			// 
			// menuItemView
			// 
			this.menuItemView.Text = "詳細表示";
			this.menuItemView.Click += new System.EventHandler(this.menuItemView_Click);
			// 
			// menuItemClose
			// 
			this.menuItemClose.Text = "閉じる";
			this.menuItemClose.Click += new System.EventHandler(this.menuItemClose_Click);
			// 
			// Meshes
			// 
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Inherit;
			this.ClientSize = new System.Drawing.Size(638, 455);
			this.Menu = this.mainMenu;
			this.Name = "Meshes";
			this.Text = "ギャラリー";
			this.WindowState = System.Windows.Forms.FormWindowState.Maximized;
			this.Activated += new System.EventHandler(this.Meshes_Activated);
			this.ResumeLayout(false);

		}
		#endregion

		private void menuItemClose_Click(object sender, System.EventArgs e)
		{
			// Leaves Created false as the form closes.
			Created=false;
			Close();
		}

		private void menuItemView_Click(object sender, System.EventArgs e)
		{
			ItemView();
		}	
		/// <summary>
		/// 詳細表示選択
		/// </summary>
		private void ItemView(){
			// With no selection it asks the user to tap a box first. Net mode hands every marker
			// and the selection to FormNetView; offline, the shared Form3.form1 is opened on the
			// selected Date, both as modal dialogs.
			if(selectMap==null){
				MessageBox.Show("表示する日記を選択してください\n(□をクリック)","詳細表示");
			}else{
				if(netFlag){
					Cursor.Current=Cursors.WaitCursor;
					//ギャラリー(ネット)から詳細表示
					FormNetView fnv=new FormNetView();
					fnv.SetMap(map,selectMap);
					Cursor.Current=Cursors.Default;
					fnv.ShowDialog();
				}else{
					Cursor.Current=Cursors.WaitCursor;
					//ギャラリー(オフライン)から詳細表示
					Cursor.Current=Cursors.Default;
					Form3.form1.SetDate(selectMap.Date);
					Form3.form1.ShowDialog();
				}
			}
		}

		private void Meshes_Activated(object sender, System.EventArgs e)
		{
			// Offline, the current page is reread from files each time the form becomes active
			// again, e.g. after ItemView's dialog closes; it is skipped before the scene exists
			// and in net mode.
			if(map==null || netFlag){
				return;
			}
			ReadDiary();
		}
	}
	/// <summary>
	/// X and Y are the markers per side row and Count is the slot total; the layout in
	/// OnResetDevice needs 4+2X+2Y to equal Count.
	/// </summary>
	enum MaxMap{
		X=4,Y=4,Count=20
	}

}
