/*
 * Tests XCommon's LZMA and pack helpers, file saving and hashing, TwUtil's path, file and timing
 * helpers, and FDBReader. Lzma writes raw bytes to a file, compresses them with CompressFileLZMA
 * and returns the packed bytes, which the decompression tests feed back in. The nested Fdb builder
 * writes values in the order FDBReader reads them, so each reader call consumes exactly the values
 * appended at the same position.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using System.Threading;
using ConfigReader;
using RalriVik;
using UnityEngine;
using Xunit;

public class ToolsTests : GameTest
{
    /// <summary>Compresses the bytes with CompressFileLZMA and returns the packed file's bytes.</summary>
    byte[] Lzma(byte[] raw, Action<long, long, long> progress = null)
    {
        string src = Path.Combine(Root, "raw.bin"), dst = Path.Combine(Root, "raw.zip");
        File.WriteAllBytes(src, raw);
        XCommon.ZIP.CompressFileLZMA(src, dst, progress);
        return File.ReadAllBytes(dst);
    }

    string P(string rel) => Path.Combine(Persistent, rel);

    [Fact]
    public void PackUnpacksOnThreadWithProgressIntoFolder()
    {
        // The multi-file payload is compressed, then unpacked in memory and written out under the
        // persistent folder.
        byte[] raw = Pack(("ui/a.txt", "alpha"), ("b.txt", "beta"));
        byte[] zip = Lzma(raw);
        var output = new MemoryStream();
        long done = 0;
        // Decompression runs on another thread; its callback stores the output size with
        // Interlocked. The test spins for up to 5 s until that reaches the raw length before
        // reading the stream.
        XCommon.ZIP.DecompresFileForPath(output, zip, (inSize, outSize) => Interlocked.Exchange(ref done, outSize));
        Assert.True(SpinWait.SpinUntil(() => Interlocked.Read(ref done) >= raw.Length, 5000));
        Assert.Equal(raw, output.ToArray());
        XCommon.ZIP.ReadOutFiles(output, Application.persistentDataPath + "/");
        Assert.Equal("alpha", File.ReadAllText(P("ui/a.txt")));
        Assert.Equal("beta", File.ReadAllText(P("b.txt")));
    }

    [Fact]
    public void PackEntryOutsideFolderIsSkipped()
    {
        // An entry that climbs out with .. must not be written outside the target folder, while
        // ok/in.txt is still extracted.
        byte[] zip = Lzma(Pack(("../evil.txt", "x"), ("ok/in.txt", "y")));
        XCommon.ZIP.DecompresFileForPath(zip, Application.persistentDataPath + "/");
        Assert.False(File.Exists(Path.Combine(Root, "evil.txt")));
        Assert.Equal("y", File.ReadAllText(P("ok/in.txt")));
    }

    [Fact]
    public void CompressedFileRoundTripsWithProgress()
    {
        byte[] raw = new byte[100000];
        new System.Random(1).NextBytes(raw);
        long[] last = null;
        // Only the last progress call is kept; both its total and its input size must equal
        // 100000.
        byte[] zip = Lzma(raw, (total, inSize, outSize) => last = new[] { total, inSize, outSize });
        Assert.Equal(new long[] { raw.Length, raw.Length }, new[] { last[0], last[1] });
        // The packed file stores the uncompressed length as an Int64 starting at byte 5, after the
        // 5 property bytes.
        Assert.Equal(raw.Length, BitConverter.ToInt64(zip, 5));
        string outFile = P("round.bin");
        XCommon.ZIP.DecompressFileLZMA(zip, outFile);
        Assert.Equal(raw, File.ReadAllBytes(outFile));
    }

    [Fact]
    public void SaveFileCreatesFolderAndReplacesFile()
    {
        string path = Application.persistentDataPath + "/new/dir/f.bin";
        XCommon.SaveFile(new byte[] { 1, 2, 3, 4 }, path);
        XCommon.SaveFile(new byte[] { 9 }, path);
        Assert.Equal(new byte[] { 9 }, File.ReadAllBytes(path));
        // Each byte becomes two uppercase hex digits, so 0x00, 0xAB, 0x10 give 00AB10; null gives
        // an empty string.
        Assert.Equal("00AB10", XCommon.byteToHexStr(new byte[] { 0, 0xAB, 0x10 }));
        Assert.Equal("", XCommon.byteToHexStr(null));
    }

    [Fact]
    public void Md5AndSha1MatchSystemHashes()
    {
        byte[] data = Encoding.UTF8.GetBytes("hash me");
        string file = P("h.txt");
        File.WriteAllBytes(file, data);
        // The expected digests are uppercase hex from System.Security.Cryptography; a missing file
        // gives an empty string.
        string md5 = Convert.ToHexString(System.Security.Cryptography.MD5.HashData(data));
        Assert.Equal(md5, XCommon.MD5.MD5File(file));
        Assert.Equal(md5, XCommon.MD5.MD5File(new MemoryStream(data)));
        Assert.Equal(Convert.ToHexString(System.Security.Cryptography.SHA1.HashData(data)), XCommon.MD5.SHA1File(file));
        Assert.Equal("", XCommon.MD5.MD5File(P("missing.txt")));
    }

    [Theory]
    [InlineData(RuntimePlatform.WindowsPlayer, "file://")]
    [InlineData(RuntimePlatform.IPhonePlayer, "file://")]
    [InlineData(RuntimePlatform.Android, "")]
    public void PathsPerPlatform(RuntimePlatform platform, string readOnlyPrefix)
    {
        Application.platform = platform;
        Assert.Equal(readOnlyPrefix + Application.streamingAssetsPath, TwUtil.GetReadOnlyPath());
        Assert.Equal("file:///" + Application.persistentDataPath, TwUtil.GetVarDataPath());
    }

    [Fact]
    public void WriteFileAppendsToPersistentTestTxt()
    {
        // Each call appends one line to test.txt in the persistent folder.
        TwUtil.WriteFile("one");
        TwUtil.WriteFile("two");
        Assert.Equal(new[] { "one", "two" }, File.ReadAllLines(P("test.txt")));
    }

    [Fact]
    public void SaveBytesToFileCreatesFoldersAndTruncates()
    {
        string path = Application.persistentDataPath + "/a/b/c.bin";
        TwUtil.SaveBytesToFile(path, new byte[] { 1, 2, 3, 4, 5 });
        // The shorter second write must truncate the file, leaving no trailing 3, 4, 5.
        TwUtil.SaveBytesToFile(path, new byte[] { 7, 8 });
        Assert.Equal(new byte[] { 7, 8 }, File.ReadAllBytes(path));
    }

    [Fact]
    public void GetBytesWithEndAddsOneOrTwoZeros()
    {
        // One terminating zero is added by default and two when the flag is true.
        Assert.Equal(new byte[] { 1, 2, 3, 0 }, TwUtil.GetBytesWithEnd(new byte[] { 1, 2, 3 }));
        Assert.Equal(new byte[] { 1, 2, 3, 0, 0 }, TwUtil.GetBytesWithEnd(new byte[] { 1, 2, 3 }, true));
    }

    [Fact]
    public void StopWatchMeasuresOnceFromBegin()
    {
        TwUtil.BeginWatch();
        Thread.Sleep(60);
        // Calling BeginWatch again restarts the clock, so only the 20 ms sleep counts; the range
        // allows for timer slack, and a second StopWatch gives 0.
        TwUtil.BeginWatch();
        Thread.Sleep(20);
        double ms = TwUtil.StopWatch();
        Assert.InRange(ms, 15, 79);
        Assert.Equal(0, TwUtil.StopWatch());
    }

    /// <summary>FDB data as FDBReader reads it: native-order numbers, strings as [uint16 len][bytes ^ 54].</summary>
    sealed class Fdb
    {
        readonly List<byte> bytes = new List<byte>();
        /// <summary>
        /// BitConverter uses the machine's byte order, which gives the native order the reader
        /// expects.
        /// </summary>
        public Fdb I(int v) { bytes.AddRange(BitConverter.GetBytes(v)); return this; }
        public Fdb F(float v) { bytes.AddRange(BitConverter.GetBytes(v)); return this; }
        public Fdb D(double v) { bytes.AddRange(BitConverter.GetBytes(v)); return this; }
        public Fdb S(string s)
        {
            byte[] b = Encoding.UTF8.GetBytes(s);
            // The length is the UTF-8 byte count, not the character count: "héllo" is 5 characters
            // but 6 bytes.
            bytes.AddRange(BitConverter.GetBytes((ushort)b.Length));
            foreach (byte x in b) bytes.Add((byte)(x ^ 54));
            return this;
        }
        public string Save(string path) { File.WriteAllBytes(path, bytes.ToArray()); return path; }
    }

    [Fact]
    public void FdbReaderReadsFieldsArraysAndTables()
    {
        // Arrays and maps start with an int count. Nested maps repeat this per level: count 1, key
        // "k", count 1, key 0.5, count 1, key 3, value 30.
        string path = new Fdb().I(-7).F(1.5f).D(2.25).S("héllo").S("")
            .I(2).D(0.5).D(-3)                       // double array
            .I(2).S("a").S("bc")                     // string array
            .I(2).I(1).I(10).I(2).I(20)              // int -> int
            .I(1).S("k").I(1).F(0.5f).I(1).I(3).I(30) // string -> float -> int -> int
            .Save(P("t.fdb"));
        var r = new FDBReader();
        Assert.True(r.init(path));
        Assert.Equal(-7, r.read_int());
        Assert.Equal(1.5f, r.read_float());
        Assert.Equal(2.25, r.read_double());
        Assert.Equal("héllo", r.read_string());
        Assert.Equal("", r.read_string());
        Assert.Equal(new[] { 0.5, -3 }, r.read_double_array());
        Assert.Equal(new[] { "a", "bc" }, r.read_string_array());
        Assert.Equal(new Dictionary<int, int> { [1] = 10, [2] = 20 }, r.read_int_unique());
        Assert.Equal(30, r.read_string_float_int_primary()["k"][0.5f][3]);
    }

    [Fact]
    public void SecondFdbInitIsRefusedAndKeepsFirstTable()
    {
        var r = new FDBReader();
        Assert.True(r.init(new Fdb().I(1).I(2).Save(P("a.fdb"))));
        Assert.Equal(1, r.read_int());
        // A second init on the same reader returns false and keeps the position in a.fdb, so the
        // next read returns 2.
        Assert.False(r.init(new Fdb().I(9).I(9).Save(P("b.fdb"))));
        Assert.Equal(2, r.read_int());
        // Initialising a fresh reader with an empty file throws a plain Exception.
        Assert.Throws<Exception>(() => new FDBReader().init(new Fdb().Save(P("empty.fdb"))));
    }
}
