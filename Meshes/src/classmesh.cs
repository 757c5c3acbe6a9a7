/*
 * Defines placed map objects and walls, each with its own position, size, rotation and optional
 * texture, plus a first-person camera position kept inside a square area. ClassMap and ClassWall
 * work the same way: SetMdl must supply a ClassMdl before Render, GetDisp or ClickCheck are
 * called. Render pushes the object's Size, Rotate, Point and texture onto that model before
 * drawing, so one model can draw several objects. GetDisp caches the model's 2D result, which
 * dispX and dispY read back as integers.
 */
using System.Windows.Forms;


using Microsoft.WindowsMobile.DirectX;
using Microsoft.WindowsMobile.DirectX.Direct3D;

using System.Xml.Serialization;

namespace Meshes
{
    // マップに置かれているオブジェクト郡
	public class ClassMap
	{
        public float Rotate;
        public float Size;

		/// <summary>
		/// Point is a struct field, so the X, Y and Z properties change its components in place.
		/// </summary>
		public Vector3 Point;

		public int type;

		public string Date;
		public string Title;
		public string Content;
		public string Name;
		public string View;
        public string ImageFile;

        public float R;
 
 		/// <summary>
 		/// Owned by this object, and SetTexture disposes it before loading a replacement.
 		/// </summary>
 		Texture meshObjTextures;
        ClassMdl mdl;
        Vector2 disp;
        public ClassMap()
		{
			Date = "";
			Title = "";
			Content = "";
			Name = "";
			View = "";
            Point = new Vector3();
		}
        public void SetMdl(ClassMdl m)
        {
            mdl = m;
        }
        /// <summary>
        /// The transform is copied in on every call because the model may have been left set up by
        /// another object. With no texture of its own, the model keeps whatever texture slot 0
        /// already holds.
        /// </summary>
        public void Render()
        {
            mdl.Size = Size;
            mdl.Rotate = Rotate;
            mdl.Point = Point;
            if (meshObjTextures != null)
            {
                mdl.meshObjTextures[0] = meshObjTextures;
            }
            mdl.Render();
        }
        public float X
        {
            set
            {
                Point.X = value;
            }
            get
            {
                return Point.X;
            }
        }
        public float Y
        {
            set
            {
                Point.Y = value;
            }
            get
            {
                return Point.Y;
            }
        }
        public float Z
        {
            set
            {
                Point.Z = value;
            }
            get
            {
                return Point.Z;
            }
        }
        /// <summary>
        /// Must run before dispX or dispY are read; until then disp is zero.
        /// </summary>
        public void GetDisp()
        {
            disp = mdl.GetDisp();
        }
        /// <summary>
        /// The cast truncates toward zero, so 12.7 gives 12 and -0.5 gives 0.
        /// </summary>
        public int dispX
        {
            get
            {
                return (int)disp.X;
            }
        }
        public int dispY
        {
            get
            {
                return (int)disp.Y;
            }
        }
        /// <summary>
        /// cnt is not used. The old texture is disposed first, so at most one texture is held per
        /// object.
        /// </summary>
        public void SetTexture(int cnt, string fileName,Device dev)
        {
            if (meshObjTextures != null)
            {
                meshObjTextures.Dispose();
            }
            meshObjTextures = Microsoft.WindowsMobile.DirectX.Direct3D.TextureLoader.FromFile(dev, fileName);
        }
        /// <summary>
        /// Forwards the click to the model, and nothing is stored on this object.
        /// </summary>
        public void ClickCheck(int x,int y)
        {
            mdl.ClickCheck(x,y);
        }
	}

//    壁
public class ClassWall
{
    public float Rotate;
    public float Size;

    public Vector3 Point;

    public int type;

    public string Date;
    public string Title;
    public string Content;
    public string Name;
    public string ImageFile;

    public float R;

    Texture meshObjTextures;
    ClassMdl mdl;
    Vector2 disp;

    /// <summary>
    /// Same setup as ClassMap, without the View field.
    /// </summary>
    public ClassWall()
    {
        Date = "";
        Title = "";
        Content = "";
        Name = "";
        Point = new Vector3();
    }
    public void SetMdl(ClassMdl m)
    {
        mdl = m;
    }
    /// <summary>
    /// Same ordering as ClassMap.Render, and it shares the same texture slot 0 on the model.
    /// </summary>
    public void Render()
    {
        mdl.Size = Size;
        mdl.Rotate = Rotate;
        mdl.Point = Point;
        if (meshObjTextures != null)
        {
            mdl.meshObjTextures[0] = meshObjTextures;
        }
        mdl.Render();
    }
    public float X
    {
        set
        {
            Point.X = value;
        }
        get
        {
            return Point.X;
        }
    }
    public float Y
    {
        set
        {
            Point.Y = value;
        }
        get
        {
            return Point.Y;
        }
    }
    public float Z
    {
        set
        {
            Point.Z = value;
        }
        get
        {
            return Point.Z;
        }
    }
    public void GetDisp()
    {
        disp = mdl.GetDisp();
    }
    public int dispX
    {
        get
        {
            return (int)disp.X;
        }
    }
    public int dispY
    {
        get
        {
            return (int)disp.Y;
        }
    }
    /// <summary>
    /// cnt is ignored here as well, and the previous texture is disposed before the new one loads.
    /// </summary>
    public void SetTexture(int cnt, string fileName, Device dev)
    {
        if (meshObjTextures != null)
        {
            meshObjTextures.Dispose();
        }
        meshObjTextures = Microsoft.WindowsMobile.DirectX.Direct3D.TextureLoader.FromFile(dev, fileName);
    }
    public void ClickCheck(int x, int y)
    {
        mdl.ClickCheck(x, y);
    }
 }

//第1人称ｶﾒﾗの情報
    class ClassPlayer
    {
        public Vector3 Point;
        public float R;
        /// <summary>
        /// Half-width of the square the camera may occupy.
        /// </summary>
        private int mapRange;
        public ClassPlayer()
        {
            mapRange = 30;
            Point = new Vector3();
            R = 0;
        }
        /// <summary>
        /// Clamps only X and Z into [-mapRange, mapRange], leaving Y alone. For example, X=45
        /// becomes 30 and Z=-31 becomes -30. It returns false whether or not clamping happened.
        /// </summary>
        public bool CheckMap()
        {
            if (Point.X < -mapRange)
            {
                Point.X = -mapRange;
            }
            if (Point.X > +mapRange)
            {
                Point.X = +mapRange;
            }
            if (Point.Z < -mapRange)
            {
                Point.Z = -mapRange;
            }
            if (Point.Z > +mapRange)
            {
                Point.Z = +mapRange;
            }

            return false;
        }
    }
}
