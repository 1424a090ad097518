/*
 * Defines the value types and constants that the export session sends over CORBA through IIOP.NET.
 * Each struct is tagged with the IDL type it stands for, and its fields go onto the wire in the
 * order given by their serialization order numbers. Larger structs contain smaller ones: ViewArea
 * sits inside FocusObject and StitchingInfo, and Size sits inside StitchingInfo. Nested structs
 * are written inline, in field order. The sealed classes with private constructors only carry IDL
 * constants through their ConstVal field. They are never instantiated.
 */
namespace garvito.ru.MMSS.Export {
  using Ch.Elca.Iiop.Idl;
  using System.Runtime.InteropServices;
  
  
  /// <summary>
  /// The repository ID ties this struct to its IDL definition, so the peer must use the same ID.
  /// LayoutKind.Auto lets the runtime arrange memory freely. The byte order on the wire comes only
  /// from the ExplicitSerializationOrderNr values, not from the declaration order.
  /// </summary>
  [System.SerializableAttribute()]
  [System.Runtime.InteropServices.StructLayoutAttribute(System.Runtime.InteropServices.LayoutKind.Auto)]
  [Ch.Elca.Iiop.Idl.RepositoryIDAttribute("IDL:garvito.ru/MMSS/Export/Vertex:1.0")]
  [Ch.Elca.Iiop.Idl.IdlStructAttribute()]
  [Ch.Elca.Iiop.Idl.ExplicitSerializationOrdered()]
  public struct Vertex : Ch.Elca.Iiop.Idl.IIdlEntity {
    
    /// <summary>
    /// X is written first and Y second. If the two order numbers were swapped, the peer would read
    /// X as Y without any error, because both are floats.
    /// </summary>
    [Ch.Elca.Iiop.Idl.ExplicitSerializationOrderNr(0)]
    public float X;
    
    [Ch.Elca.Iiop.Idl.ExplicitSerializationOrderNr(1)]
    public float Y;
    
    public Vertex(float X, float Y) {
      this.X = X;
      this.Y = Y;
    }
  }
  
  /// <summary>
  /// The four edges are written in the order Left, Top, Right, Bottom. Nothing here checks that
  /// Left &lt;= Right or Top &lt;= Bottom, so an inverted rectangle is sent unchanged.
  /// </summary>
  [System.SerializableAttribute()]
  [System.Runtime.InteropServices.StructLayoutAttribute(System.Runtime.InteropServices.LayoutKind.Auto)]
  [Ch.Elca.Iiop.Idl.RepositoryIDAttribute("IDL:garvito.ru/MMSS/Export/ViewArea:1.0")]
  [Ch.Elca.Iiop.Idl.IdlStructAttribute()]
  [Ch.Elca.Iiop.Idl.ExplicitSerializationOrdered()]
  public struct ViewArea : Ch.Elca.Iiop.Idl.IIdlEntity {
    
    [Ch.Elca.Iiop.Idl.ExplicitSerializationOrderNr(0)]
    public float Left;
    
    [Ch.Elca.Iiop.Idl.ExplicitSerializationOrderNr(1)]
    public float Top;
    
    [Ch.Elca.Iiop.Idl.ExplicitSerializationOrderNr(2)]
    public float Right;
    
    [Ch.Elca.Iiop.Idl.ExplicitSerializationOrderNr(3)]
    public float Bottom;
    
    /// <summary>
    /// The parameters follow the wire order, so new ViewArea(0, 0, 640, 480) gives Left=0, Top=0,
    /// Right=640, Bottom=480.
    /// </summary>
    public ViewArea(float Left, float Top, float Right, float Bottom) {
      this.Left = Left;
      this.Top = Top;
      this.Right = Right;
      this.Bottom = Bottom;
    }
  }
  
  /// <summary>
  /// Width and Height are 32-bit signed integers. Unlike the float-based types, this struct carries
  /// whole pixel counts, as in StitchingInfo.ImageSize.
  /// </summary>
  [System.SerializableAttribute()]
  [System.Runtime.InteropServices.StructLayoutAttribute(System.Runtime.InteropServices.LayoutKind.Auto)]
  [Ch.Elca.Iiop.Idl.RepositoryIDAttribute("IDL:garvito.ru/MMSS/Export/Size:1.0")]
  [Ch.Elca.Iiop.Idl.IdlStructAttribute()]
  [Ch.Elca.Iiop.Idl.ExplicitSerializationOrdered()]
  public struct Size : Ch.Elca.Iiop.Idl.IIdlEntity {
    
