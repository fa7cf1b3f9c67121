// Stand-in for the Visual Components host API (VisualComponents.Create3D): the pose matrix and vector the add-on uses, with the rotation arithmetic done here.
using System;

namespace VisualComponents.Create3D
{
    /// <summary>
    /// Four values; W is the quaternion's scalar part for SetQuaternion and the angle in degrees
    /// for SetAxisAngle.
    /// </summary>
    public struct Vector3
    {
        public double X { get; set; }
        public double Y { get; set; }
        public double Z { get; set; }
        public double W { get; set; }
    }

    /// <summary>
    /// A pose: the columns N, O and A are the frame's X, Y and Z axes and P is its position. A new
    /// matrix is the identity. The Set methods replace only the rotation and keep P; the Rotate
    /// methods turn the frame about its own axes and also keep P. Angles are in degrees.
    /// </summary>
    public class Matrix
    {
        public Matrix()
        {
            SetRotation(Identity());
        }

        public double Nx { get; set; }
        public double Ny { get; set; }
        public double Nz { get; set; }
        public double Ox { get; set; }
        public double Oy { get; set; }
        public double Oz { get; set; }
        public double Ax { get; set; }
        public double Ay { get; set; }
        public double Az { get; set; }
        public double Aw { get; set; }
        public double Px { get; set; }
        public double Py { get; set; }
        public double Pz { get; set; }

        /// <summary>
        /// W (X) about X, P (Y) about Y and R (Z) about Z, all about the fixed axes in that order,
        /// so the rotation is Rz * Ry * Rx.
        /// </summary>
        public void SetWPR(Vector3 wpr)
        {
            SetRotation(Multiply(RotZ(wpr.Z), Multiply(RotY(wpr.Y), RotX(wpr.X))));
        }

        /// <summary>
        /// X, Y, Z are the vector part and W the scalar part. The quaternion is normalised first;
        /// an all-zero quaternion gives no rotation.
        /// </summary>
        public void SetQuaternion(Vector3 q)
        {
            double n = Math.Sqrt(q.X * q.X + q.Y * q.Y + q.Z * q.Z + q.W * q.W);
            if (n == 0 || double.IsNaN(n))
            {
                SetRotation(Identity());
                return;
            }
            double x = q.X / n, y = q.Y / n, z = q.Z / n, w = q.W / n;
            SetRotation(new double[,]
            {
                { 1 - 2 * (y * y + z * z), 2 * (x * y - z * w), 2 * (x * z + y * w) },
                { 2 * (x * y + z * w), 1 - 2 * (x * x + z * z), 2 * (y * z - x * w) },
                { 2 * (x * z - y * w), 2 * (y * z + x * w), 1 - 2 * (x * x + y * y) }
            });
        }

        /// <summary>
        /// X, Y, Z give the axis (normalised here) and W the angle in degrees. A zero axis gives no
        /// rotation.
        /// </summary>
        public void SetAxisAngle(Vector3 axisAngle)
        {
            double n = Math.Sqrt(axisAngle.X * axisAngle.X + axisAngle.Y * axisAngle.Y + axisAngle.Z * axisAngle.Z);
            if (n == 0)
            {
                SetRotation(Identity());
                return;
            }
            double x = axisAngle.X / n, y = axisAngle.Y / n, z = axisAngle.Z / n;
            double a = axisAngle.W * Math.PI / 180.0;
            double c = Math.Cos(a), s = Math.Sin(a), t = 1 - c;
            SetRotation(new double[,]
            {
                { t * x * x + c, t * x * y - s * z, t * x * z + s * y },
                { t * x * y + s * z, t * y * y + c, t * y * z - s * x },
                { t * x * z - s * y, t * y * z + s * x, t * z * z + c }
            });
        }

        public void RotateAroundX(double degrees)
        {
            SetRotation(Multiply(GetRotation(), RotX(degrees)));
        }

        public void RotateAroundY(double degrees)
        {
            SetRotation(Multiply(GetRotation(), RotY(degrees)));
        }

        public void RotateAroundZ(double degrees)
        {
            SetRotation(Multiply(GetRotation(), RotZ(degrees)));
        }

        private double[,] GetRotation()
        {
            return new double[,] { { Nx, Ox, Ax }, { Ny, Oy, Ay }, { Nz, Oz, Az } };
        }

        private void SetRotation(double[,] r)
        {
            Nx = r[0, 0]; Ox = r[0, 1]; Ax = r[0, 2];
            Ny = r[1, 0]; Oy = r[1, 1]; Ay = r[1, 2];
            Nz = r[2, 0]; Oz = r[2, 1]; Az = r[2, 2];
        }

        private static double[,] Identity()
        {
            return new double[,] { { 1, 0, 0 }, { 0, 1, 0 }, { 0, 0, 1 } };
        }

        private static double[,] RotX(double degrees)
        {
            double a = degrees * Math.PI / 180.0, c = Math.Cos(a), s = Math.Sin(a);
            return new double[,] { { 1, 0, 0 }, { 0, c, -s }, { 0, s, c } };
        }

        private static double[,] RotY(double degrees)
        {
            double a = degrees * Math.PI / 180.0, c = Math.Cos(a), s = Math.Sin(a);
            return new double[,] { { c, 0, s }, { 0, 1, 0 }, { -s, 0, c } };
        }

        private static double[,] RotZ(double degrees)
        {
            double a = degrees * Math.PI / 180.0, c = Math.Cos(a), s = Math.Sin(a);
            return new double[,] { { c, -s, 0 }, { s, c, 0 }, { 0, 0, 1 } };
        }

        private static double[,] Multiply(double[,] a, double[,] b)
        {
            var r = new double[3, 3];
            for (int i = 0; i < 3; i++)
            {
                for (int j = 0; j < 3; j++)
                {
                    r[i, j] = a[i, 0] * b[0, j] + a[i, 1] * b[1, j] + a[i, 2] * b[2, j];
                }
            }
            return r;
        }
    }
}
