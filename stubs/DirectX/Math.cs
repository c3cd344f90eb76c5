// Stand-in for Managed DirectX 1.1 math types (Microsoft.DirectX: Vector2/3/4, Matrix, Plane), written from the
// callers in this project. Computes for real with D3DX semantics: row vectors, left-handed, Multiply(A,B) = A*B.
using System;
using System.Runtime.InteropServices;

namespace Microsoft.DirectX
{
	public struct Vector2
	{
		public float X, Y;
		public Vector2(float x, float y) { X = x; Y = y; }
	}

	/// <summary>Exactly three floats (12 bytes): network messages count it with sizeof.</summary>
	[StructLayout(LayoutKind.Sequential)]
	public struct Vector3
	{
		public float X, Y, Z;
		public Vector3(float x, float y, float z) { X = x; Y = y; Z = z; }

		public float LengthSq() { return X * X + Y * Y + Z * Z; }
		public float Length() { return (float)Math.Sqrt(LengthSq()); }
		// Instance forms change this vector in place.
		public void Add(Vector3 v) { this = this + v; }
		public void Subtract(Vector3 v) { this = this - v; }
		public void Scale(float s) { this = Scale(this, s); }
		public void Normalize() { this = Normalize(this); }

		public static Vector3 Add(Vector3 a, Vector3 b) { return a + b; }
		public static Vector3 Subtract(Vector3 a, Vector3 b) { return a - b; }
		public static Vector3 Scale(Vector3 v, float s) { return new Vector3(v.X * s, v.Y * s, v.Z * s); }
		public static float Dot(Vector3 a, Vector3 b) { return a.X * b.X + a.Y * b.Y + a.Z * b.Z; }
		public static Vector3 Cross(Vector3 a, Vector3 b)
		{
			return new Vector3(a.Y * b.Z - a.Z * b.Y, a.Z * b.X - a.X * b.Z, a.X * b.Y - a.Y * b.X);
		}
		/// <summary>Unit vector; a zero vector stays zero.</summary>
		public static Vector3 Normalize(Vector3 v)
		{
			float len = v.Length();
			return len == 0f ? new Vector3() : new Vector3(v.X / len, v.Y / len, v.Z / len);
		}
		/// <summary>(x,y,z,1)*m, divided by the resulting w.</summary>
		public static Vector3 TransformCoordinate(Vector3 v, Matrix m)
		{
			float w = v.X * m.M14 + v.Y * m.M24 + v.Z * m.M34 + m.M44;
			return new Vector3((v.X * m.M11 + v.Y * m.M21 + v.Z * m.M31 + m.M41) / w,
				(v.X * m.M12 + v.Y * m.M22 + v.Z * m.M32 + m.M42) / w,
				(v.X * m.M13 + v.Y * m.M23 + v.Z * m.M33 + m.M43) / w);
		}
		/// <summary>(x,y,z,0)*m.</summary>
		public static Vector3 TransformNormal(Vector3 v, Matrix m)
		{
			return new Vector3(v.X * m.M11 + v.Y * m.M21 + v.Z * m.M31,
				v.X * m.M12 + v.Y * m.M22 + v.Z * m.M32,
				v.X * m.M13 + v.Y * m.M23 + v.Z * m.M33);
		}

		public static Vector3 operator +(Vector3 a, Vector3 b) { return new Vector3(a.X + b.X, a.Y + b.Y, a.Z + b.Z); }
		public static Vector3 operator -(Vector3 a, Vector3 b) { return new Vector3(a.X - b.X, a.Y - b.Y, a.Z - b.Z); }
		public static Vector3 operator *(Vector3 v, float s) { return Scale(v, s); }
		public static bool operator ==(Vector3 a, Vector3 b) { return a.X == b.X && a.Y == b.Y && a.Z == b.Z; }
		public static bool operator !=(Vector3 a, Vector3 b) { return !(a == b); }
		public override bool Equals(object o) { return o is Vector3 && this == (Vector3)o; }
		public override int GetHashCode() { return X.GetHashCode() ^ Y.GetHashCode() ^ Z.GetHashCode(); }
	}

	/// <summary>Public fields X, Y, Z, W only: XML-serialised in the game settings.</summary>
	public struct Vector4
	{
		public float X, Y, Z, W;
		public Vector4(float x, float y, float z, float w) { X = x; Y = y; Z = z; W = w; }
		public static Vector4 Scale(Vector4 v, float s) { return new Vector4(v.X * s, v.Y * s, v.Z * s, v.W * s); }
	}

	public struct Matrix
	{
		public float M11, M12, M13, M14, M21, M22, M23, M24, M31, M32, M33, M34, M41, M42, M43, M44;

		public static Matrix Identity
		{
			get { Matrix m = new Matrix(); m.M11 = m.M22 = m.M33 = m.M44 = 1f; return m; }
		}

