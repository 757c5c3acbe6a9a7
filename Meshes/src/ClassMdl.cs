/*
 * Loads an embedded mesh and its textures through the Direct3D device, and keeps the model's
 * position, uniform scale and Y rotation. It draws the model one material subset at a time,
 * projects a point to screen coordinates and tests a screen touch against a box. LoadMdl must run
 * before SetTexture, ClickCheck or Render, because they use the mesh, material and texture arrays
 * that it fills.
 */
using System;

using Microsoft.WindowsMobile.DirectX;
using Microsoft.WindowsMobile.DirectX.Direct3D;

namespace Meshes {
	public class ClassMdl{
		Device device;
		private Mesh meshObj;
		private Material[] meshObjMaterials;
		public Texture[] meshObjTextures;
		/// <summary>
		/// Turns degrees into radians, so a Rotate of 90 becomes about 1.5708 (π/2).
		/// </summary>
		const float rad = (float)(Math.PI / 180);

		public Vector3 Point;
		public Vector3 dispPoint;
		private Vector3 size;
		public float Rotate;
		private Vector3 meshBoundingBoxMinValues;
		private Vector3 meshBoundingBoxMaxValues;

		/// <summary>
		/// Scale is always uniform: the setter writes all three axes, and the getter reads X alone.
		/// </summary>
		public float Size{
			get { return size.X; }
			set {
				size.X = value;
				size.Y = value;
				size.Z = value;
			}
		}

		public float X{
			get { return Point.X; }
			set { Point.X = value; }
		}

		public float Y{
			get { return Point.Y; }
			set { Point.Y = value; }
		}
		public float Z{
			get { return Point.Z; }
			set { Point.Z = value; }
		}

		/// <summary>
		/// コンストラクタ
		/// </summary>
		/// <param name="dev"></param>
		public ClassMdl(Device dev)
		{
			Point = new Vector3(0.0f, 0.0f, 0.0f);
			size = new Vector3(1.0f, 1.0f, 1.0f);
			device = dev;
		}

		/// <summary>
		/// テクスチャの上書き
		/// </summary>
		/// <param name="cnt"></param>
		/// <param name="fileName"></param>
		/// <param name="dev"></param>
		public void SetTexture(int cnt, string fileName, Device dev)
		{
			// cnt must index a slot made by LoadMdl. The old texture is disposed before the slot
			// is replaced.
			if (meshObjTextures[cnt] != null) {
				meshObjTextures[cnt].Dispose();
			}
			meshObjTextures[cnt] = TextureLoader.FromFile(dev, fileName);
		}

		/// <summary>
		/// Mdlファイルの読み込み
		/// </summary>
		/// <param name="fileName"></param>
		/// <param name="dev"></param>
		public void LoadMdl(string fileName, Device dev)
		{
			//マテリアルのマップ機能が正しく動作していないので
			//TextureFileNameでマテリアルを作る
			string[] TextureFileName = null;

			try{
				//初期化マテリアル
				meshObj = Mesh.Box(device,1,1,1);
				GraphicsStream stream;
				VertexBufferDescription desc = meshObj.VertexBuffer.Description;
				stream = meshObj.VertexBuffer.Lock( 0, 0, LockFlags.ReadOnly );
				Geometry.ComputeBoundingBox( stream, meshObj.NumberVertices,desc.VertexFormat, 
				  ref meshBoundingBoxMinValues, ref meshBoundingBoxMaxValues );
				// The buffer is unlocked before the box mesh is disposed and replaced.
				meshObj.VertexBuffer.Unlock(); // always unlock...
				meshObj.Dispose();

				//Createの場合
				meshObj = MeshLoader.LoadMesh(device, 
					System.Reflection.Assembly.GetExecutingAssembly().
					GetManifestResourceStream(fileName), 
					MeshFlags.Managed|MeshFlags.Use32Bit, 
					out meshObjMaterials, out TextureFileName);
				// One texture slot per material; a slot left null draws its subset untextured.
				meshObjTextures = new Texture[meshObjMaterials.Length];
				// Each material gets its ambient colour set to its diffuse colour. Textures are
				// read from embedded resources named "Meshes.Content." plus the file name.
				for (int i = 0; i < meshObjMaterials.Length; i++)
				{
					//光の当たり具合を調整
					meshObjMaterials[i].Ambient = meshObjMaterials[i].Diffuse;

					if (TextureFileName[i] != null)
					{
						meshObjTextures[i] = 
							TextureLoader.FromStream(dev, 
							System.Reflection.Assembly.GetExecutingAssembly().
							GetManifestResourceStream("Meshes.Content." + TextureFileName[i]));
					}
					else
					{
						meshObjTextures[i] = null;
					}
				}

			}catch(Exception e){
				throw e;
			}
		}

