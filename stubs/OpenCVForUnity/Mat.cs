// Stand-in for OpenCVForUnity's Mat: a 2D array of elements (rows x cols, 1..4 channels of one
// depth) holding real pixel data in managed memory. submat/rowRange/colRange give views that share
// the parent's data, as OpenCV's do.
using System;
using System.Buffers.Binary;

namespace OpenCVForUnity
{
    public class Mat
    {
        // Shared buffer, where this Mat's first element starts, and the bytes from one row to the next.
        internal byte[] m_Data;
        internal int m_Offset;
        internal int m_Step;
        private int m_Rows;
        private int m_Cols;
        private int m_Type;

        public Mat()
        {
        }

        public Mat(int rows, int cols, int type)
        {
            create(rows, cols, type);
        }

        public Mat(int rows, int cols, int type, Scalar s)
        {
            create(rows, cols, type);
            setTo(s);
        }

        // A view of part of another Mat (shares its data).
        private Mat(Mat parent, int rowStart, int rowEnd, int colStart, int colEnd)
        {
            if (rowStart < 0 || rowEnd > parent.m_Rows || rowStart > rowEnd || colStart < 0 || colEnd > parent.m_Cols || colStart > colEnd)
                throw new ArgumentOutOfRangeException(string.Format("Range rows {0}..{1}, cols {2}..{3} is outside the {4}x{5} Mat",
                    rowStart, rowEnd, colStart, colEnd, parent.m_Rows, parent.m_Cols));
            m_Data = parent.m_Data;
            m_Step = parent.m_Step;
            m_Type = parent.m_Type;
            m_Rows = rowEnd - rowStart;
            m_Cols = colEnd - colStart;
            m_Offset = parent.m_Offset + rowStart * parent.m_Step + colStart * CvType.elemSize(parent.m_Type);
        }

        public int rows() { return m_Rows; }

        public int cols() { return m_Cols; }

        public int type() { return m_Type; }

        public int channels() { return CvType.channels(m_Type); }

        /// <summary>Number of elements (rows * cols).</summary>
        public long total() { return (long)m_Rows * m_Cols; }

        /// <summary>Drops the data; the Mat becomes empty (views of it keep theirs).</summary>
        public void release()
        {
            m_Data = null;
            m_Offset = 0;
            m_Step = 0;
            m_Rows = 0;
            m_Cols = 0;
        }

        /// <summary>A view of rows rowStart..rowEnd-1 and columns colStart..colEnd-1.</summary>
        public Mat submat(int rowStart, int rowEnd, int colStart, int colEnd)
        {
            return new Mat(this, rowStart, rowEnd, colStart, colEnd);
        }

        /// <summary>A view of the rectangle (x, y, width, height), in whole pixels.</summary>
        public Mat submat(UnityEngine.Rect roi)
        {
            int x = (int)roi.x;
            int y = (int)roi.y;
            return new Mat(this, y, y + (int)roi.height, x, x + (int)roi.width);
        }

        public Mat rowRange(int startrow, int endrow)
        {
            return new Mat(this, startrow, endrow, 0, m_Cols);
        }

        public Mat colRange(int startcol, int endcol)
        {
            return new Mat(this, 0, m_Rows, startcol, endcol);
        }

        // ---- get / put: values in row-major order from (row, col) on, channel by channel ----

        public int get(int row, int col, byte[] data) { return Transfer(row, col, data.Length, 1, false, (i, off) => data[i] = m_Data[off]); }

        public int get(int row, int col, int[] data) { return Transfer(row, col, data.Length, 4, false, (i, off) => data[i] = BinaryPrimitives.ReadInt32LittleEndian(m_Data.AsSpan(off))); }

        public int get(int row, int col, float[] data) { return Transfer(row, col, data.Length, 4, false, (i, off) => data[i] = BinaryPrimitives.ReadSingleLittleEndian(m_Data.AsSpan(off))); }

        public int get(int row, int col, double[] data) { return Transfer(row, col, data.Length, 8, false, (i, off) => data[i] = BinaryPrimitives.ReadDoubleLittleEndian(m_Data.AsSpan(off))); }

        public int put(int row, int col, params byte[] data) { return Transfer(row, col, data.Length, 1, true, (i, off) => m_Data[off] = data[i]); }

        public int put(int row, int col, params int[] data) { return Transfer(row, col, data.Length, 4, true, (i, off) => BinaryPrimitives.WriteInt32LittleEndian(m_Data.AsSpan(off), data[i])); }

        public int put(int row, int col, params float[] data) { return Transfer(row, col, data.Length, 4, true, (i, off) => BinaryPrimitives.WriteSingleLittleEndian(m_Data.AsSpan(off), data[i])); }

        public int put(int row, int col, params double[] data) { return Transfer(row, col, data.Length, 8, true, (i, off) => BinaryPrimitives.WriteDoubleLittleEndian(m_Data.AsSpan(off), data[i])); }

        // Walks count values from (row, col) on, row by row, stopping at the end of the Mat; returns
        // the number of bytes moved. The array's value size must match the Mat's depth.
        private int Transfer(int row, int col, int count, int valueSize, bool write, Action<int, int> move)
        {
            if (m_Data == null)
                throw new InvalidOperationException("The Mat is empty");
            int depth = CvType.depth(m_Type);
            bool matches = valueSize == 1 ? depth <= 1 : valueSize == 4 ? (depth == 4 || depth == 5) : depth == 6;
            if (!matches)
                throw new ArgumentException("The array's element type does not match the Mat's depth");
            int cn = channels();
            if (count % cn != 0)
                throw new ArgumentException("The array's length must be a multiple of the Mat's channel count " + cn);
            if (row < 0 || row >= m_Rows || col < 0 || col >= m_Cols)
                throw new ArgumentOutOfRangeException("(" + row + ", " + col + ") is outside the " + m_Rows + "x" + m_Cols + " Mat");

            int depthSize = CvType.depthSize(depth);
            int rowValues = m_Cols * cn;
            int pos = col * cn;
            int moved = 0;
            for (int i = 0; i < count; i++)
            {
                if (pos >= rowValues)
                {
                    pos = 0;
                    row++;
                    if (row >= m_Rows)
                        break;
                }
                move(i, m_Offset + row * m_Step + pos * depthSize);
                pos++;
                moved++;
            }
            return moved * depthSize;
        }

