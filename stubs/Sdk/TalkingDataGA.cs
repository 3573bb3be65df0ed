// Stand-in for the TalkingData game analytics SDK (TalkingDataGA): nothing is sent; the start
// call's ids are kept.
public static class TalkingDataGA
{
    public static string AppId { get; private set; }
    public static string ChannelId { get; private set; }

    public static void OnStart(string appId, string channelId)
    {
        AppId = appId;
        ChannelId = channelId;
    }
}
