// Stand-in for Unity: UnityEngine.Matrix4x4 (row-major fields mRC, column vectors as Unity).
namespace UnityEngine
{
    public struct Matrix4x4
    {
        internal float m00, m01, m02, m03;
        internal float m10, m11, m12, m13;
        internal float m20, m21, m22, m23;
        internal float m30, m31, m32, m33;

        internal static Matrix4x4 identity
        {
            get
            {
                Matrix4x4 m = new Matrix4x4();
                m.m00 = 1f;
                m.m11 = 1f;
                m.m22 = 1f;
                m.m33 = 1f;
                return m;
            }
        }

        internal float this[int row, int column]
        {
            get
            {
                // Any index pair is accepted because row * 4 + column picks the field, so (0, 5)
                // reaches m11 and any sum outside 0 to 14 reaches m33, where Unity throws for an
                // index out of range.
                switch (row * 4 + column)
                {
                    case 0: return m00; case 1: return m01; case 2: return m02; case 3: return m03;
                    case 4: return m10; case 5: return m11; case 6: return m12; case 7: return m13;
                    case 8: return m20; case 9: return m21; case 10: return m22; case 11: return m23;
                    case 12: return m30; case 13: return m31; case 14: return m32; default: return m33;
                }
            }
            set
            {
                switch (row * 4 + column)
                {
                    case 0: m00 = value; break; case 1: m01 = value; break; case 2: m02 = value; break; case 3: m03 = value; break;
                    case 4: m10 = value; break; case 5: m11 = value; break; case 6: m12 = value; break; case 7: m13 = value; break;
                    case 8: m20 = value; break; case 9: m21 = value; break; case 10: m22 = value; break; case 11: m23 = value; break;
                    case 12: m30 = value; break; case 13: m31 = value; break; case 14: m32 = value; break; default: m33 = value; break;
                }
            }
        }

        public static Matrix4x4 TRS(Vector3 pos, Quaternion q, Vector3 s)
        {
            Vector3 xAxis = q * new Vector3(s.x, 0f, 0f);
            Vector3 yAxis = q * new Vector3(0f, s.y, 0f);
            Vector3 zAxis = q * new Vector3(0f, 0f, s.z);
            Matrix4x4 m = identity;
            m.m00 = xAxis.x; m.m10 = xAxis.y; m.m20 = xAxis.z;
            m.m01 = yAxis.x; m.m11 = yAxis.y; m.m21 = yAxis.z;
            m.m02 = zAxis.x; m.m12 = zAxis.y; m.m22 = zAxis.z;
            m.m03 = pos.x; m.m13 = pos.y; m.m23 = pos.z;
            return m;
        }

        public Vector3 MultiplyPoint(Vector3 v)
        {
            float x = m00 * v.x + m01 * v.y + m02 * v.z + m03;
            float y = m10 * v.x + m11 * v.y + m12 * v.z + m13;
            float z = m20 * v.x + m21 * v.y + m22 * v.z + m23;
            float w = m30 * v.x + m31 * v.y + m32 * v.z + m33;
            // Division by w is skipped when w is 0 (and is not needed when it is 1), while Unity
            // always divides, so w = 0 gives infinite or NaN components there.
            if (w != 0f && w != 1f)
            {
                return new Vector3(x / w, y / w, z / w);
            }
            return new Vector3(x, y, z);
        }

        internal Vector3 MultiplyPoint3x4(Vector3 v)
        {
            return new Vector3(
                m00 * v.x + m01 * v.y + m02 * v.z + m03,
                m10 * v.x + m11 * v.y + m12 * v.z + m13,
                m20 * v.x + m21 * v.y + m22 * v.z + m23);
        }

        public Vector3 MultiplyVector(Vector3 v)
        {
            return new Vector3(
                m00 * v.x + m01 * v.y + m02 * v.z,
                m10 * v.x + m11 * v.y + m12 * v.z,
                m20 * v.x + m21 * v.y + m22 * v.z);
        }

        public static Matrix4x4 operator *(Matrix4x4 a, Matrix4x4 b)
        {
            Matrix4x4 r = new Matrix4x4();
            for (int i = 0; i < 4; ++i)
            {
                for (int j = 0; j < 4; ++j)
                {
                    r[i, j] = a[i, 0] * b[0, j] + a[i, 1] * b[1, j] + a[i, 2] * b[2, j] + a[i, 3] * b[3, j];
                }
            }
            return r;
        }

        // General inverse by Gauss-Jordan elimination; a singular matrix gives the zero matrix, as Unity does.
        internal Matrix4x4 inverse
        {
            get
            {
                float[,] a = new float[4, 8];
                for (int i = 0; i < 4; ++i)
                {
                    for (int j = 0; j < 4; ++j)
                    {
                        a[i, j] = this[i, j];
                    }
                    a[i, i + 4] = 1f;
                }
                for (int c = 0; c < 4; ++c)
                {
                    int pivot = c;
                    for (int r = c + 1; r < 4; ++r)
                    {
                        if (System.Math.Abs(a[r, c]) > System.Math.Abs(a[pivot, c]))
                        {
                            pivot = r;
                        }
                    }
                    if (System.Math.Abs(a[pivot, c]) < 1E-12f)
                    {
                        return new Matrix4x4();
                    }
                    for (int j = 0; j < 8; ++j)
                    {
                        float t = a[c, j];
                        a[c, j] = a[pivot, j];
                        a[pivot, j] = t;
                    }
                    float d = a[c, c];
                    for (int j = 0; j < 8; ++j)
                    {
                        a[c, j] /= d;
                    }
                    for (int r = 0; r < 4; ++r)
                    {
                        if (r != c)
                        {
                            float f = a[r, c];
                            for (int j = 0; j < 8; ++j)
                            {
                                a[r, j] -= f * a[c, j];
                            }
                        }
                    }
                }
                Matrix4x4 m = new Matrix4x4();
                for (int i = 0; i < 4; ++i)
                {
                    for (int j = 0; j < 4; ++j)
                    {
                        m[i, j] = a[i, j + 4];
                    }
                }
                return m;
            }
        }
    }
}
