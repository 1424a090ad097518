/*
 * Decodes one text overlay from a little-endian binary record into a TextObject. The record holds
 * the text, its rectangle, opacity, color and font, plus highlight keywords whose background
 * settings follow in a second block. It is copied into a reusable managed buffer and read with a
 * BinaryReader, and any failure is logged and rethrown.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Drawing;
using System.Runtime.InteropServices;
using System.Web.Script.Serialization;
using System.IO;

using garvito.ngp.Common;
using garvito.ngp.Common.Logging;


namespace garvito.ngp.mmss.Monitor
{
    internal class CTextDataDeserializerImpl: ITextDataDeserializer
    {
        /// <summary>
        /// Shared by every call, so one instance must not decode on two threads at once. A record
        /// longer than 65535 bytes makes Marshal.Copy throw.
        /// </summary>
        private byte[] _buffer = new byte[65535];

        private JavaScriptSerializer _serializer = new JavaScriptSerializer();

        public TextObject Deserialize(IntPtr buffer, int length)
        {
            // The keyword list is created up front, so a record with zero keywords yields an empty
            // list rather than null.
            TextObject textObject = default(TextObject);
            textObject.format = default(TextFormat);
            textObject.format.keyWords = new List<KeyWord>();

            try
            {
                Marshal.Copy(buffer, _buffer, 0, length);

                using (BinaryReader reader = new BinaryReader(new MemoryStream(_buffer, 0, length), Encoding.UTF8))
                {
                    // Strings are length-prefixed: a 32-bit byte count here (16-bit for the font
                    // family and keywords), followed by that many UTF-8 bytes.
                    uint sampleLength = reader.ReadUInt32();
                    textObject.sampleText = Encoding.UTF8.GetString(reader.ReadBytes((int)sampleLength));
                    // Four doubles, narrowed to float, in the argument order of
                    // ReadOnlyRectangleF.
                    textObject.format.position = new ReadOnlyRectangleF(
                        (float)reader.ReadDouble(),
                        (float)reader.ReadDouble(),
                        (float)reader.ReadDouble(),
                        (float)reader.ReadDouble());
                    textObject.format.opacity = reader.ReadDouble();
                    textObject.format.color = Color.FromArgb(-(int)reader.ReadUInt32());

                    ushort familyLength = reader.ReadUInt16();
                    string family = Encoding.UTF8.GetString(reader.ReadBytes((int)familyLength));
                    uint style = reader.ReadUInt32();
                    float size = (float)reader.ReadDouble();

                    // FontFamily throws ArgumentException for a family that is not installed,
                    // which is then logged and rethrown.
                    textObject.format.font = new Font(new FontFamily(family), size, (FontStyle)style);

                    ushort keywordsCount = reader.ReadUInt16();

                    for (ushort i = 0; i < keywordsCount; i++)
                    {
                        KeyWord keyWord = default(KeyWord);

                        ushort keywordLength = reader.ReadUInt16();
                        keyWord.text = Encoding.UTF8.GetString(reader.ReadBytes((int)keywordLength));
                        keyWord.isCaseSensitive = reader.ReadBoolean();
                        keyWord.isForFullString = reader.ReadBoolean();
                        keyWord.color = Color.FromArgb(-reader.ReadInt32());

                        textObject.format.keyWords.Add(keyWord);
                    }

                    // The background color and flag for each keyword come after all the keywords'
                    // first parts, so they are read in a second loop in the same order.
                    for (ushort i = 0; i < keywordsCount; i++)
                    {
                        KeyWord keyWord = textObject.format.keyWords[i];

                        keyWord.colorBackground = Color.FromArgb(-reader.ReadInt32());
                        keyWord.colorBackgroundEnabled = reader.ReadBoolean();

                        // KeyWord is a struct, so the modified copy must be written back into the
                        // list or the change is lost.
                        textObject.format.keyWords[i] = keyWord;
                    }
                }
            }
            catch (Exception ex)
            {
                // Reading past the copied length throws EndOfStreamException, which also lands
                // here.
                Log.Error(ex);
                throw;
            }

            return textObject;
        }
    }
}
