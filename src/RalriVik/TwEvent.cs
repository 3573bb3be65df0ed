using System;

namespace RalriVik
{
    /// <summary>
    /// Event ids as the int the event channels take.
    /// </summary>
    public static class TwEvent
    {
        public static int INT_PARAM(Enum evt)
        {
            return Convert.ToInt32(evt);
        }

        public static class EventID
        {
            /// <summary>
            /// Fired by TwRoot on its channel once its subsystems are up.
            /// </summary>
            public const int E_OnLanguageChanged = (int)TwShell.Event.InitFinsh;
        }
    }

    /// <summary>
    /// Loader event ids on the TwLoader channel, as ITwLoader.EVENT_TYPE.
    /// </summary>
    public static class TwLoadStatus
    {
        public const int 加载资源开始 = (int)ITwLoader.EVENT_TYPE.START_LOAD_ABS;
        public const int 加载资源结束 = (int)ITwLoader.EVENT_TYPE.BASE_ASSET_OVER;
        public const int 加载脚本开始 = (int)ITwLoader.EVENT_TYPE.SCRIPT_LOAD;
        public const int 加载脚本结束 = (int)ITwLoader.EVENT_TYPE.SCRIPT_LOAD_OVER;
        public const int 打包加载资源文件进度 = (int)ITwLoader.EVENT_TYPE.PACK_BUILD;
        public const int 加密资源文件进度 = (int)ITwLoader.EVENT_TYPE.LOAD_PACK;
        public const int 解密资源文件 = (int)ITwLoader.EVENT_TYPE.PACK_DEC;
    }
}