    [Ch.Elca.Iiop.Idl.ExplicitSerializationOrderNr(0)]
    public int Width;
    
    [Ch.Elca.Iiop.Idl.ExplicitSerializationOrderNr(1)]
    public int Height;
    
    public Size(int Width, int Height) {
      this.Width = Width;
      this.Height = Height;
    }
  }
  
  /// <summary>
  /// Each font-style class only holds its value in ConstVal. Read it as FS_NORMAL.ConstVal.
  /// FS_NORMAL is 0, so it sets no bit.
  /// </summary>
  [Ch.Elca.Iiop.Idl.RepositoryIDAttribute("IDL:garvito.ru/MMSS/Export/FS_NORMAL:1.0")]
  public sealed class FS_NORMAL : Ch.Elca.Iiop.Idl.IIdlEntity {
    public const int ConstVal = 0;
    
    private FS_NORMAL() {
    }
  }
  
  /// <summary>
  /// FS_BOLD, FS_ITALIC, FS_UNDERLINE and FS_STRIKETHROUGH are 1, 2, 4 and 8. Each uses its own
  /// bit, so they can be OR-ed together without clashing.
  /// </summary>
  [Ch.Elca.Iiop.Idl.RepositoryIDAttribute("IDL:garvito.ru/MMSS/Export/FS_BOLD:1.0")]
  public sealed class FS_BOLD : Ch.Elca.Iiop.Idl.IIdlEntity {
    public const int ConstVal = 1;
    
    private FS_BOLD() {
    }
  }
  
  [Ch.Elca.Iiop.Idl.RepositoryIDAttribute("IDL:garvito.ru/MMSS/Export/FS_ITALIC:1.0")]
  public sealed class FS_ITALIC : Ch.Elca.Iiop.Idl.IIdlEntity {
    public const int ConstVal = 2;
    
    private FS_ITALIC() {
    }
  }
  
  [Ch.Elca.Iiop.Idl.RepositoryIDAttribute("IDL:garvito.ru/MMSS/Export/FS_UNDERLINE:1.0")]
  public sealed class FS_UNDERLINE : Ch.Elca.Iiop.Idl.IIdlEntity {
    public const int ConstVal = 4;
    
    private FS_UNDERLINE() {
    }
  }
  
  [Ch.Elca.Iiop.Idl.RepositoryIDAttribute("IDL:garvito.ru/MMSS/Export/FS_STRIKETHROUGH:1.0")]
  public sealed class FS_STRIKETHROUGH : Ch.Elca.Iiop.Idl.IIdlEntity {
    public const int ConstVal = 8;
    
    private FS_STRIKETHROUGH() {
    }
  }
  
  /// <summary>
  /// Describes a font as two wide strings followed by an index, a point size and a style mask, in
  /// that wire order.
  /// </summary>
  [System.SerializableAttribute()]
  [System.Runtime.InteropServices.StructLayoutAttribute(System.Runtime.InteropServices.LayoutKind.Auto)]
  [Ch.Elca.Iiop.Idl.RepositoryIDAttribute("IDL:garvito.ru/MMSS/Export/FontInfo:1.0")]
  [Ch.Elca.Iiop.Idl.IdlStructAttribute()]
  [Ch.Elca.Iiop.Idl.ExplicitSerializationOrdered()]
  public struct FontInfo : Ch.Elca.Iiop.Idl.IIdlEntity {
    
    /// <summary>
    /// WideChar(true) maps Path and Face to IDL wstring, so they can carry full Unicode text. In a
    /// default(FontInfo), both strings are null until they are assigned.
    /// </summary>
    [Ch.Elca.Iiop.Idl.WideCharAttribute(true)]
    [Ch.Elca.Iiop.Idl.StringValueAttribute()]
    [Ch.Elca.Iiop.Idl.ExplicitSerializationOrderNr(0)]
    public string Path;
    
    [Ch.Elca.Iiop.Idl.WideCharAttribute(true)]
    [Ch.Elca.Iiop.Idl.StringValueAttribute()]
    [Ch.Elca.Iiop.Idl.ExplicitSerializationOrderNr(1)]
    public string Face;
    
    [Ch.Elca.Iiop.Idl.ExplicitSerializationOrderNr(2)]
    public int Index;
    
    [Ch.Elca.Iiop.Idl.ExplicitSerializationOrderNr(3)]
    public float Size;
    
