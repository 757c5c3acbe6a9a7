/*
 * Draws nine unit boxes in a 3 by 3 grid with Direct3D and highlights the one the user taps. The
 * device is built in the constructor. OnDeviceReset, called then and on every device reset,
 * recreates the meshes, their positions and their bounding boxes and sets the camera. OnPaint
 * draws each box translated to its position, in red when it is the active one. OnMouseDown casts a
 * ray through the tap point into each box's own space to choose the active mesh.
 */
namespace Meshes
{
	using System;
	using System.Drawing;
	using System.Runtime.InteropServices;
	using System.Windows.Forms;
	using Microsoft.WindowsMobile.DirectX;
	using Microsoft.WindowsMobile.DirectX.Direct3D;

	/// <summary>
	/// Summary description for MeshPickingHowto.
	/// </summary>
	class MeshPickingHowto : System.Windows.Forms.Form
	{
		private const int numberOfMeshes = 9;

		private Mesh[] meshes;
		private Vector3[] meshLocations;
		private Vector3[] meshBoundingBoxMinValues;
		private Vector3[] meshBoundingBoxMaxValues;

		Mesh	 activeMesh = null;
		Device	 device = null;
		Color[]  meshColors = { Color.Green, Color.Orange, Color.Purple,
								Color.Pink, Color.Violet, Color.Blue, Color.Yellow,
								Color.Brown, Color.Aquamarine };

		public MeshPickingHowto()
		{
			// Set up the form
			this.Text = "Mesh Picking";
			this.MinimizeBox = false;
            
			// Create the D3D device
			PresentParameters presentParams = new PresentParameters();
			presentParams.Windowed = true;
			presentParams.AutoDepthStencilFormat = DepthFormat.D24X8;
			presentParams.EnableAutoDepthStencil = true;
			presentParams.SwapEffect = SwapEffect.Discard;
			device = new Device(0, DeviceType.Default, this, CreateFlags.None, 
				presentParams);
			// Registered before the first direct call, so later resets rebuild everything the same
			// way the constructor does.
			device.DeviceReset += new System.EventHandler(this.OnDeviceReset);

			OnDeviceReset(null, EventArgs.Empty);
		}
        
		private void OnDeviceReset(object sender, EventArgs e)
		{
			// Create meshes and set camera parameters
			if (meshes != null) foreach (Mesh m in meshes) m.Dispose();
			meshes = new Mesh[numberOfMeshes];
			meshLocations = new Vector3[numberOfMeshes];
			meshBoundingBoxMinValues = new Vector3[numberOfMeshes];
			meshBoundingBoxMaxValues = new Vector3[numberOfMeshes];

			// Cleared because the meshes it could point to were just disposed and replaced.
			activeMesh = null;

			for(int i=0; i < numberOfMeshes; ++i)
			{
				meshes[i] = Mesh.Box(device, 1.0f, 1.0f, 1.0f);

				// Example: i=0 gives (-2,-2,0), i=4 gives (0,0,4) and i=8 gives (2,2,8). Each box
				// also sits one unit deeper than the box before it.
				meshLocations[i] = new Vector3((i%3)*2-2, (i/3)*2-2, i);

				// Get the bounding box for this mesh
				VertexBufferDescription desc = meshes[i].VertexBuffer.Description;
				GraphicsStream stream;
				stream = meshes[i].VertexBuffer.Lock(0, 0, LockFlags.ReadOnly);
				// The box is computed from untranslated vertices, so it lies in the mesh's own
				// space. Picking moves the ray into that space instead of moving the box.
				Geometry.ComputeBoundingBox(stream, meshes[i].NumberVertices, desc.VertexFormat, 
											ref meshBoundingBoxMinValues[i], ref meshBoundingBoxMaxValues[i]);
				// Each read-only Lock above is paired with this Unlock before the mesh is used
				// again.
				meshes[i].VertexBuffer.Unlock();
			} 

			float aspectRatio = (float)ClientSize.Width / ClientSize.Height;
			device.Transform.Projection = Matrix.PerspectiveFovRH((float)Math.PI / 4.0f, aspectRatio,
																0.001f, 40.0f);
			device.Transform.View = Matrix.LookAtRH(new Vector3(0f,2f,-7f), new Vector3(0f,0f,0f),
													 new Vector3(0f,1f,0f));

			device.RenderState.Ambient = Color.White;
		}
        
		protected override void OnPaintBackground(PaintEventArgs e)
		{
			// Don't erase the background to avoid flickering
		}
        
		protected override void OnPaint(PaintEventArgs e)
		{
			Material material = new Material();

			device.BeginScene();

			// Depth is cleared to 1.0, the far value, so every box can pass the depth test in the
			// new frame.
			device.Clear(ClearFlags.Target|ClearFlags.ZBuffer, Color.Black, 1.0f, 0);

			// Draw the meshes
			for(int i=0; i < numberOfMeshes; ++i)
			{
				if(meshes[i] == activeMesh)
					material.Ambient = Color.Red;
				else
					material.Ambient = meshColors[i];

				device.Transform.World = Matrix.Translation(meshLocations[i]);
				device.Material = material;
				meshes[i].DrawSubset(0);
			}

			device.EndScene();
			device.Present();
		}
        
		protected override void OnMouseDown(MouseEventArgs e)
		{
			// Shoot a ray through the mouse coordinates
			for(int i=0; i < numberOfMeshes; i++)
			{
				// Screen depths 0 and 1 are the near and far planes, so the two points span the
				// whole visible depth under the tap.
				Vector3 v1 = new Vector3(e.X, e.Y, 0.0f);
				Vector3 v2 = new Vector3(e.X, e.Y, 1.0f);
				
				// The ray's origin and endpoint are in screen space.
				// Unproject the points to find out what they are in world space.
				v1.Unproject(device.Viewport,
								  device.Transform.Projection,
								  device.Transform.View,
								  Matrix.Translation(meshLocations[i]));
				v2.Unproject(device.Viewport,
								  device.Transform.Projection,
								  device.Transform.View,
								  Matrix.Translation(meshLocations[i]));
				
				// Calculate the ray's direction vector. In this sample, we want
				// a vector instead of an endpoint; that's what Geometry.BoxBoundProbe
				// takes instead of the ray's endpoint.
				v2.Subtract(v1);
				
				// Check for an intersection. 
				if(Geometry.BoxBoundProbe(meshBoundingBoxMinValues[i],
										  meshBoundingBoxMaxValues[i],
										  v1, v2))
				{
					// The mouse click intersects the mesh.
					activeMesh = meshes[i];
					
					// Force a repaint
					Invalidate();
					
					// The first box hit in index order wins. A tap that hits no box leaves the
					// previous selection unchanged.
					return;
				}
			}
		}

		#region Windows フォーム デザイナで生成されたコード
		/// <summary>
		/// デザイナ サポートに必要なメソッドです。このメソッドの内容を
		/// コード エディタで変更しないでください。
		/// </summary>
		private void InitializeComponent()
		{
			this.SuspendLayout();
			// 
			// MeshPickingHowto
			// 
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Inherit;
			this.ClientSize = new System.Drawing.Size(638, 455);
			this.Name = "MeshPickingHowto";
			this.ResumeLayout(false);
		}
		#endregion
	}
}
