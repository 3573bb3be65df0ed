/*
 * Checks that TwKVconfig loads a key=value conf file and then a language CSV chosen from the
 * system language. They also check that it reports completion through the Init callback and serves
 * text by numeric id, optionally formatted. The language is set back in Dispose because several
 * tests change it.
 */
using System.IO;
using System.Text;
using RalriVik;
using UnityEngine;
using Xunit;

public class ConfigTests : GameTest
{
    public override void Dispose()
    {
        Application.systemLanguage = SystemLanguage.English; // not reset by GameTest
        base.Dispose();
    }

    bool m_Done;

    /// <summary>
    /// The callback sets m_Done. Off Android the tests assert it right after Init returns, which
    /// shows loading finishes inside the call there.
    /// </summary>
    void Init() => TwKVconfig.Init(() => m_Done = true);

    // Off Android the files are read at once; on Android through a coroutine (lines split on '\n').
    [Theory]
    [InlineData(RuntimePlatform.WindowsPlayer)]
    [InlineData(RuntimePlatform.Android)]
    public void ReadsConfThenLanguageFile(RuntimePlatform platform)
    {
        Application.platform = platform;
        // "#s", "#e" and "; comment" produce no entries, and "001" reads as id 1. A tab also
        // separates id from value, so "2\tA=B" keeps the '=' in "A=B". Surrounding spaces and one
        // pair of enclosing quotes are stripped, but inner quotes stay.
        WriteConfig("conf.conf", "#s", "; comment", "001=Hello", "2\tA=B", "3=\"Quoted\"", "4= spaced ", "5=conf", "7= \"Q\"", "8=Say \"hi\"", "#e");
        WriteConfig("english.csv", "#s", "5=english", "6={0} of {1}", "#e");
        ITwCoroutine.BindCoroutineClass(new GameObject("host"));

        Init();
        RunUntil(() => m_Done);
        Assert.Equal("Hello", TwKVconfig.GetStrById(1));
        Assert.Equal("A=B", TwKVconfig.GetStrById(2));
        Assert.Equal("Quoted", TwKVconfig.GetStrById(3));
        Assert.Equal("spaced", TwKVconfig.GetStrById(4));
        Assert.Equal("Q", TwKVconfig.GetStrById(7));
        Assert.Equal("Say \"hi\"", TwKVconfig.GetStrById(8));
        // Id 5 is in both files, and the language file's value wins.
        Assert.Equal("english", TwKVconfig.GetStrById(5));
        // The stored value is used as a format string, so "{0} of {1}" with 2 and 5 gives "2 of
        // 5".
        Assert.Equal("2 of 5", TwKVconfig.GetStrById(6, 2, 5));
    }

    [Fact]
    public void PersistentCopyIsReadFirst()
    {
        WriteConfig("conf.conf", "1=shipped");
        WriteConfig("english.csv", "2=shipped");
        // The persistent copy is written as UTF-16 and replaces the shipped conf.conf. The
        // language CSV still comes from the shipped folder.
        File.WriteAllText(Path.Combine(Persistent, "conf.conf"), "1=updated", Encoding.Unicode);

        Init();
        Assert.True(m_Done);
        Assert.Equal("updated", TwKVconfig.GetStrById(1));
        Assert.Equal("shipped", TwKVconfig.GetStrById(2));
    }

    [Fact]
    public void AndroidReadsAnEntryOnTheFirstLine()
    {
        Application.platform = RuntimePlatform.Android;
        WriteConfig("conf.conf", "1=first");
        WriteConfig("english.csv", "2=b");
        ITwCoroutine.BindCoroutineClass(new GameObject("host"));

        Init();
        RunUntil(() => m_Done);
        Assert.Equal("first", TwKVconfig.GetStrById(1));
    }

    [Fact]
    public void MissingLanguageFileStillFinishes()
    {
        // No french file exists, yet Init still calls back and the conf entries remain readable.
        Application.systemLanguage = SystemLanguage.French;
        WriteConfig("conf.conf", "1=conf");

        Init();
        Assert.True(m_Done);
        Assert.Equal("conf", TwKVconfig.GetStrById(1));
    }

    [Fact]
    public void ChineseVariantsReadChineseCsv()
    {
        // ChineseTraditional maps to chinese.csv, the same file the test name gives for all
        // Chinese variants.
        Application.systemLanguage = SystemLanguage.ChineseTraditional;
        WriteConfig("conf.conf", "1=conf");
        WriteConfig("chinese.csv", "2=zh");

        Init();
        Assert.Equal("zh", TwKVconfig.GetStrById(2));
    }

    [Fact]
    public void UnknownIdGivesUnknown()
    {
        WriteConfig("conf.conf", "1=a {x}");
        WriteConfig("english.csv", "2=b");

        Init();
        // An id with no entry yields "Unknown:" followed by the id.
        Assert.Equal("Unknown:77", TwKVconfig.GetStrById(77));
        Assert.Equal("Unknown:1", TwKVconfig.GetStrById(1)); // a value that isn't a valid format string
    }
}