    /// <summary>
    /// Style is an int built from the FS_* bits. For example, FS_BOLD.ConstVal |
    /// FS_UNDERLINE.ConstVal gives 1 | 4 = 5.
    /// </summary>
    [Ch.Elca.Iiop.Idl.ExplicitSerializationOrderNr(4)]
    public int Style;
    
    public FontInfo(string Path, string Face, int Index, float Size, int Style) {
      this.Path = Path;
      this.Face = Face;
      this.Index = Index;
      this.Size = Size;
      this.Style = Style;
    }
  }
  
  /// <summary>
  /// The three float channels go onto the wire in the order Red, Green, Blue. The struct has no
  /// alpha channel and does not clamp values.
  /// </summary>
  [System.SerializableAttribute()]
  [System.Runtime.InteropServices.StructLayoutAttribute(System.Runtime.InteropServices.LayoutKind.Auto)]
  [Ch.Elca.Iiop.Idl.RepositoryIDAttribute("IDL:garvito.ru/MMSS/Export/ColorInfo:1.0")]
  [Ch.Elca.Iiop.Idl.IdlStructAttribute()]
  [Ch.Elca.Iiop.Idl.ExplicitSerializationOrdered()]
  public struct ColorInfo : Ch.Elca.Iiop.Idl.IIdlEntity {
    
    [Ch.Elca.Iiop.Idl.ExplicitSerializationOrderNr(0)]
    public float Red;
    
    [Ch.Elca.Iiop.Idl.ExplicitSerializationOrderNr(1)]
    public float Green;
    
    [Ch.Elca.Iiop.Idl.ExplicitSerializationOrderNr(2)]
    public float Blue;
    
    // 044 ExportSettingsHelper sends the colour's alpha too.
    [Ch.Elca.Iiop.Idl.ExplicitSerializationOrderNr(3)]
    public float Alpha;
    
    public ColorInfo(float Red, float Green, float Blue, float Alpha) {
      this.Red = Red;
      this.Green = Green;
      this.Blue = Blue;
      this.Alpha = Alpha;
    }
  }
  
  /// <summary>
  /// Describes one output file: its path, two timestamp strings and a MIME type string.
  /// </summary>
  [System.SerializableAttribute()]
  [System.Runtime.InteropServices.StructLayoutAttribute(System.Runtime.InteropServices.LayoutKind.Auto)]
  [Ch.Elca.Iiop.Idl.RepositoryIDAttribute("IDL:garvito.ru/MMSS/Export/YieldFile:1.0")]
  [Ch.Elca.Iiop.Idl.IdlStructAttribute()]
  [Ch.Elca.Iiop.Idl.ExplicitSerializationOrdered()]
  public struct YieldFile : Ch.Elca.Iiop.Idl.IIdlEntity {
    
    /// <summary>
    /// Path is a wide string, but the other three fields are narrow. Changing either attribute
    /// changes the IDL type and breaks compatibility with the peer.
    /// </summary>
    [Ch.Elca.Iiop.Idl.WideCharAttribute(true)]
    [Ch.Elca.Iiop.Idl.StringValueAttribute()]
    [Ch.Elca.Iiop.Idl.ExplicitSerializationOrderNr(0)]
    public string Path;
    
    /// <summary>
    /// WideChar(false) maps these fields to IDL string. The timestamps travel as text, so any
    /// ordering or comparison is left to the code that reads them.
    /// </summary>
    [Ch.Elca.Iiop.Idl.WideCharAttribute(false)]
    [Ch.Elca.Iiop.Idl.StringValueAttribute()]
    [Ch.Elca.Iiop.Idl.ExplicitSerializationOrderNr(1)]
    public string MinTimestamp;
    
    [Ch.Elca.Iiop.Idl.WideCharAttribute(false)]
    [Ch.Elca.Iiop.Idl.StringValueAttribute()]
    [Ch.Elca.Iiop.Idl.ExplicitSerializationOrderNr(2)]
    public string MaxTimestamp;
    
    [Ch.Elca.Iiop.Idl.WideCharAttribute(false)]
    [Ch.Elca.Iiop.Idl.StringValueAttribute()]
    [Ch.Elca.Iiop.Idl.ExplicitSerializationOrderNr(3)]
    public string MimeType;
    
    public YieldFile(string Path, string MinTimestamp, string MaxTimestamp, string MimeType) {
      this.Path = Path;
      this.MinTimestamp = MinTimestamp;
      this.MaxTimestamp = MaxTimestamp;
      this.MimeType = MimeType;
    }
  }
  