		public static Matrix Multiply(Matrix a, Matrix b)
		{
			Matrix r;
			r.M11 = a.M11 * b.M11 + a.M12 * b.M21 + a.M13 * b.M31 + a.M14 * b.M41;
			r.M12 = a.M11 * b.M12 + a.M12 * b.M22 + a.M13 * b.M32 + a.M14 * b.M42;
			r.M13 = a.M11 * b.M13 + a.M12 * b.M23 + a.M13 * b.M33 + a.M14 * b.M43;
			r.M14 = a.M11 * b.M14 + a.M12 * b.M24 + a.M13 * b.M34 + a.M14 * b.M44;
			r.M21 = a.M21 * b.M11 + a.M22 * b.M21 + a.M23 * b.M31 + a.M24 * b.M41;
			r.M22 = a.M21 * b.M12 + a.M22 * b.M22 + a.M23 * b.M32 + a.M24 * b.M42;
			r.M23 = a.M21 * b.M13 + a.M22 * b.M23 + a.M23 * b.M33 + a.M24 * b.M43;
			r.M24 = a.M21 * b.M14 + a.M22 * b.M24 + a.M23 * b.M34 + a.M24 * b.M44;
			r.M31 = a.M31 * b.M11 + a.M32 * b.M21 + a.M33 * b.M31 + a.M34 * b.M41;
			r.M32 = a.M31 * b.M12 + a.M32 * b.M22 + a.M33 * b.M32 + a.M34 * b.M42;
			r.M33 = a.M31 * b.M13 + a.M32 * b.M23 + a.M33 * b.M33 + a.M34 * b.M43;
			r.M34 = a.M31 * b.M14 + a.M32 * b.M24 + a.M33 * b.M34 + a.M34 * b.M44;
			r.M41 = a.M41 * b.M11 + a.M42 * b.M21 + a.M43 * b.M31 + a.M44 * b.M41;
			r.M42 = a.M41 * b.M12 + a.M42 * b.M22 + a.M43 * b.M32 + a.M44 * b.M42;
			r.M43 = a.M41 * b.M13 + a.M42 * b.M23 + a.M43 * b.M33 + a.M44 * b.M43;
			r.M44 = a.M41 * b.M14 + a.M42 * b.M24 + a.M43 * b.M34 + a.M44 * b.M44;
			return r;
		}

		/// <summary>Full 4x4 inverse (adjugate over determinant).</summary>
		public static Matrix Invert(Matrix m)
		{
			// 2x2 minors of the top two rows (s) and the bottom two rows (c).
			float s0 = m.M11 * m.M22 - m.M21 * m.M12, s1 = m.M11 * m.M23 - m.M21 * m.M13, s2 = m.M11 * m.M24 - m.M21 * m.M14;
			float s3 = m.M12 * m.M23 - m.M22 * m.M13, s4 = m.M12 * m.M24 - m.M22 * m.M14, s5 = m.M13 * m.M24 - m.M23 * m.M14;
			float c5 = m.M33 * m.M44 - m.M43 * m.M34, c4 = m.M32 * m.M44 - m.M42 * m.M34, c3 = m.M32 * m.M43 - m.M42 * m.M33;
			float c2 = m.M31 * m.M44 - m.M41 * m.M34, c1 = m.M31 * m.M43 - m.M41 * m.M33, c0 = m.M31 * m.M42 - m.M41 * m.M32;
			float inv = 1f / (s0 * c5 - s1 * c4 + s2 * c3 + s3 * c2 - s4 * c1 + s5 * c0);
			Matrix r;
			r.M11 = (m.M22 * c5 - m.M23 * c4 + m.M24 * c3) * inv;
			r.M12 = (-m.M12 * c5 + m.M13 * c4 - m.M14 * c3) * inv;
			r.M13 = (m.M42 * s5 - m.M43 * s4 + m.M44 * s3) * inv;
			r.M14 = (-m.M32 * s5 + m.M33 * s4 - m.M34 * s3) * inv;
			r.M21 = (-m.M21 * c5 + m.M23 * c2 - m.M24 * c1) * inv;
			r.M22 = (m.M11 * c5 - m.M13 * c2 + m.M14 * c1) * inv;
			r.M23 = (-m.M41 * s5 + m.M43 * s2 - m.M44 * s1) * inv;
			r.M24 = (m.M31 * s5 - m.M33 * s2 + m.M34 * s1) * inv;
			r.M31 = (m.M21 * c4 - m.M22 * c2 + m.M24 * c0) * inv;
			r.M32 = (-m.M11 * c4 + m.M12 * c2 - m.M14 * c0) * inv;
			r.M33 = (m.M41 * s4 - m.M42 * s2 + m.M44 * s0) * inv;
			r.M34 = (-m.M31 * s4 + m.M32 * s2 - m.M34 * s0) * inv;
			r.M41 = (-m.M21 * c3 + m.M22 * c1 - m.M23 * c0) * inv;
			r.M42 = (m.M11 * c3 - m.M12 * c1 + m.M13 * c0) * inv;
			r.M43 = (-m.M41 * s3 + m.M42 * s1 - m.M43 * s0) * inv;
			r.M44 = (m.M31 * s3 - m.M32 * s1 + m.M33 * s0) * inv;
			return r;
		}