        // ---- helpers for the Imgproc/Core/Utils stand-ins ----

        /// <summary>Makes this Mat rows x cols of the given type; keeps the data (and any sharing)
        /// when it already is.</summary>
        internal void create(int rows, int cols, int type)
        {
            if (m_Data != null && m_Rows == rows && m_Cols == cols && m_Type == type)
                return;
            if (rows < 0 || cols < 0)
                throw new ArgumentException("Negative Mat size");
            CvType.elemSize(type);
            m_Type = type;
            m_Rows = rows;
            m_Cols = cols;
            m_Step = cols * CvType.elemSize(type);
            m_Offset = 0;
            m_Data = new byte[Math.Max(1, rows * m_Step)];
        }

        internal bool isEmpty { get { return m_Data == null || m_Rows == 0 || m_Cols == 0; } }

        internal int depth() { return CvType.depth(m_Type); }

        /// <summary>Byte index of (row, col)'s first channel in m_Data.</summary>
        internal int index(int row, int col) { return m_Offset + row * m_Step + col * CvType.elemSize(m_Type); }

        /// <summary>The values as a dense byte array (8-bit Mats), rows top to bottom, channels interleaved.</summary>
        internal byte[] toBytes()
        {
            int rowBytes = m_Cols * CvType.elemSize(m_Type);
            var bytes = new byte[m_Rows * rowBytes];
            for (int r = 0; r < m_Rows; r++)
                Buffer.BlockCopy(m_Data, m_Offset + r * m_Step, bytes, r * rowBytes, rowBytes);
            return bytes;
        }

        /// <summary>Makes this Mat rows x cols of the type and fills it from a dense byte array.</summary>
        internal void fromBytes(byte[] bytes, int rows, int cols, int type)
        {
            create(rows, cols, type);
            int rowBytes = cols * CvType.elemSize(type);
            for (int r = 0; r < rows; r++)
                Buffer.BlockCopy(bytes, r * rowBytes, m_Data, m_Offset + r * m_Step, rowBytes);
        }

        /// <summary>One value (any depth) as a double.</summary>
        internal double value(int row, int col, int channel)
        {
            int depth = CvType.depth(m_Type);
            int off = index(row, col) + channel * CvType.depthSize(depth);
            switch (depth)
            {
                case 0: return m_Data[off];
                case 1: return (sbyte)m_Data[off];
                case 2: return BinaryPrimitives.ReadUInt16LittleEndian(m_Data.AsSpan(off));
                case 3: return BinaryPrimitives.ReadInt16LittleEndian(m_Data.AsSpan(off));
                case 4: return BinaryPrimitives.ReadInt32LittleEndian(m_Data.AsSpan(off));
                case 5: return BinaryPrimitives.ReadSingleLittleEndian(m_Data.AsSpan(off));
                default: return BinaryPrimitives.ReadDoubleLittleEndian(m_Data.AsSpan(off));
            }
        }

        /// <summary>Sets one value (any depth), rounded and saturated as OpenCV stores it.</summary>
        internal void setValue(int row, int col, int channel, double v)
        {
            int depth = CvType.depth(m_Type);
            int off = index(row, col) + channel * CvType.depthSize(depth);
            switch (depth)
            {
                case 0: m_Data[off] = (byte)Math.Clamp(Math.Round(v, MidpointRounding.ToEven), 0, 255); break;
                case 1: m_Data[off] = (byte)(sbyte)Math.Clamp(Math.Round(v, MidpointRounding.ToEven), -128, 127); break;
                case 2: BinaryPrimitives.WriteUInt16LittleEndian(m_Data.AsSpan(off), (ushort)Math.Clamp(Math.Round(v, MidpointRounding.ToEven), 0, 65535)); break;
                case 3: BinaryPrimitives.WriteInt16LittleEndian(m_Data.AsSpan(off), (short)Math.Clamp(Math.Round(v, MidpointRounding.ToEven), -32768, 32767)); break;
                case 4: BinaryPrimitives.WriteInt32LittleEndian(m_Data.AsSpan(off), (int)Math.Clamp(Math.Round(v, MidpointRounding.ToEven), int.MinValue, int.MaxValue)); break;
                case 5: BinaryPrimitives.WriteSingleLittleEndian(m_Data.AsSpan(off), (float)v); break;
                default: BinaryPrimitives.WriteDoubleLittleEndian(m_Data.AsSpan(off), v); break;
            }
        }

        /// <summary>Sets every element to the scalar (channel c gets s.val[c]).</summary>
        internal void setTo(Scalar s)
        {
            int cn = channels();
            for (int r = 0; r < m_Rows; r++)
                for (int c = 0; c < m_Cols; c++)
                    for (int ch = 0; ch < cn; ch++)
                        setValue(r, c, ch, s.val[ch]);
        }

        public override string ToString()
        {
            string[] depths = { "8U", "8S", "16U", "16S", "32S", "32F", "64F", "16F" };
            return "Mat [ " + m_Rows + "*" + m_Cols + "*CV_" + depths[CvType.depth(m_Type)] + "C" + channels() + " ]";
        }
    }
}
