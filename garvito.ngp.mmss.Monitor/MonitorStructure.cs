/*
 * Declares the data shapes the monitor passes around, with no methods of their own. Four structs
 * use explicit byte offsets, so their fields sit at fixed positions and match a fixed binary
 * layout, such as a block copied to or from unmanaged memory. The rest are ordinary managed
 * structs. They group scalar values, text formatting, detected objects with bounding coordinates,
 * line segments, track intervals and an app-data schema.
 */
using Common_cs;
using MMEndpoint_cs;
using MMMonitor_cs;
using MMStorage_cs;
using garvito.ngp.Common;
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Runtime.InteropServices;
using System.Web.UI;
using System.Web.Script.Serialization;

namespace garvito.ngp.mmss.Monitor
{
    /// <summary>
    /// Forty bytes in all. DataPtr gets the eight bytes from offset 24 to 32, which fits a 64-bit
    /// pointer, and Padding fills the last four bytes.
    /// </summary>
    [StructLayout(LayoutKind.Explicit, Pack = 1)]
    public struct STextRenderingResults
    {
        [FieldOffset(0)]
        public int Viewport;

        [FieldOffset(4)]
        public int Length;

        [FieldOffset(8)]
        public ulong TimestampQword;

        [FieldOffset(16)]
        public ulong TimestampQwordEnd;

        [FieldOffset(24)]
        public IntPtr DataPtr;

        [FieldOffset(32)]
        public int Cookie;

        [FieldOffset(36)]
        public int Padding;
    }

    /// <summary>
    /// Forty-eight bytes, with the texture fields from offset 24 onward. ProgramId and Padding have
    /// no access modifier, so they are private to the struct.
    /// </summary>
    [StructLayout(LayoutKind.Explicit, Pack = 1)]
    public struct SVideoRenderingResults
    {
        [FieldOffset(0)]
        public int Viewport;

        [FieldOffset(4)]
        public int Width;

        [FieldOffset(8)]
        public int Heigth;

        [FieldOffset(12)]
        public int Cookie;

        [FieldOffset(16)]
        public ulong TimestampQword;

        [FieldOffset(24)]
        public uint TexTarget;

        [FieldOffset(28)]
        public uint TexId;

        [FieldOffset(32)]
        public float TexAtlasW;

        [FieldOffset(36)]
        public float TexAtlasH;

        [FieldOffset(40)]
        uint ProgramId;

        [FieldOffset(44)]
        int Padding;
    };

    /// <summary>
    /// Thirty-two bytes. Unlike the text result, Length and a uint TypeMagic come first, and
    /// Viewport and Cookie follow the pointer.
    /// </summary>
    [StructLayout(LayoutKind.Explicit, Pack = 1)]
    public struct SAppDataRenderingResults
    {
        [FieldOffset(0)]
        public int Length;

        [FieldOffset(4)]
        public uint TypeMagic;

        [FieldOffset(8)]
        public ulong TimestampQword;

        [FieldOffset(16)]
        public IntPtr DataPtr;

        [FieldOffset(24)]
        public int Viewport;

        [FieldOffset(28)]
        public int Cookie;
    };

    /// <summary>
    /// Twenty-four bytes: a 64-bit timestamp followed by four float rectangle edges in the order
    /// left, top, right, bottom.
    /// </summary>
    [StructLayout(LayoutKind.Explicit, Pack = 1)]
    public struct TrackFrame
    {
        [FieldOffset(0)]
        public ulong TimestampQword;

        [FieldOffset(8)]
        public float Left;

        [FieldOffset(12)]
        public float Top;

        [FieldOffset(16)]
        public float Right;

        [FieldOffset(20)]
        public float Bottom;
    }

    public struct ScalarObject
    {
        public int id;
        public double value;
    }

    public struct TextFormat
    {
        public ReadOnlyRectangleF position;
        public double opacity;
        public System.Drawing.Color color;
        public System.Drawing.Font font;
        public List<KeyWord> keyWords;
    }

    public struct TextObject
    {
        public TextFormat format;
        public string sampleText;
    }

    public struct VmdaObject
    {
        public int id;
        public EObjectTypes objectType;
        public double left;
        public double top;
        public double right;
        public double bottom;
        /// <summary>
        /// Nullable, so an object may carry no HSV reading at all.
        /// </summary>
        public HSV? hsv;
        public garvito.ngp.Common.Temperature temperature;
        public DateTime timestamp;
    }

    public struct Segment
    {
        public PointF start;
        public PointF end;
    }

    public struct TrackData
    {
        /// <summary>
        /// Interval bounds are held as strings rather than DateTime, unlike VmdaObject.timestamp.
        /// </summary>
        public string IntervalStart;
        public string IntervalEnd;
        public int Id;
    }

    public struct SAppDataSchema
    {
        public string schemaName;
        /// <summary>
        /// Nested map: each outer string key owns a dictionary from a string key to an EValueType.
        /// </summary>
        public Dictionary<string,Dictionary<string,EValueType>> classes;
    }

}
