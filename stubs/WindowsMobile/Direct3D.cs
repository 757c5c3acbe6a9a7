// Stand-in for the phone's Microsoft.WindowsMobile.DirectX.Direct3D: a plain renderer for Meshes.
// The device draws into a picture the size of its window and Present puts that on the window;
// sprites and text are drawn with System.Drawing, meshes are not drawn. What the program reads
// back (viewport, transforms, bounding boxes, ray tests, decoded textures) is computed for real.
using System;
using System.Drawing;
using System.IO;
using System.Windows.Forms;

namespace Microsoft.WindowsMobile.DirectX.Direct3D
{
    public enum DeviceType { Default }
    public enum CreateFlags { None }
    public enum SwapEffect { Discard }
    public enum DepthFormat { D16, D24X8 }
    [Flags] public enum ClearFlags { Target = 1, ZBuffer = 2 }
    public enum TransformType { World, View, Projection }
    [Flags] public enum SpriteFlags { AlphaBlend = 1, SortTexture = 2 }
    public enum DrawTextFormat { NoClip }
    public enum CharacterSet { Default }
    public enum Precision { Default }
    public enum PitchAndFamily { DefaultPitch }
    public enum FontQuality { Default }
    public enum FontWeight { Normal = 400, Bold = 700 }
    public enum Format { A8R8G8B8 }
    public enum Pool { Managed }
    public enum Filter { None }
    public enum LockFlags { ReadOnly }
    [Flags] public enum MeshFlags { Managed = 1, Use32Bit = 2 }
    /// <summary>The only vertex layout here: a position of three floats.</summary>
    public enum VertexFormats { Position = 2 }

    public class PresentParameters
    {
        public bool Windowed;
        public SwapEffect SwapEffect;
        public bool EnableAutoDepthStencil;
        public DepthFormat AutoDepthStencilFormat;
    }

    public struct Viewport
    {
        public int X, Y, Width, Height;
        public float MinZ, MaxZ;
    }

    public struct Material
    {
        public Color Ambient, Diffuse;
    }

    public class RenderStates
    {
        public Color Ambient;
        public bool TexturePerspective;
    }

    public class Transforms
    {
        public Matrix View = Matrix.Identity, Projection = Matrix.Identity, World = Matrix.Identity;
    }

    public class Device
    {
        readonly Control window;
        Bitmap picture;
        internal Graphics Canvas;

        public event EventHandler DeviceReset;
        public readonly RenderStates RenderState = new RenderStates();
        public readonly Transforms Transform = new Transforms();
        public Material Material;

        public Device(int adapter, DeviceType type, Control window, CreateFlags flags, PresentParameters parameters)
        {
            this.window = window;
            BeginScene();
        }

        /// <summary>The window's client area as it is now.</summary>
        public Viewport Viewport
        {
            get
            {
                Viewport vp = new Viewport();
                vp.Width = window.ClientSize.Width;
                vp.Height = window.ClientSize.Height;
                vp.MaxZ = 1;
                return vp;
            }
        }

        public void SetTransform(TransformType type, Matrix m)
        {
            if (type == TransformType.World) Transform.World = m;
            else if (type == TransformType.View) Transform.View = m;
            else Transform.Projection = m;
        }

        /// <summary>
        /// The texture is ignored here; Direct3D binds it to the stage for the draws that follow.
        /// </summary>
        public void SetTexture(int stage, Texture texture) { }

        public void Clear(ClearFlags flags, Color color, float z, int stencil)
        {
            // Only the colour target is cleared. The ZBuffer flag, z and stencil are ignored,
            // whereas Direct3D also clears the depth buffer when that flag is set.
            if ((flags & ClearFlags.Target) != 0) Canvas.Clear(color);
        }

        /// <summary>Keeps the picture the size of the window.</summary>
        public void BeginScene()
        {
            // Unlike Direct3D, which keeps the back buffer size until Reset, this stub remakes the
            // drawing surface whenever the window size has changed.
            Size size = new Size(Math.Max(1, window.ClientSize.Width), Math.Max(1, window.ClientSize.Height));
            if (picture != null && picture.Size == size) return;
            if (picture != null) { Canvas.Dispose(); picture.Dispose(); }
            picture = new Bitmap(size.Width, size.Height);
            Canvas = Graphics.FromImage(picture);
        }

        public void EndScene() { }

        public void Present()
        {
            using (Graphics g = window.CreateGraphics()) g.DrawImageUnscaled(picture, 0, 0);
        }

        /// <summary>
        /// This always reports a usable device, whereas Direct3D reports a lost device here.
        /// </summary>
        public bool CheckCooperativeLevel(out int result)
        {
            result = 0;
            return true;
        }

        public void Reset(PresentParameters parameters)
        {
            // Only the event is raised and the parameters are ignored. Direct3D also rebuilds its
            // buffers and returns render states to their defaults on Reset.
            if (DeviceReset != null) DeviceReset(this, EventArgs.Empty);
        }
    }

    public class Texture : IDisposable
    {
        internal readonly Bitmap Picture;

        internal Texture(Bitmap picture) { Picture = picture; }

        public void Dispose() { Picture.Dispose(); }
    }

    public static class TextureLoader
    {
        /// <summary>Decodes the picture; a missing or unreadable file throws.</summary>
        public static Texture FromFile(Device device, string file)
        {
            return FromStream(device, new MemoryStream(File.ReadAllBytes(file)));
        }

        public static Texture FromFile(Device device, string file, int width, int height, int mipLevels, int usage,
            Format format, Pool pool, Filter filter, Filter mipFilter, int colorKey)
        {
            // Size, mip levels, format, filters and colorKey are ignored here. D3DX would scale
            // the picture and make colorKey pixels transparent.
            return FromFile(device, file);
        }