		public static Matrix Translation(Vector3 v) { return Translation(v.X, v.Y, v.Z); }
		public static Matrix Translation(float x, float y, float z)
		{
			Matrix m = Identity; m.M41 = x; m.M42 = y; m.M43 = z; return m;
		}
		public static Matrix RotationX(float a)
		{
			float c = (float)Math.Cos(a), s = (float)Math.Sin(a);
			Matrix m = Identity; m.M22 = c; m.M23 = s; m.M32 = -s; m.M33 = c; return m;
		}
		public static Matrix RotationY(float a)
		{
			float c = (float)Math.Cos(a), s = (float)Math.Sin(a);
			Matrix m = Identity; m.M11 = c; m.M13 = -s; m.M31 = s; m.M33 = c; return m;
		}
		public static Matrix RotationZ(float a)
		{
			float c = (float)Math.Cos(a), s = (float)Math.Sin(a);
			Matrix m = Identity; m.M11 = c; m.M12 = s; m.M21 = -s; m.M22 = c; return m;
		}
		/// <summary>Rotation by angle a about the axis v (normalised here).</summary>
		public static Matrix RotationAxis(Vector3 v, float a)
		{
			v = Vector3.Normalize(v);
			float c = (float)Math.Cos(a), s = (float)Math.Sin(a), t = 1f - c;
			Matrix m = Identity;
			m.M11 = t * v.X * v.X + c; m.M12 = t * v.X * v.Y + s * v.Z; m.M13 = t * v.X * v.Z - s * v.Y;
			m.M21 = t * v.X * v.Y - s * v.Z; m.M22 = t * v.Y * v.Y + c; m.M23 = t * v.Y * v.Z + s * v.X;
			m.M31 = t * v.X * v.Z + s * v.Y; m.M32 = t * v.Y * v.Z - s * v.X; m.M33 = t * v.Z * v.Z + c;
			return m;
		}
		/// <summary>Roll about Z, then pitch about X, then yaw about Y.</summary>
		public static Matrix RotationYawPitchRoll(float yaw, float pitch, float roll)
		{
			return Multiply(Multiply(RotationZ(roll), RotationX(pitch)), RotationY(yaw));
		}

		/// <summary>Left-handed view matrix.</summary>
		public static Matrix LookAtLH(Vector3 eye, Vector3 at, Vector3 up)
		{
			Vector3 z = Vector3.Normalize(at - eye);
			Vector3 x = Vector3.Normalize(Vector3.Cross(up, z));
			Vector3 y = Vector3.Cross(z, x);
			Matrix m = Identity;
			m.M11 = x.X; m.M12 = y.X; m.M13 = z.X;
			m.M21 = x.Y; m.M22 = y.Y; m.M23 = z.Y;
			m.M31 = x.Z; m.M32 = y.Z; m.M33 = z.Z;
			m.M41 = -Vector3.Dot(x, eye); m.M42 = -Vector3.Dot(y, eye); m.M43 = -Vector3.Dot(z, eye);
			return m;
		}
		/// <summary>Left-handed perspective projection; fov is the vertical field of view.</summary>
		public static Matrix PerspectiveFovLH(float fov, float aspect, float zn, float zf)
		{
			float ys = 1f / (float)Math.Tan(fov / 2f);
			Matrix m = new Matrix();
			m.M11 = ys / aspect; m.M22 = ys; m.M33 = zf / (zf - zn); m.M34 = 1f; m.M43 = -zn * zf / (zf - zn);
			return m;
		}
	}

	/// <summary>Plane A*x + B*y + C*z + D = 0.</summary>
	public struct Plane
	{
		public float A, B, C, D;
		public Plane(float a, float b, float c, float d) { A = a; B = b; C = c; D = d; }

		public static float DotNormal(Plane p, Vector3 v) { return p.A * v.X + p.B * v.Y + p.C * v.Z; }

		/// <summary>Normal = normalised (b-a) x (c-a), the plane passing through a.</summary>
		public static Plane FromPoints(Vector3 a, Vector3 b, Vector3 c)
		{
			Vector3 n = Vector3.Normalize(Vector3.Cross(b - a, c - a));
			return new Plane(n.X, n.Y, n.Z, -Vector3.Dot(n, a));
		}

		/// <summary>
		/// Where the infinite line through a and b meets the plane. A line parallel to the plane has no
		/// such point: the result is then a point far off on every axis, outside any finite face.
		/// </summary>
		public static Vector3 IntersectLine(Plane p, Vector3 a, Vector3 b)
		{
			Vector3 d = b - a;
			float den = DotNormal(p, d);
			if (den == 0f)
				return new Vector3(1e30f, 1e30f, 1e30f);
			return a - Vector3.Scale(d, (p.D + DotNormal(p, a)) / den);
		}
	}
}
