// Stand-in for the phone's Microsoft.WindowsMobile.DirectX: the vector and matrix math that Meshes
// uses, with Direct3D's row-vector conventions (v * world * view * projection), done by System.Numerics.
using System;
using System.IO;
using System.Numerics;
using Microsoft.WindowsMobile.DirectX.Direct3D;

namespace Microsoft.WindowsMobile.DirectX
{
    public struct Vector2
    {
        public float X, Y;

        public Vector2(float x, float y) { X = x; Y = y; }
    }

    public struct Vector3
    {
        public float X, Y, Z;

        public Vector3(float x, float y, float z) { X = x; Y = y; Z = z; }

        public void Add(Vector3 v) { this = this + v; }

        public void Subtract(Vector3 v) { this = this - v; }

        public static Vector3 operator +(Vector3 a, Vector3 b) { return new Vector3(a.X + b.X, a.Y + b.Y, a.Z + b.Z); }

        public static Vector3 operator -(Vector3 a, Vector3 b) { return new Vector3(a.X - b.X, a.Y - b.Y, a.Z - b.Z); }

        public static Vector3 Normalize(Vector3 v) { return From(System.Numerics.Vector3.Normalize(v.Numerics)); }

        /// <summary>World space to the viewport: x and y in pixels from its corner, z between MinZ and MaxZ.</summary>
        public static Vector3 Project(Vector3 v, Viewport vp, Matrix projection, Matrix view, Matrix world)
        {
            Vector4 p = Vector4.Transform(new Vector4(v.Numerics, 1), world.M * view.M * projection.M);
            p /= p.W;
            return new Vector3(vp.X + (1 + p.X) * vp.Width / 2, vp.Y + (1 - p.Y) * vp.Height / 2,
                vp.MinZ + p.Z * (vp.MaxZ - vp.MinZ));
        }

        /// <summary>The inverse of Project.</summary>
        public static Vector3 Unproject(Vector3 v, Viewport vp, Matrix projection, Matrix view, Matrix world)
        {
            Matrix4x4 inverse;
            Matrix4x4.Invert(world.M * view.M * projection.M, out inverse);
            Vector4 p = Vector4.Transform(new Vector4((v.X - vp.X) * 2 / vp.Width - 1, 1 - (v.Y - vp.Y) * 2 / vp.Height,
                (v.Z - vp.MinZ) / (vp.MaxZ - vp.MinZ), 1), inverse);
            return From(new System.Numerics.Vector3(p.X, p.Y, p.Z) / p.W);
        }

        public void Unproject(Viewport vp, Matrix projection, Matrix view, Matrix world)
        {
            this = Unproject(this, vp, projection, view, world);
        }

        internal System.Numerics.Vector3 Numerics { get { return new System.Numerics.Vector3(X, Y, Z); } }

        internal static Vector3 From(System.Numerics.Vector3 v) { return new Vector3(v.X, v.Y, v.Z); }
    }

    public struct Matrix
    {
        /// <summary>
        /// The entries live in an internal Matrix4x4. Unlike the library's Matrix, this stub has no
        /// public M11 to M44 fields.
        /// </summary>
        internal Matrix4x4 M;

        Matrix(Matrix4x4 m) { M = m; }

        public static Matrix Identity { get { return new Matrix(Matrix4x4.Identity); } }

        public static Matrix Scaling(Vector3 v) { return new Matrix(Matrix4x4.CreateScale(v.Numerics)); }

        public static Matrix RotationY(float angle) { return new Matrix(Matrix4x4.CreateRotationY(angle)); }

        public static Matrix Translation(Vector3 v) { return new Matrix(Matrix4x4.CreateTranslation(v.Numerics)); }

        public static Matrix operator *(Matrix a, Matrix b) { return new Matrix(a.M * b.M); }

        public static Matrix LookAtRH(Vector3 eye, Vector3 at, Vector3 up)
        {
            return new Matrix(Matrix4x4.CreateLookAt(eye.Numerics, at.Numerics, up.Numerics));
        }

        public static Matrix PerspectiveFovRH(float fieldOfViewY, float aspect, float near, float far)
        {
            return new Matrix(Matrix4x4.CreatePerspectiveFieldOfView(fieldOfViewY, aspect, near, far));
        }

        /// <summary>Left-handed: the camera looks down its +z axis.</summary>
        public static Matrix LookAtLH(Vector3 eye, Vector3 at, Vector3 up)
        {
            System.Numerics.Vector3 z = System.Numerics.Vector3.Normalize(at.Numerics - eye.Numerics);
            System.Numerics.Vector3 x = System.Numerics.Vector3.Normalize(System.Numerics.Vector3.Cross(up.Numerics, z));
            System.Numerics.Vector3 y = System.Numerics.Vector3.Cross(z, x);
            System.Numerics.Vector3 e = eye.Numerics;
            return new Matrix(new Matrix4x4(x.X, y.X, z.X, 0, x.Y, y.Y, z.Y, 0, x.Z, y.Z, z.Z, 0,
                -System.Numerics.Vector3.Dot(x, e), -System.Numerics.Vector3.Dot(y, e), -System.Numerics.Vector3.Dot(z, e), 1));
        }

        /// <summary>Left-handed: depth runs from 0 at near to 1 at far.</summary>
        public static Matrix PerspectiveFovLH(float fieldOfViewY, float aspect, float near, float far)
        {
            float h = 1 / (float)Math.Tan(fieldOfViewY / 2);
            return new Matrix(new Matrix4x4(h / aspect, 0, 0, 0, 0, h, 0, 0, 0, 0, far / (far - near), 1,
                0, 0, -near * far / (far - near), 0));
        }
    }

    /// <summary>The bytes of a locked vertex buffer.</summary>
    public class GraphicsStream : MemoryStream
    {
        public GraphicsStream(byte[] data) : base(data, false) { }
    }
}
