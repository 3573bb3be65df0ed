// Stand-in for the LZMA SDK's coder classes (SevenZip.Compression.LZMA Encoder/Decoder and
// SevenZip.CoderPropID): the compression itself is handed to SharpCompress's LzmaStream. The
// Encoder writes the 5 LZMA property bytes (lc/lp/pb byte, 4-byte little-endian dictionary size)
// and both coders report progress through the game's own SevenZip.ICodeProgress.
using System;
using System.IO;
using SharpCompress.Compressors.LZMA;

namespace SevenZip
{
    /// <summary>Coder property ids; the stand-in's Encoder honours DictionarySize.</summary>
    public enum CoderPropID
    {
        DictionarySize
    }
}

namespace SevenZip.Compression.LZMA
{
    static class LzmaCopy
    {
        /// <summary>
        /// Copies up to size bytes (all when size is negative) in 64 KiB chunks, calling report (if
        /// any) after each chunk; the coders report once more when their output is complete.
        /// </summary>
        public static void Copy(Stream from, Stream to, long size, Action report)
        {
            byte[] buffer = new byte[1 << 16];
            long left = size < 0 ? long.MaxValue : size;
            int n;
            while (left > 0 && (n = from.Read(buffer, 0, (int)Math.Min(buffer.Length, left))) > 0)
            {
                to.Write(buffer, 0, n);
                left -= n;
                if (report != null)
                {
                    report();
                }
            }
        }

        /// <summary>Progress reporter counting bytes from the streams' current positions.</summary>
        public static Action Reporter(Stream inStream, Stream outStream, ICodeProgress progress)
        {
            if (progress == null)
            {
                return null;
            }
            long inStart = Position(inStream);
            long outStart = Position(outStream);
            return () => progress.SetProgress(Position(inStream) - inStart, Position(outStream) - outStart);
        }

        static long Position(Stream s)
        {
            return s.CanSeek ? s.Position : 0;
        }
    }

    public class Encoder : ISetCoderProperties, IWriteCoderProperties
    {
        int dictionarySize = 1 << 22;

        public void SetCoderProperties(CoderPropID[] propIDs, object[] properties)
        {
            for (int i = 0; i < propIDs.Length; i++)
            {
                if (propIDs[i] == CoderPropID.DictionarySize)
                {
                    dictionarySize = Convert.ToInt32(properties[i]);
                }
            }
        }

        /// <summary>Writes the 5 property bytes exactly as SharpCompress's encoder reports them.</summary>
        public void WriteCoderProperties(Stream outStream)
        {
            using (LzmaStream probe = new LzmaStream(Properties(false), false, Stream.Null))
            {
                outStream.Write(probe.Properties, 0, probe.Properties.Length);
            }
        }

        /// <summary>
        /// Compresses inSize bytes of inStream (all of it when negative) into outStream, without the
        /// property bytes. An end marker is written only when inSize is unknown (negative).
        /// </summary>
        public void Code(Stream inStream, Stream outStream, long inSize, long outSize, ICodeProgress progress)
        {
            Action report = LzmaCopy.Reporter(inStream, outStream, progress);
            using (LzmaStream lzma = new LzmaStream(Properties(inSize < 0), false, outStream))
            {
                LzmaCopy.Copy(inStream, lzma, inSize, report);
            }
            if (report != null)
            {
                report();
            }
        }

        LzmaEncoderProperties Properties(bool endMarker)
        {
            return new LzmaEncoderProperties(endMarker, dictionarySize);
        }
    }

    public class Decoder : ISetDecoderProperties
    {
        byte[] properties;

        public void SetDecoderProperties(byte[] properties)
        {
            if (properties == null || properties.Length < 5)
            {
                throw new ArgumentException("LZMA decoder properties need 5 bytes");
            }
            this.properties = (byte[])properties.Clone();
        }

        /// <summary>
        /// Decompresses outSize bytes (up to the end marker when negative) from inStream into
        /// outStream. As in the SDK, inSize is not used: the output size bounds the work.
        /// </summary>
        public void Code(Stream inStream, Stream outStream, long inSize, long outSize, ICodeProgress progress)
        {
            if (properties == null)
            {
                throw new InvalidOperationException("SetDecoderProperties was not called");
            }
            Action report = LzmaCopy.Reporter(inStream, outStream, progress);
            LzmaCopy.Copy(new LzmaStream(properties, inStream, -1, outSize), outStream, outSize, report);
            if (report != null)
            {
                report();
            }
        }
    }
}