        public static Texture FromStream(Device device, Stream stream)
        {
            MemoryStream copy = new MemoryStream();
            stream.CopyTo(copy);
            return new Texture(new Bitmap(copy));
        }
    }

    public class Sprite
    {
        readonly Device device;

        public Sprite(Device device) { this.device = device; }

        public void Begin(SpriteFlags flags) { }

        public void Draw(Texture texture, Rectangle source, Vector3 center, Vector3 position, Color color)
        {
            // The source rectangle, center and color are ignored. The Direct3D sprite draws only
            // the source part, offset by center and tinted by color.
            device.Canvas.DrawImage(texture.Picture, position.X, position.Y, texture.Picture.Width, texture.Picture.Height);
        }

        public void End() { }
    }

    public struct FontDescription
    {
        public CharacterSet CharSet;
        public string FaceName;
        public int Height;
        public Precision OutputPrecision;
        public PitchAndFamily PitchAndFamily;
        public FontQuality Quality;
        public FontWeight Weight;
        public int Width;
    }

    public class Font
    {
        readonly Device device;
        readonly System.Drawing.Font face;

        public Font(Device device, FontDescription description)
        {
            this.device = device;
            face = new System.Drawing.Font(description.FaceName, description.Height,
                description.Weight >= FontWeight.Bold ? FontStyle.Bold : FontStyle.Regular, GraphicsUnit.Pixel);
        }

        public void DrawText(Sprite sprite, string text, Rectangle rect, DrawTextFormat format, Color color)
        {
            using (SolidBrush brush = new SolidBrush(color)) device.Canvas.DrawString(text, face, brush, rect.X, rect.Y);
        }
    }

    public struct VertexBufferDescription
    {
        public VertexFormats VertexFormat;
    }

    public class VertexBuffer
    {
        readonly byte[] data;
        public readonly VertexBufferDescription Description;

        internal VertexBuffer(byte[] data)
        {
            this.data = data;
            Description.VertexFormat = VertexFormats.Position;
        }

        public GraphicsStream Lock(int offset, int size, LockFlags flags) { return new GraphicsStream(data); }

        public void Unlock() { }
    }

    public class Mesh
    {
        public readonly VertexBuffer VertexBuffer;
        public readonly int NumberVertices;

        internal Mesh(Vector3[] positions)
        {
            NumberVertices = positions.Length;
            MemoryStream data = new MemoryStream();
            BinaryWriter writer = new BinaryWriter(data);
            foreach (Vector3 p in positions)
            {
                writer.Write(p.X);
                writer.Write(p.Y);
                writer.Write(p.Z);
            }
            VertexBuffer = new VertexBuffer(data.ToArray());
        }

        /// <summary>A box centred on the origin; its vertex buffer holds the eight corners.</summary>
        public static Mesh Box(Device device, float width, float height, float depth)
        {
            Vector3[] corners = new Vector3[8];
            for (int i = 0; i < 8; i++)
            {
                corners[i] = new Vector3((i & 1) == 0 ? -width / 2 : width / 2, (i & 2) == 0 ? -height / 2 : height / 2,
                    (i & 4) == 0 ? -depth / 2 : depth / 2);
            }
            return new Mesh(corners);
        }

        /// <summary>
        /// Draws nothing, whereas Direct3D draws the faces of this attribute subset.
        /// </summary>
        public void DrawSubset(int attribute) { }

        public void Dispose() { }
    }

    public static class MeshLoader
    {
        /// <summary>
        /// Reads no mesh format: the mesh has no vertices, one material and no texture file. The
        /// stream must be there (it is null when the mesh was not embedded).
        /// </summary>
        public static Mesh LoadMesh(Device device, Stream stream, MeshFlags flags, out Material[] materials,
            out string[] textureFileNames)
        {
            if (stream == null) throw new ArgumentNullException("stream");
            materials = new Material[1];
            textureFileNames = new string[1];
            return new Mesh(new Vector3[0]);
        }
    }

    public static class Geometry
    {
        public static void ComputeBoundingBox(GraphicsStream stream, int numberVertices, VertexFormats format,
            ref Vector3 min, ref Vector3 max)
        {
            BinaryReader reader = new BinaryReader(stream);
            min = new Vector3(float.MaxValue, float.MaxValue, float.MaxValue);
            max = new Vector3(float.MinValue, float.MinValue, float.MinValue);
            for (int i = 0; i < numberVertices; i++)
            {
                float x = reader.ReadSingle(), y = reader.ReadSingle(), z = reader.ReadSingle();
                min = new Vector3(Math.Min(min.X, x), Math.Min(min.Y, y), Math.Min(min.Z, z));
                max = new Vector3(Math.Max(max.X, x), Math.Max(max.Y, y), Math.Max(max.Z, z));
            }
        }

        /// <summary>Whether the ray from position along direction meets the box (slab test).</summary>
        public static bool BoxBoundProbe(Vector3 min, Vector3 max, Vector3 position, Vector3 direction)
        {
            float[] lo = { min.X, min.Y, min.Z }, hi = { max.X, max.Y, max.Z };
            float[] p = { position.X, position.Y, position.Z }, d = { direction.X, direction.Y, direction.Z };
            float near = 0, far = float.MaxValue;
            for (int i = 0; i < 3; i++)
            {
                if (d[i] == 0)
                {
                    if (p[i] < lo[i] || p[i] > hi[i]) return false;
                    continue;
                }
                float t1 = (lo[i] - p[i]) / d[i], t2 = (hi[i] - p[i]) / d[i];
                near = Math.Max(near, Math.Min(t1, t2));
                far = Math.Min(far, Math.Max(t1, t2));
            }
            return near <= far;
        }
    }
}
