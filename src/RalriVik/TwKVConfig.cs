using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using UnityEngine;

namespace RalriVik
{
    /// <summary>
    /// 檔頭結尾格式 '#s' '#e' 
    /// 分隔符'=' 或 tab
    /// 註解為';'起頭
    /// 
    /// ; This is a comment;This is a comment;This is a comment; 註解
    /// 
    /// #s
    /// 001=Hello
    /// 002=How Are You?
    /// #e
    /// </summary>
    
    public static class TwKVconfig
    {
        /// <summary>
        /// Shared by every loaded file; a key seen again overwrites the earlier value, so the file
        /// that loads last wins.
        /// </summary>
        static Dictionary<int, string> m_dicStr = new Dictionary<int, string>();

        static string[] lConfFiles =                             //必備檔案,部分可抽離
        {
            "/conf.conf",                                        //游戲主控配置文件
        };

        /// <summary>
        /// The SystemLanguage name, e.g. "English"; both Chinese variants give "Chinese".
        /// </summary>
        public static string nSystemLanguage
        {
            get
            {
                // 簡體與繁體中文統一視為 Chinese
                var sl = Application.systemLanguage;
                if(sl == SystemLanguage.ChineseSimplified || sl == SystemLanguage.ChineseTraditional)
                {
                    sl = SystemLanguage.Chinese;
                }

                return sl.ToString();
            }
        }

        public static List<string> GetConfigFiles(bool local = true)
        {
            var ret = new List<string>(lConfFiles);

            if(local)
            {
                // e.g. English gives "/english.csv". Entries start with '/' because ReadConf
                // appends them straight to a base path.
                ret.Add(String.Format("/{0}.csv", nSystemLanguage.ToLower()));
            }

            return ret;
        }

        public static void ClearFiles()
        {
            var ret = GetConfigFiles();

            foreach(var item in ret)
            {
                // Deletes only the persistent copies; the streaming-assets files stay.
                var path = Application.persistentDataPath + "/" + item;
                if (File.Exists(path))
                {
                    File.Delete(path);
                }
            }
        }


        /// <summary>
        /// Counts finished files; the finish callback fires once the count reaches the number of
        /// files.
        /// </summary>
        private static int m_LoadSum = 0;
        private static Action m_FinshHandle;
        private static List<string> m_LoadFiles;
        /// <summary>
        /// KV配置檔初始化
        /// </summary>
        public static void Init(Action finshHandle = null, bool local = true)            
        {
            // The counter is reset, but values already loaded stay in m_dicStr.
            m_FinshHandle = finshHandle;
            m_LoadSum = 0;
            m_LoadFiles = GetConfigFiles(local);

            foreach (var file in m_LoadFiles)
            {
                // Off Android the reads are synchronous, so the callback can fire before Init
                // returns. On Android completion comes through a coroutine, so ITwCoroutine must
                // be bound first or the callback never fires.
                ReadConf(file);
            }            
        }

        static void OnLoadFinshHandle()
        {
            m_LoadSum++;

            if (m_LoadSum >= m_LoadFiles.Count)
            {
                if (m_FinshHandle != null)
                    m_FinshHandle();
            }
        }

        static void ReadConf(string file)
        {
            //讀取 PC端路徑 (persistent) (讀寫檔 可 更新)
            string path = Application.persistentDataPath + file;

            // A persistent copy takes precedence over the shipped file, so updated files replace
            // shipped ones.
            if (File.Exists(path))
            {
                // Files must be saved as UTF-16 (Encoding.Unicode), the same encoding the Android
                // path decodes.
                OnLoad(File.ReadAllLines(path, Encoding.Unicode));
            }
            else
            {
                //讀取 PC端路徑 (非persistent)
                if (Application.platform != RuntimePlatform.Android)
                {
                    path = Application.streamingAssetsPath + file;
                    // As on Android, a missing file is logged and still counts as finished.
                    bool bHas = File.Exists(path);
                    if (!bHas)
                        TwLog.e("can't find {0}", path);
                    OnLoad(bHas ? File.ReadAllLines(path, Encoding.Unicode) : new string[0]);
                }
                else
                {
                    //EX: 安卓讀取jar內的conf的方法
                    path = TwUtil.GetReadOnlyPath() + file; //jar:file:///
                    ITwCoroutine.RunCouroutine(LoadConf(path)); 
                }
            }
        }