  /// <summary>
  /// Pairs two Guid values with a ViewArea. The nested ViewArea is written inline after both Guids,
  /// keeping its own Left, Top, Right, Bottom order.
  /// </summary>
  [System.SerializableAttribute()]
  [System.Runtime.InteropServices.StructLayoutAttribute(System.Runtime.InteropServices.LayoutKind.Auto)]
  [Ch.Elca.Iiop.Idl.RepositoryIDAttribute("IDL:garvito.ru/MMSS/Export/FocusObject:1.0")]
  [Ch.Elca.Iiop.Idl.IdlStructAttribute()]
  [Ch.Elca.Iiop.Idl.ExplicitSerializationOrdered()]
  public struct FocusObject : Ch.Elca.Iiop.Idl.IIdlEntity {
    
    [Ch.Elca.Iiop.Idl.ExplicitSerializationOrderNr(0)]
    public garvito.ru.Notification.Guid Id;
    
    [Ch.Elca.Iiop.Idl.ExplicitSerializationOrderNr(1)]
    public garvito.ru.Notification.Guid List;
    
    [Ch.Elca.Iiop.Idl.ExplicitSerializationOrderNr(2)]
    public ViewArea Area;
    
    public FocusObject(garvito.ru.Notification.Guid Id, garvito.ru.Notification.Guid List, ViewArea Area) {
      this.Id = Id;
      this.List = List;
      this.Area = Area;
    }
  }
  
  /// <summary>
  /// The fisheye constants are narrow strings, not ints like the font styles. Text that uses them
  /// must match "Standart" and "AutoCalibrated" exactly as spelled here.
  /// </summary>
  [Ch.Elca.Iiop.Idl.RepositoryIDAttribute("IDL:garvito.ru/MMSS/Export/FISHEYE_STANDART:1.0")]
  public sealed class FISHEYE_STANDART : Ch.Elca.Iiop.Idl.IIdlEntity {
    [Ch.Elca.Iiop.Idl.WideCharAttribute(false)]
    [Ch.Elca.Iiop.Idl.StringValueAttribute()]
    public const string ConstVal = "Standart";
    
    private FISHEYE_STANDART() {
    }
  }
  
  [Ch.Elca.Iiop.Idl.RepositoryIDAttribute("IDL:garvito.ru/MMSS/Export/FISHEYE_AUTO_CALIBRATED:1.0")]
  public sealed class FISHEYE_AUTO_CALIBRATED : Ch.Elca.Iiop.Idl.IIdlEntity {
    [Ch.Elca.Iiop.Idl.WideCharAttribute(false)]
    [Ch.Elca.Iiop.Idl.StringValueAttribute()]
    public const string ConstVal = "AutoCalibrated";
    
    private FISHEYE_AUTO_CALIBRATED() {
    }
  }
  
  /// <summary>
  /// The edges here are declared as Left, Right, Top, Bottom. That differs from ViewArea's Left,
  /// Top, Right, Bottom, so values cannot be copied field-for-field by position between the two
  /// types.
  /// </summary>
  [System.SerializableAttribute()]
  [System.Runtime.InteropServices.StructLayoutAttribute(System.Runtime.InteropServices.LayoutKind.Auto)]
  [Ch.Elca.Iiop.Idl.RepositoryIDAttribute("IDL:garvito.ru/MMSS/Export/FisheyeInfo:1.0")]
  [Ch.Elca.Iiop.Idl.IdlStructAttribute()]
  [Ch.Elca.Iiop.Idl.ExplicitSerializationOrdered()]
  public struct FisheyeInfo : Ch.Elca.Iiop.Idl.IIdlEntity {
    
    [Ch.Elca.Iiop.Idl.ExplicitSerializationOrderNr(0)]
    public float Left;
    
    [Ch.Elca.Iiop.Idl.ExplicitSerializationOrderNr(1)]
    public float Right;
    
    [Ch.Elca.Iiop.Idl.ExplicitSerializationOrderNr(2)]
    public float Top;
    
    [Ch.Elca.Iiop.Idl.ExplicitSerializationOrderNr(3)]
    public float Bottom;
    
    [Ch.Elca.Iiop.Idl.ExplicitSerializationOrderNr(4)]
    public float FOV;
    
    [Ch.Elca.Iiop.Idl.ExplicitSerializationOrderNr(5)]
    public float Pan;
    