		/// <summary>
		/// 2座標からのキューブ当たり判定
		/// </summary>
		/// <param name="x"></param>
		/// <param name="y"></param>
		public void ClickCheck(int x,int y)
		{

			//タッチした座標から視線ベクトルを求める
			Vector3 tsuNear = new Vector3(x, y, 0.0f);
			Vector3 tsuFar = new Vector3(x, y, 1.0f);
			// The world matrix used here is only Translation(Point), so the ray is in model space
			// with no scale or rotation. This means the test ignores Size and Rotate.
			tsuNear.Unproject(device.Viewport, device.Transform.Projection, 
				device.Transform.View, Matrix.Translation(Point));
			tsuFar.Unproject(device.Viewport, device.Transform.Projection, 
				device.Transform.View, Matrix.Translation(Point));
			// tsuFar becomes the unnormalised direction from the near point to the far point.
			tsuFar.Subtract(tsuNear);

			if (Geometry.BoxBoundProbe(meshBoundingBoxMinValues, meshBoundingBoxMaxValues, 
				tsuNear, tsuFar)) {
				// A hit tints material 0 red. Nothing here sets it back.
				meshObjMaterials[0].Ambient = System.Drawing.Color.Red;
			}

			Matrix proj = device.Transform.Projection;
			Matrix view = device.Transform.View;
			Viewport vp = new Viewport();
			// This second test takes the device viewport's size, at the origin.
			vp.Width = device.Viewport.Width;
			vp.Height = device.Viewport.Height;
			vp.X = 0; vp.Y = 0; vp.MaxZ = 1.0f; vp.MinZ = 0.0f;

			// This is the same ray, built with static Unproject and normalised before the probe.
			Vector3 tsuNear2 = Vector3.Unproject(new Vector3(x,y, vp.MinZ),
				vp , proj, view, Matrix.Translation(Point));

			Vector3 tsuFar2 = Vector3.Unproject(new Vector3(x, y, vp.MaxZ),
				vp, proj, view, Matrix.Translation(Point));

			Vector3 tsuDir = Vector3.Normalize(tsuFar2 - tsuNear2);

			if (Geometry.BoxBoundProbe(meshBoundingBoxMinValues, meshBoundingBoxMaxValues, tsuNear2, tsuDir)) {
				meshObjMaterials[0].Ambient = System.Drawing.Color.Red;
			}
		}

		//ディスプレイにある位置の取得
		public Vector2 GetDisp()
		{
			// The world matrix is the identity, so Point plus dispPoint is projected as is. The
			// depth value is dropped.
			Vector3 Disp = Vector3.Project(this.Point + this.dispPoint, 
				device.Viewport, device.Transform.Projection, device.Transform.View,
				Matrix.Translation(new Vector3(0.0f,0.0f,0.0f)));
			return new Vector2(Disp.X, Disp.Y);
		}


		/// <summary>
		/// メッシュの描画
		/// </summary>
		public void Render()
		{
			//合成行列の設定
			Matrix world = Matrix.Identity;
			// DirectX uses row vectors, so the model is scaled, then rotated about Y, then moved.
			// Putting the translation first would make it swing around the origin.
			world *= Matrix.Scaling(size);
			world *= Matrix.RotationY(Rotate*rad);
			world *= Matrix.Translation(Point);

			device.SetTransform(TransformType.World, world);


			//それぞれのテクスチャとマテリアルで描画
			for (int i = 0; i < meshObjMaterials.Length; i++)
			{
				device.Material = meshObjMaterials[i];
				// A null slot draws that subset with no texture.
				device.SetTexture(0, meshObjTextures[i]);
				meshObj.DrawSubset(i);
			}
		}
	}
}
