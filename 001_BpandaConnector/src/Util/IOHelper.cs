/*
 * Provides file helpers: one detects a text file's encoding, and the other reads a file's raw
 * bytes.
 */
using System;
using System.IO;
using System.Text;

namespace SOLNONEX.Innovator.Plugins.BpandaConnector.Util
{
    class IOHelper
    {
        /// <summary>
        /// Reads the whole file with a UTF-8 decoder that throws on invalid bytes. A byte order
        /// mark can switch the detected encoding, for example to UTF-16. If decoding fails,
        /// ISO-8859-1 is returned. Errors when opening the file occur outside the try and reach the
        /// caller.
        /// </summary>
        internal static Encoding GetEncoding(string fileName)
        {

            Encoding utf8EncodingVar = Encoding.GetEncoding("utf-8", new EncoderExceptionFallback(), new DecoderExceptionFallback());

            Encoding result;
            using (var reader = new StreamReader(fileName, utf8EncodingVar, true))
            {
                try
                {
                    while (!reader.EndOfStream)
                    { reader.ReadLine(); }
                    result = reader.CurrentEncoding;
                }
                catch (Exception)
                {
                    result = Encoding.GetEncoding("iso-8859-1");
                }
                reader.BaseStream.Seek(0, SeekOrigin.Begin);
            }
            return result;
        }

        public static byte[] EncodeToByteArray(string zipPath)
        {
            return File.ReadAllBytes(zipPath);
        }
    }
}
