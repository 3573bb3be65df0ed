/*
 * Static helpers. They build file URLs for the read-only streaming folder and the writable
 * persistent folder, append text or write bytes to files, pad a byte array with zero terminator
 * bytes, and time a span with one shared stopwatch. The load flags and IsDebug are plain static
 * values.
 */
using System.Diagnostics;
using System.IO;

namespace RalriVik
{
    /// <summary>
    /// 小工具
    /// </summary>
    public static class TwUtil
    {
        private static bool _bLoadForDll = false;
        public static bool bLoadForLSharp = false;
        public static bool bLoadForDll
        {
            get { return _bLoadForDll; }
            set { _bLoadForDll = value; }
        }
     
        /// <summary>
        /// 是否偵錯模式
        /// </summary>
        public static bool IsDebug = false;

        /// <summary>
        /// 取得唯讀路徑
        /// </summary>
        /// <returns></returns>
        public static string GetReadOnlyPath()
        {
            string path = "file://";

            //安卓模式
            if (UnityEngine.Application.platform == UnityEngine.RuntimePlatform.Android)
            {
                //取得jar檔路徑 並故取得內檔案了                
                return UnityEngine.Application.streamingAssetsPath;                
            }
            else if(UnityEngine.Application.platform == UnityEngine.RuntimePlatform.IPhonePlayer)
            {
                return path + UnityEngine.Application.streamingAssetsPath;
            }

            //PC or MAC
            return path + UnityEngine.Application.streamingAssetsPath;
        }
        /// <summary>
        /// 取得數據路徑
        /// </summary>
        /// <returns></returns>
        public static string GetVarDataPath()
        {
            string path = "file:///";

            //安卓模式
            if (UnityEngine.Application.platform == UnityEngine.RuntimePlatform.Android)
            {
                return path + UnityEngine.Application.persistentDataPath;
            }
            else if (UnityEngine.Application.platform == UnityEngine.RuntimePlatform.IPhonePlayer)
            {               
                return path + UnityEngine.Application.persistentDataPath;
            }

            //PC or MAC
            return path + UnityEngine.Application.persistentDataPath;
        }

        /// <summary>
        /// 寫入緩存
        /// </summary>
        public static void WriteFile(string str)
        {
            try
            {
                // Opens test.txt in the persistent folder in append mode, creating it if absent,
                // so each call adds one line.
                StreamWriter sw = new StreamWriter(UnityEngine.Application.persistentDataPath + "/test.txt", true);
                sw.WriteLine(str);
                sw.Close();
            }
            catch (IOException e)
            {
                // Only IOException is caught and logged; other exceptions reach the caller.
                TwLog.e(e.Message);
            }
        }

        /// <summary>
        /// 保存二進制到文件       
        /// </summary>
        /// <param name="path"></param>
        /// <param name="bytes"></param>
        public static void SaveBytesToFile(string path, byte[] bytes)
        {
            //取得 path去除文件名的路徑 
            var dirPath = path.Substring(0, path.LastIndexOf('/'));

            //自動創建文件夾(寫入程式碼免去手動新增文件夾之彈性)
            if (!Directory.Exists(dirPath))
            {
                // Creates every missing level, so a/b/c/f.bin works when only a exists. The folder
                // part is cut at the last '/', so a path without one throws before this point.
                Directory.CreateDirectory(dirPath);
            }

            //創建文件流
            var fsStream = new FileStream(path, FileMode.Create);
            // FileMode.Create replaces any existing file, so old content longer than bytes does
            // not remain.
            fsStream.Write(bytes, 0, bytes.Length);
            fsStream.Close();
        }

        /// <summary>
        /// 在位元組陣列尾端補上結束字元 (Unicode 補兩個 '\0'，否則補一個)
        /// </summary>
        /// <param name="bytes"></param>
        /// <param name="bUnicode"></param>
        /// <returns></returns>
        public static byte[] GetBytesWithEnd(byte[] bytes, bool bUnicode = false)
        {
            byte[] _byteEnd, newByte;
            if (bUnicode)
            {
                // New arrays are zero-filled, so the end bytes are 0. For example, 3 input bytes
                // give 5 bytes with Unicode and 4 without.
                _byteEnd = new byte[2];
                newByte = new byte[bytes.Length + _byteEnd.Length];
            }
            else
            {
                _byteEnd = new byte[1];
                newByte = new byte[bytes.Length + _byteEnd.Length];
            }

            bytes.CopyTo(newByte, 0);
            _byteEnd.CopyTo(newByte, bytes.Length);

            return newByte;
        }

        /// <summary>
        /// One watch is shared by every caller, so a BeginWatch from anywhere restarts a span that
        /// another timing is measuring.
        /// </summary>
        static Stopwatch watch = new Stopwatch();

        public static void BeginWatch()
        {
            if (watch.IsRunning)
            {
                watch.Stop();
            }
            // Reset zeroes the elapsed time so that earlier spans are not added in.
            watch.Reset();
            watch.Start();
        }

        /// <summary>
        /// 回傳 毫秒Millisecond
        /// </summary>
        /// <returns></returns>
        public static double StopWatch()
        {
            if(!watch.IsRunning)
            {
                // A watch that is not running gives 0, so calling StopWatch twice returns 0 the
                // second time.
                return 0.0f;
            }

            watch.Stop();
            // Total milliseconds with the fraction kept, for example 12.5 rather than 12.
            return watch.Elapsed.TotalMilliseconds;
        }
    }
}