    [Ch.Elca.Iiop.Idl.ExplicitSerializationOrderNr(6)]
    public float Tilt;
    
    [Ch.Elca.Iiop.Idl.ExplicitSerializationOrderNr(7)]
    public float ViewAngle;
    
    /// <summary>
    /// DestWidth and DestHeight are ints, while everything above them is a float. They follow
    /// ViewAngle on the wire.
    /// </summary>
    [Ch.Elca.Iiop.Idl.ExplicitSerializationOrderNr(8)]
    public int DestWidth;
    
    [Ch.Elca.Iiop.Idl.ExplicitSerializationOrderNr(9)]
    public int DestHeight;
    
    [Ch.Elca.Iiop.Idl.ExplicitSerializationOrderNr(10)]
    public ECameraPlace CameraPlace;
    
    /// <summary>
    /// CameraLens is the only string in this struct and is narrow. It sits between the two enum
    /// fields in the wire order.
    /// </summary>
    [Ch.Elca.Iiop.Idl.WideCharAttribute(false)]
    [Ch.Elca.Iiop.Idl.StringValueAttribute()]
    [Ch.Elca.Iiop.Idl.ExplicitSerializationOrderNr(11)]
    public string CameraLens;
    
    [Ch.Elca.Iiop.Idl.ExplicitSerializationOrderNr(12)]
    public EFisheyeDisplay DisplayMode;
    
    /// <summary>
    /// The arguments follow the Right-before-Top order. Passing ViewArea-style values (0, 0, 640,
    /// 480) would set Right=0 and Top=640.
    /// </summary>
    public FisheyeInfo(float Left, float Right, float Top, float Bottom, float FOV, float Pan, float Tilt, float ViewAngle, int DestWidth, int DestHeight, ECameraPlace CameraPlace, string CameraLens, EFisheyeDisplay DisplayMode) {
      this.Left = Left;
      this.Right = Right;
      this.Top = Top;
      this.Bottom = Bottom;
      this.FOV = FOV;
      this.Pan = Pan;
      this.Tilt = Tilt;
      this.ViewAngle = ViewAngle;
      this.DestWidth = DestWidth;
      this.DestHeight = DestHeight;
      this.CameraPlace = CameraPlace;
      this.CameraLens = CameraLens;
      this.DisplayMode = DisplayMode;
    }
  }
  
  /// <summary>
  /// Carries per-camera stitching data: an id, two nine-element matrices, the image size,
  /// brightness, a crop rectangle, a ratio and a warp type code.
  /// </summary>
  [System.SerializableAttribute()]
  [System.Runtime.InteropServices.StructLayoutAttribute(System.Runtime.InteropServices.LayoutKind.Auto)]
  [Ch.Elca.Iiop.Idl.RepositoryIDAttribute("IDL:garvito.ru/MMSS/Export/StitchingInfo:1.0")]
  [Ch.Elca.Iiop.Idl.IdlStructAttribute()]
  [Ch.Elca.Iiop.Idl.ExplicitSerializationOrdered()]
  public struct StitchingInfo : Ch.Elca.Iiop.Idl.IIdlEntity {
    
    [Ch.Elca.Iiop.Idl.ExplicitSerializationOrderNr(0)]
    public int StitchingId;
    
    /// <summary>
    /// IdlArray(0, 9) declares a fixed IDL array of nine doubles, not a sequence, so the array
    /// should hold exactly nine elements. The first argument 0 marks the array dimension being
    /// described.
    /// </summary>
    [Ch.Elca.Iiop.Idl.IdlArrayAttribute(0, 9)]
    [Ch.Elca.Iiop.Idl.ExplicitSerializationOrderNr(1)]
    public double[] IntrinsicCameraMatrix;
    
    /// <summary>
    /// RotationMatrix has the same nine-element fixed shape as IntrinsicCameraMatrix and is written
    /// right after it.
    /// </summary>
    [Ch.Elca.Iiop.Idl.IdlArrayAttribute(0, 9)]
    [Ch.Elca.Iiop.Idl.ExplicitSerializationOrderNr(2)]
    public double[] RotationMatrix;
    
    [Ch.Elca.Iiop.Idl.ExplicitSerializationOrderNr(3)]
    public Size ImageSize;
    
    [Ch.Elca.Iiop.Idl.ExplicitSerializationOrderNr(4)]
    public double Brightness;
    
