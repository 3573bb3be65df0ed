/*
 * Tests the game's audio calls on ITwAudio against a scene holding a GameMain object, whose
 * AudioSource the TwAudio singleton is initialised with, and two silent WAV clips written under
 * the streaming sound folder. Each test calls ITwAudio and then inspects the AudioSources in the
 * scene. Sound turns the id a Play call returns back into its GameObject, or null once that object
 * is gone. Engine.Step, Engine.Run and RunUntil advance frames, because stopped or finished sounds
 * are removed on later frames rather than at once.
 */
using System.IO;
using System.Linq;
using System.Reflection;
using RalriVik;
using UnityEngine;
using Xunit;

public class AudioTests : GameTest
{
    /// <summary>
    /// The AudioSource on GameMain; the background-music test expects every BGM call to act on this
    /// source.
    /// </summary>
    readonly AudioSource bgm;

    public AudioTests()
    {
        GameObject main = new GameObject("GameMain");
        bgm = main.AddComponent<AudioSource>();
        Singleton<TwAudio>.Instance.Init(main);
        // At 1000 bytes a second, 2000 bytes make the 2-second clip checked in the BGM test, and
        // 100 bytes make a 0.1-second "hit", short enough for non-looping sounds to end inside
        // RunUntil's limit.
        Wav("bgm", 2000);
        Wav("hit", 100);
    }

    /// <summary>A silent WAV file (PCM, mono, 8 bits) of 1000 bytes a second.</summary>
    void Wav(string name, int bytes)
    {
        Directory.CreateDirectory(Path.Combine(Streaming, "sound"));
        using var w = new BinaryWriter(File.Create(Path.Combine(Streaming, "sound", name + ".wav")));
        w.Write("RIFF"u8);
        // RIFF size is the 36 header bytes that follow it ("WAVE", the 8-byte fmt header, 16 fmt
        // bytes, the 8-byte data header) plus the sample bytes.
        w.Write(36 + bytes);
        w.Write("WAVEfmt "u8);
        // The five little-endian ints form the fmt chunk: size 16; format 1 (PCM) with 1 channel;
        // 1000 samples a second; 1000 bytes a second; block align 1 with 8 bits per sample.
        foreach (int v in new[] { 16, 0x10001, 1000, 1000, 0x80001 })
        {
            w.Write(v);
        }
        w.Write("data"u8);
        w.Write(bytes);
        w.Write(new byte[bytes]);
    }

    /// <summary>
    /// Matches the returned id against GetInstanceID, so a destroyed sound object gives null.
    /// </summary>
    static GameObject Sound(int id) => Object.FindObjectsOfType(typeof(AudioSource)).Cast<AudioSource>()
        .Select(a => a.gameObject).FirstOrDefault(g => g.GetInstanceID() == id);

    [Fact]
    public void BgmExchangesPlaysPausesStopsAndStepsVolume()
    {
        ITwAudio.ExchangeBGM("bgm");
        // A name with no file leaves the current clip in place, which is why the length is still
        // 2.
        ITwAudio.ExchangeBGM("nope");
        Assert.Equal(2f, bgm.clip.length);
        ITwAudio.PlayBGM();
        Assert.True(bgm.isPlaying && bgm.loop);
        ITwAudio.PauseBGM();
        Assert.False(bgm.isPlaying);
        ITwAudio.PlayBGM();
        ITwAudio.StopBGM();
        Assert.False(bgm.isPlaying);
        // The volume assertions imply 0.1 steps: 1 minus 3 steps gives 0.7 (checked to 4 places,
        // since float tenths are inexact), 5 increases stop at 1, and 11 decreases stop at 0
        // rather than going negative.
        for (int i = 0; i < 3; i++)
        {
            ITwAudio.ReduceVolumeBGM();
        }
        Assert.Equal(0.7f, bgm.volume, 4);
        for (int i = 0; i < 5; i++)
        {
            ITwAudio.IncreaseVolumeBGM();
        }
        Assert.Equal(1f, bgm.volume);
        for (int i = 0; i < 11; i++)
        {
            ITwAudio.ReduceVolumeBGM();
        }
        Assert.Equal(0f, bgm.volume);
    }

    [Fact]
    public void SoundsPlayAtPointOrFollowParentAndEndAfterTheirClip()
    {
        int id = ITwAudio.Play("hit", new Vector3(1, 2, 3), 0.5f);
        GameObject parent = new GameObject("P");
        parent.transform.position = new Vector3(5, 0, 0);
        int follow = ITwAudio.Play("hit", parent.transform);
        AudioSource at = Sound(id).GetComponent<AudioSource>();
        Assert.True(at.isPlaying);
        Assert.Equal(0.5f, at.volume);
        Assert.Equal(new Vector3(1, 2, 3), at.transform.position);
        Assert.Same(parent.transform, Sound(follow).transform.parent);
        Assert.Equal(new Vector3(5, 0, 0), Sound(follow).transform.position);
        // One Step after Stop the object still exists; RunUntil then waits, up to its limit of 2,
        // for it and the followed sound, which ends after its 0.1-second clip.
        ITwAudio.Stop(id);
        Engine.Step();
        Assert.NotNull(Sound(id));
        RunUntil(() => Sound(id) == null && Sound(follow) == null, 2);
    }

    [Fact]
    public void LoopingSoundLastsUntilStop()
    {
        // Looping: after 0.2 s, twice the clip length, the sound must still be playing.
        int id = ITwAudio.Play("hit", Vector3.zero, 1, true);
        Engine.Run(0.2f);
        Assert.True(Sound(id).GetComponent<AudioSource>().isPlaying);
        ITwAudio.Stop(id);
        Engine.Step();
        Assert.Null(Sound(id));
    }

    [Fact]
    public void PreloadedSoundPlaysFromPoolUntilClearPool()
    {
        // Reads the private m_PoolMgr field by reflection to count the pooled objects under its
        // transform.
        Transform pool = ((GameObject)typeof(TwAudio).GetField("m_PoolMgr", BindingFlags.NonPublic | BindingFlags.Instance)
            .GetValue(Singleton<TwAudio>.Instance)).transform;
        // Preloading the same name twice and an unknown name must leave just one pooled entry.
        ITwAudio.PreLoad("hit");
        ITwAudio.PreLoad("hit");
        ITwAudio.PreLoad("nope");
        Assert.Equal(1, pool.childCount);
        // A pooled sound is cloned, hence "(Clone)"; after ClearPool and a Step, Play builds a
        // fresh "Audio:hit" instead.
        Assert.Equal("Audio:hit(Clone)", Sound(ITwAudio.Play("hit", Vector3.zero)).name);
        ITwAudio.ClearPool();
        Engine.Step();
        Assert.Equal(0, pool.childCount);
        Assert.Equal("Audio:hit", Sound(ITwAudio.Play("hit", Vector3.zero)).name);
    }

    [Fact]
    public void UnknownSoundReturnsZero()
    {
        // An unknown clip returns 0 and creates no AudioSource, so only GameMain's remains.
        Assert.Equal(0, ITwAudio.Play("nope", Vector3.zero));
        Assert.Single(Object.FindObjectsOfType(typeof(AudioSource)));
    }
}
