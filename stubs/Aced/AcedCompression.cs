// Stand-in for the Aced.Compression library, which no package registry serves. It keeps only the
// members that LogStorage and SendBadLogs call, and hands the work on to the framework's
// DeflateStream, so what it writes is not the original library's format.
using System.IO;
using System.IO.Compression;

namespace Aced.Compression
{
    public enum AcedCompressionLevel
    {
        Maximum
    }

    public class AcedDeflator
    {
        public static readonly AcedDeflator Instance = new AcedDeflator();

        /// <summary>
        /// Compresses Length bytes of Source from Index. The result has BeforeGap free bytes before
        /// the compressed data and AfterGap free bytes after it.
        /// </summary>
        public byte[] Compress(byte[] Source, int Index, int Length, AcedCompressionLevel Level, int BeforeGap, int AfterGap)
        {
            MemoryStream Result = new MemoryStream();
            Result.Write(new byte[BeforeGap], 0, BeforeGap);
            using (DeflateStream Deflate = new DeflateStream(Result, CompressionLevel.Optimal, true))
            {
                Deflate.Write(Source, Index, Length);
            }
            Result.Write(new byte[AfterGap], 0, AfterGap);
            return Result.ToArray();
        }
    }

    public class AcedInflator
    {
        public static readonly AcedInflator Instance = new AcedInflator();

        /// <summary>
        /// Gives back the bytes that Compress was given, from compressed data starting at
        /// SourceIndex, with BeforeGap free bytes before them and AfterGap after them.
        /// </summary>
        public byte[] Decompress(byte[] Source, int SourceIndex, int BeforeGap, int AfterGap)
        {
            MemoryStream Result = new MemoryStream();
            Result.Write(new byte[BeforeGap], 0, BeforeGap);
            using (DeflateStream Inflate = new DeflateStream(new MemoryStream(Source, SourceIndex, Source.Length - SourceIndex), CompressionMode.Decompress))
            {
                Inflate.CopyTo(Result);
            }
            Result.Write(new byte[AfterGap], 0, AfterGap);
            return Result.ToArray();
        }
    }
}
