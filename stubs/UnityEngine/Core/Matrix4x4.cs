// Stand-in for Unity's Matrix4x4: affine transform matrices.
using System;

namespace UnityEngine
{
    public struct Matrix4x4
    {
        public float m00, m01, m02, m03;
        public float m10, m11, m12, m13;
        public float m20, m21, m22, m23;
        public float m30, m31, m32, m33;

        public static Matrix4x4 identity
        {
            get
            {
                Matrix4x4 m = new Matrix4x4();
                m.m00 = m.m11 = m.m22 = m.m33 = 1f;
                return m;
            }
        }

        float[] ToArray()
        {
            return new[] { m00, m01, m02, m03, m10, m11, m12, m13, m20, m21, m22, m23, m30, m31, m32, m33 };
        }

        static Matrix4x4 FromArray(float[] v)
        {
            Matrix4x4 m;
            m.m00 = v[0]; m.m01 = v[1]; m.m02 = v[2]; m.m03 = v[3];
            m.m10 = v[4]; m.m11 = v[5]; m.m12 = v[6]; m.m13 = v[7];
            m.m20 = v[8]; m.m21 = v[9]; m.m22 = v[10]; m.m23 = v[11];
            m.m30 = v[12]; m.m31 = v[13]; m.m32 = v[14]; m.m33 = v[15];
            return m;
        }

        public static Matrix4x4 TRS(Vector3 pos, Quaternion q, Vector3 s)
        {
            Vector3 r = q * new Vector3(s.x, 0f, 0f);
            Vector3 u = q * new Vector3(0f, s.y, 0f);
            Vector3 f = q * new Vector3(0f, 0f, s.z);
            Matrix4x4 m = identity;
            m.m00 = r.x; m.m10 = r.y; m.m20 = r.z;
            m.m01 = u.x; m.m11 = u.y; m.m21 = u.z;
            m.m02 = f.x; m.m12 = f.y; m.m22 = f.z;
            m.m03 = pos.x; m.m13 = pos.y; m.m23 = pos.z;
            return m;
        }

        public Vector3 MultiplyPoint3x4(Vector3 p)
        {
            return new Vector3(
                m00 * p.x + m01 * p.y + m02 * p.z + m03,
                m10 * p.x + m11 * p.y + m12 * p.z + m13,
                m20 * p.x + m21 * p.y + m22 * p.z + m23);
        }

        public static Matrix4x4 operator *(Matrix4x4 a, Matrix4x4 b)
        {
            float[] x = a.ToArray();
            float[] y = b.ToArray();
            float[] r = new float[16];
            for (int i = 0; i < 4; i++)
            {
                for (int j = 0; j < 4; j++)
                {
                    float s = 0f;
                    for (int k = 0; k < 4; k++)
                    {
                        s += x[i * 4 + k] * y[k * 4 + j];
                    }
                    r[i * 4 + j] = s;
                }
            }
            return FromArray(r);
        }

        public Matrix4x4 inverse
        {
            get
            {
                double[,] a = new double[4, 8];
                float[] v = ToArray();
                for (int i = 0; i < 4; i++)
                {
                    for (int j = 0; j < 4; j++)
                    {
                        a[i, j] = v[i * 4 + j];
                    }
                    a[i, i + 4] = 1.0;
                }
                for (int c = 0; c < 4; c++)
                {
                    int pivot = c;
                    for (int r = c + 1; r < 4; r++)
                    {
                        if (Math.Abs(a[r, c]) > Math.Abs(a[pivot, c]))
                        {
                            pivot = r;
                        }
                    }
                    if (Math.Abs(a[pivot, c]) < 1e-12)
                    {
                        return new Matrix4x4();
                    }
                    for (int k = 0; k < 8; k++)
                    {
                        double tmp = a[c, k];
                        a[c, k] = a[pivot, k];
                        a[pivot, k] = tmp;
                    }
                    double d = a[c, c];
                    for (int k = 0; k < 8; k++)
                    {
                        a[c, k] /= d;
                    }
                    for (int r = 0; r < 4; r++)
                    {
                        if (r == c)
                        {
                            continue;
                        }
                        double f = a[r, c];
                        for (int k = 0; k < 8; k++)
                        {
                            a[r, k] -= f * a[c, k];
                        }
                    }
                }
                float[] o = new float[16];
                for (int i = 0; i < 4; i++)
                {
                    for (int j = 0; j < 4; j++)
                    {
                        o[i * 4 + j] = (float)a[i, j + 4];
                    }
                }
                return FromArray(o);
            }
        }
    }
}
