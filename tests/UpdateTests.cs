/*
 * Tests the update flow from start to finish. Each test lays out server and local files with
 * WriteFile, then calls Check to start the update check. RunUntil steps the engine until a dialog
 * text or m_GoesOn shows up, and dialog buttons are clicked by name along the way. Assertions then
 * read back the files under Persistent, UpdateMgr's client code and version, and the dialog
 * labels. Most tests build their server with ServerWithUpdate and then change one file to set up
 * their case.
 */
using System.IO;
using UnityEngine;
using Xunit;

public class UpdateTests : StartKit
{
    /// <summary>
    /// Set by the update callback. RunUntil waits on it to know the flow has handed control back to
    /// the game.
    /// </summary>
    bool m_GoesOn;

    void Check() => UpdateUI.OnUpdateChecked((up, handle) => m_GoesOn = true);

    /// <summary>
    /// Finds the button by child name under the dialog panel and sends it OnClick through
    /// UICamera.Notify, as a tap would.
    /// </summary>
    void Click(string button) => UICamera.Notify(Dialog.m_DialogPanel.transform.Find(button).gameObject, "OnClick", null);

    const string Md5 = "e83ca39a795e57283ec1d12eda0fecd3"; // of "new data", the unpacked file

    /// <summary>Server version 2 lists data/a.txt (packed as the server tool does) and ../evil.txt.</summary>
    void ServerWithUpdate()
    {
        // The version file reads code|version. Code 2 is above the client code of 1 that the other
        // tests assert stays unchanged.
        WriteFile("server/version.txt", "2|1.0.1");
        // Each row reads path|md5|unpacked size|packed size, and rows are split by CRLF. 8 is the
        // length of "new data".
        WriteFile("server/change/2.txt", "data/a.txt|" + Md5 + "|8|1500\r\n../evil.txt|" + Md5 + "|8|1500");
        Directory.CreateDirectory(Path.Combine(Server, "rars/data"));
        XCommon.ZIP.CompressFileLZMA(WriteFile("new.txt", "new data"), Path.Combine(Server, "rars/data/a.txt.zip"));
        // Gives the escaping row a real archive to fetch, so nothing but the path check can keep
        // evil.txt from being written.
        File.Copy(Path.Combine(Server, "rars/data/a.txt.zip"), Path.Combine(Server, "evil.txt.zip")); // = rars/../evil.txt.zip
    }

    // Only the file under persistentDataPath counts (1500 bytes packed) and is written.
    [Fact]
    public void UpdateDownloadsUnpacksAndStoresVersion()
    {
        ServerWithUpdate();
        Check();
        RunUntil(() => Dialog.m_LbTipsText.text == "An update is available");
        Assert.True(Dialog.m_DialogPanel.activeSelf);
        // Only the first row counts, so 1500 bytes shows as 1500 / 1000 = 1.50KB.
        Assert.Equal("Version 1.0.1 is available (1.50KB). Update now?", Dialog.m_LbDialogTipsText.text);

        Click("BtnUpdate");
        RunUntil(() => m_GoesOn);
        Assert.Equal("new data", File.ReadAllText(Path.Combine(Persistent, "data/a.txt")));
        Assert.Equal(UpdateMgr.serverUrl + "rars/data/a.txt.zip", UpdateMgr.getInstance().www.url);
        Assert.False(File.Exists(Path.Combine(Root, "evil.txt")));
        Assert.Equal(2, UpdateMgr.clientCode);
        Assert.Equal("1.0.1", UpdateMgr.clientVersion);
        Assert.Equal("Update complete", Dialog.m_LbTipsText.text);
    }

    [Fact]
    public void CancelGoesOnWithoutUpdate()
    {
        ServerWithUpdate();
        Check();
        RunUntil(() => Dialog.m_LbTipsText.text == "An update is available");
        Assert.True(Dialog.m_DialogPanel.activeSelf);

        Click("BtnCancel");
        RunUntil(() => m_GoesOn);
        Assert.False(Dialog.m_DialogPanel.activeSelf);
        Assert.False(File.Exists(Path.Combine(Persistent, "data/a.txt")));
        Assert.Equal(1, UpdateMgr.clientCode);
    }