        /// <summary>
        /// 格外Copy (check 檔案尚未存入persistent前，必須要做的事情)
        /// </summary>
        /// <param name="sources"></param>
        /// <param name="path"></param>
        /// <returns></returns>
        static IEnumerator CopyCouroutine(string sources, string path)
        {
            WWW www = new WWW(sources);
            yield return www;
            File.WriteAllBytes(path, www.bytes);
            //載入保存為 persistent 下的檔
            OnLoad(File.ReadAllLines(path, Encoding.Unicode)); 
        }

        /// <summary>
        /// 幫助 ReadConf
        /// </summary>
        /// <param name="path"></param>
        /// <returns></returns>
        static IEnumerator LoadConf(string path)
        {            
            WWW www = new WWW(path);
            yield return www;
            // Split on '\n' only, so a trailing '\r' stays on each line until value.Trim removes
            // it. The byte-order mark is dropped, as File.ReadAllLines does on the other branches.
            var sp = Encoding.Unicode.GetString(www.bytes, 0, www.bytes.Length).TrimStart('\uFEFF');
            var lines =sp.Split('\n');
            
            // The error is only logged; the lines are still parsed and the file still counts as
            // finished.
            if (!String.IsNullOrEmpty(www.error))
            {
                TwLog.e(www.error);
            }

            OnLoad(lines);
        }

        static void OnLoad(string[] lines)
        {
            int line = 0;
            string[] sValue;

            foreach (var item in lines)
            {
                line += 1;

                // The length test runs first, so short lines never index item[0]. "#s" and "#e"
                // are two characters long and are skipped by it.
                if (item.Length < 3 || item[0] == ';' || String.IsNullOrEmpty(item) )
                {
                    continue;
                }

                // A tab anywhere makes tab the separator, so '=' then stays inside the value. Only
                // the first two parts are used: "5=a=b" gives the value "a".
                if (item.Contains('\t'))
                {
                    sValue = item.Split('\t');
                }
                else
                {
                    sValue = item.Split('=');   
                }


                try
                {
                    // "001" parses to 1, so "001" and "1" are the same key. Lines with no int key
                    // or no separator are dropped silently by the empty catch.
                    var key = int.Parse(sValue[0]);
                    var value = sValue[1].Trim();

                    if (value.LastIndexOf('"') > 0 && value[0] == '"')
                    {
                        // 001 = "Hello World \t 123456"
                        // 擷取後： Hello World \t 123456
                        var l = value.LastIndexOf('"');
                        // Only a value that starts with a quote is unquoted, up to its last quote:
                        // "\"Hello\"" gives Hello; quotes inside a value stay.
                        value = value.Substring(1, l - 1);
                    }

                    if (m_dicStr.ContainsKey(key))
                    {
                        m_dicStr[key] = value.Trim();
                    }
                    else
                    {
                        m_dicStr.Add(key, value.Trim());
                    }

                }
                catch (Exception)
                {
                }
            }

            // Counts once per file, even when no line was stored.
            OnLoadFinshHandle();
        }

        /// <summary>
        /// 透過id取得字串
        /// </summary>
        /// <param name="id"></param>
        /// <returns></returns>
        public static string GetStrById(int id, params object[] args)
        {
            try
            {
                // The value is a format string, so literal braces in config text must be doubled
                // or Format throws and the fallback is returned.
                return string.Format(m_dicStr[id], args);
            }

            catch (Exception e)
            {
                TwLog.d("can't find local.conf key = " + id + " " + e.Message);
            }

            // e.g. a missing id 5 returns "Unknown:5".
            return "Unknown:" + id;
        }
    }
}