    /// <summary>
    /// CropArea is a nested ViewArea, written inline with its own edge order after Brightness.
    /// </summary>
    [Ch.Elca.Iiop.Idl.ExplicitSerializationOrderNr(5)]
    public ViewArea CropArea;
    
    [Ch.Elca.Iiop.Idl.ExplicitSerializationOrderNr(6)]
    public double Ratio;
    
    [Ch.Elca.Iiop.Idl.ExplicitSerializationOrderNr(7)]
    public int WarpType;
    
    /// <summary>
    /// The two arrays are stored by reference, not copied. If the caller changes an array after
    /// construction, the change shows up in this struct's fields.
    /// </summary>
    public StitchingInfo(int StitchingId, double[] IntrinsicCameraMatrix, double[] RotationMatrix, Size ImageSize, double Brightness, ViewArea CropArea, double Ratio, int WarpType) {
      this.StitchingId = StitchingId;
      this.IntrinsicCameraMatrix = IntrinsicCameraMatrix;
      this.RotationMatrix = RotationMatrix;
      this.ImageSize = ImageSize;
      this.Brightness = Brightness;
      this.CropArea = CropArea;
      this.Ratio = Ratio;
      this.WarpType = WarpType;
    }
  }
  
  /// <summary>
  /// Endpoints and AuthToken are both narrow IDL strings. They are written in that order and are
  /// not validated here.
  /// </summary>
  [System.SerializableAttribute()]
  [System.Runtime.InteropServices.StructLayoutAttribute(System.Runtime.InteropServices.LayoutKind.Auto)]
  [Ch.Elca.Iiop.Idl.RepositoryIDAttribute("IDL:garvito.ru/MMSS/Export/SNativeBLInfo:1.0")]
  [Ch.Elca.Iiop.Idl.IdlStructAttribute()]
  [Ch.Elca.Iiop.Idl.ExplicitSerializationOrdered()]
  public struct SNativeBLInfo : Ch.Elca.Iiop.Idl.IIdlEntity {
    
    [Ch.Elca.Iiop.Idl.WideCharAttribute(false)]
    [Ch.Elca.Iiop.Idl.StringValueAttribute()]
    [Ch.Elca.Iiop.Idl.ExplicitSerializationOrderNr(0)]
    public string Endpoints;
    
    [Ch.Elca.Iiop.Idl.WideCharAttribute(false)]
    [Ch.Elca.Iiop.Idl.StringValueAttribute()]
    [Ch.Elca.Iiop.Idl.ExplicitSerializationOrderNr(1)]
    public string AuthToken;
    
    // 044 ExportSettingsHelper sends two more strings, both empty (the token authenticates).
    [Ch.Elca.Iiop.Idl.WideCharAttribute(false)]
    [Ch.Elca.Iiop.Idl.StringValueAttribute()]
    [Ch.Elca.Iiop.Idl.ExplicitSerializationOrderNr(2)]
    public string Login;
    
    [Ch.Elca.Iiop.Idl.WideCharAttribute(false)]
    [Ch.Elca.Iiop.Idl.StringValueAttribute()]
    [Ch.Elca.Iiop.Idl.ExplicitSerializationOrderNr(3)]
    public string Password;
    
    public SNativeBLInfo(string Endpoints, string AuthToken, string Login, string Password) {
      this.Endpoints = Endpoints;
      this.AuthToken = AuthToken;
      this.Login = Login;
      this.Password = Password;
    }
  }
  
  /// <summary>
  /// Fps and Speed are plain floats, written in that order. Zero or negative values are not
  /// rejected here.
  /// </summary>
  [System.SerializableAttribute()]
  [System.Runtime.InteropServices.StructLayoutAttribute(System.Runtime.InteropServices.LayoutKind.Auto)]
  [Ch.Elca.Iiop.Idl.RepositoryIDAttribute("IDL:garvito.ru/MMSS/Export/STimelapseInfo:1.0")]
  [Ch.Elca.Iiop.Idl.IdlStructAttribute()]
  [Ch.Elca.Iiop.Idl.ExplicitSerializationOrdered()]
  public struct STimelapseInfo : Ch.Elca.Iiop.Idl.IIdlEntity {
    
    [Ch.Elca.Iiop.Idl.ExplicitSerializationOrderNr(0)]
    public float Fps;
    
    [Ch.Elca.Iiop.Idl.ExplicitSerializationOrderNr(1)]
    public float Speed;
    
    public STimelapseInfo(float Fps, float Speed) {
      this.Fps = Fps;
      this.Speed = Speed;
    }
  }
}