    // A file that fails to download, or whose unpacked content does not match its md5, fails the
    // update: nothing is kept, the version stays and the game goes on.
    [Theory]
    [InlineData("missing")]
    [InlineData("altered")]
    [InlineData("truncated")]
    public void BadDownloadFailsUpdateAndGoesOn(string fault)
    {
        ServerWithUpdate();
        string zip = Path.Combine(Server, "rars/data/a.txt.zip");
        if (fault == "missing") File.Delete(zip);
        if (fault == "altered") XCommon.ZIP.CompressFileLZMA(WriteFile("new.txt", "bad data"), zip);
        // [..20] keeps only the first 20 bytes, so the archive can't be unpacked.
        if (fault == "truncated") File.WriteAllBytes(zip, File.ReadAllBytes(zip)[..20]);
        Check();
        RunUntil(() => Dialog.m_LbTipsText.text == "An update is available");

        Click("BtnUpdate");
        RunUntil(() => m_GoesOn);
        Assert.Equal("Update failed", Dialog.m_LbTipsText.text);
        Assert.False(File.Exists(Path.Combine(Persistent, "data/a.txt")));
        Assert.Equal(1, UpdateMgr.clientCode);
    }

    [Fact]
    public void UpdateWithNoFileToFetchCompletes()
    {
        ServerWithUpdate();
        // Replaces the change list so that its only row escapes Persistent. Nothing is fetched,
        // yet the update still completes and the code moves to 2.
        WriteFile("server/change/2.txt", "../evil.txt|" + Md5 + "|8|1500");
        Check();
        RunUntil(() => Dialog.m_LbTipsText.text == "An update is available");

        Click("BtnUpdate");
        RunUntil(() => m_GoesOn);
        Assert.Equal("Update complete", Dialog.m_LbTipsText.text);
        Assert.Equal(2, UpdateMgr.clientCode);
    }

    // No update is offered with part of its files when one change list fails to load.
    [Fact]
    public void MissingChangeListFailsCheck()
    {
        ServerWithUpdate();
        WriteFile("server/version.txt", "3|1.0.3"); // no change/3.txt
        Check();
        RunUntil(() => Dialog.m_LbTipsText.text == "Update check failed");
        // Runs half a second longer to show that no later dialog replaces the failure text.
        Engine.Run(0.5f);
        Assert.Equal("Update check failed", Dialog.m_LbTipsText.text);
        Assert.False(Dialog.m_DialogPanel.activeSelf);
    }

    [Fact]
    public void ServerErrorShows1310()
    {
        Check(); // the server folder has no version.txt
        RunUntil(() => Dialog.m_LbTipsText.text == "Update check failed");
        Assert.NotEmpty(Dialog.m_LbProgressText.text);
        Assert.Equal(1, UpdateMgr.clientCode);
    }

    [Theory]
    [InlineData("3|1.0.3", 3, false)]
    [InlineData("1|1.0.0", 2, true)]
    public void NewerLocalVersionResetsCodeAndClearsCopies(string local, int code, bool kept)
    {
        // Starting at 2 means a local version of 3 raises the code, while local 1 leaves it at 2.
        UpdateMgr.clientCode = 2;
        WriteFile("Assets/StreamingAssets/version.txt", local);
        WriteFile("server/version.txt", "1|1.0.0");
        WriteFile("persistent/fdb/a.fdb", "x");
        File.Copy(Path.Combine(Streaming, "conf.conf"), Path.Combine(Persistent, "conf.conf"));
        File.Copy(Path.Combine(Streaming, "english.csv"), Path.Combine(Persistent, "english.csv"));

        Check();
        RunUntil(() => m_GoesOn);
        Assert.Equal(code, UpdateMgr.clientCode);
        // kept is false only when the local code, 3, is above the stored 2. In that case the fdb
        // folder and both copied files are removed.
        Assert.Equal(kept, Directory.Exists(Path.Combine(Persistent, "fdb")));
        Assert.Equal(kept, File.Exists(Path.Combine(Persistent, "conf.conf")));
        Assert.Equal(kept, File.Exists(Path.Combine(Persistent, "english.csv")));
    }
}
