/*
 * Turns a binary config file into typed values and nested dictionaries. init loads the whole file
 * into _buf once, and each read method then takes its bytes at _idx and moves _idx past them, so
 * the order of calls alone decides how the bytes are understood. The scalar readers are the base.
 * The array and single-level map readers loop over them after a 4-byte count, each two-level
 * reader calls a single-level reader for every value, and each three-level reader calls a
 * two-level reader. A failed read leaves the cursor wherever it stopped, and nothing in the class
 * moves it back.
 */
using System;
using System.IO;
using UnityEngine;
using UObject = UnityEngine.Object;

using System.Text;

using System.Collections.Generic;


namespace ConfigReader
{
    /// <summary>
    /// Reads a config table loaded whole into memory, walking it with a single forward cursor.
    /// Every read advances the cursor, so the read calls must match the field order of the file
    /// exactly, or every later value comes out shifted.
    /// </summary>
    public class FDBReader
    {
        /// <summary>
        /// Holds the entire file. It stays null until init succeeds, so a read before then fails
        /// inside BitConverter or Array.Copy because the source array is null.
        /// </summary>
        private byte[] _buf;
        /// <summary>
        /// The byte offset of the next unread value. It starts at 0 and only grows. Every read
        /// method shares it, including the nested readers that call one another.
        /// </summary>
        private int _idx;
        /// <summary>
        /// Creates an empty reader. init must succeed once before any read method is called.
        /// </summary>
        public FDBReader() { }
        /// <summary>
        /// Loads the file once per reader. A second call returns false and keeps the first buffer,
        /// and the cursor is not reset.
        /// </summary>
        public bool init(string path)
        {
            // Guards against replacing a buffer that earlier reads have already partly consumed.
            if (_buf != null)
                return false;

            // FileMode.Open throws when the file does not exist, so a missing path shows up as an
            // exception rather than as a false return.
            FileStream filestream = new FileStream(path, FileMode.Open, FileAccess.Read);

            if (filestream == null)
                return false;

            // The whole file is held as one array sized from the stream length, so the file must
            // fit in an int-sized buffer.
            _buf = new byte[(int)filestream.Length];

            // A single Read call fills the buffer. An empty file returns 0 here, and the exception
            // below is raised.
            int nLen = filestream.Read(_buf, 0, _buf.Length);

            // The stream is closed before the length check, so the throw just below does not leave
            // the file handle open.
            filestream.Close();

            // Zero bytes read is treated as a load failure rather than as an empty table.
            if (nLen <= 0)
                throw new Exception("加载失败！");

            // The cursor is still 0 here, so the first read starts at the first byte of the file.
            return true;
        }

        /// <summary>
        /// Reads 4 bytes at the cursor in the byte order of the running platform. For example, from
        /// cursor 10 it reads bytes 10 to 13 and leaves the cursor at 14. Reading past the end of
        /// the buffer throws from BitConverter.
        /// </summary>
        public int read_int()
        {
            // If fewer than 4 bytes remain, BitConverter throws before the cursor moves, so a
            // failed read leaves _idx at the start of that value.
            int value = BitConverter.ToInt32(_buf, _idx);
            _idx += 4;
            return value;
        }

        /// <summary>
        /// A 4-byte single-precision value, laid out the same way as read_int.
        /// </summary>
        public float read_float()
        {
            float value = BitConverter.ToSingle(_buf, _idx);
            // A float takes the same 4 bytes as an int, so map entries with float keys are the
            // same size as entries with int keys.
            _idx += 4;
            return value;
        }

        /// <summary>
        /// An 8-byte value. This is the only reader that moves the cursor by 8.
        /// </summary>
        public double read_double()
        {
            // This needs 8 bytes from the cursor. With only 6 left it throws, and the cursor stays
            // where it was.
            double value = BitConverter.ToDouble(_buf, _idx);
            _idx += 8;
            return value;
        }

        /// <summary>
        /// A string is stored as a 2-byte length followed by that many bytes, so one string holds
        /// at most 65535 bytes. A length of 0 gives an empty string and moves the cursor by 2 only.
        /// </summary>
        public string read_string()
        {
            // The prefix is read as unsigned, so it can never be negative, and the largest prefix
            // means 65535 bytes rather than -1.
            ushort len = BitConverter.ToUInt16(_buf, _idx);
            // The cursor moves past the prefix before the body is copied, so if the copy fails the
            // cursor already points at the body.
            _idx += 2;

            // The length is counted in bytes, not characters, so multi-byte UTF-8 text gives a
            // shorter string than len.
            byte[] bytes = new byte[len];
            // Array.Copy throws when fewer than len bytes remain after the prefix. For example, a
            // prefix of 3 read at cursor 20 copies bytes 22 to 24 and leaves the cursor at 25.
            Array.Copy(_buf, _idx, bytes, 0, len);
            _idx += len;

            // Each byte is XORed with 54 before decoding. The writer must apply the same XOR, or
            // the text decodes wrongly.
            for (var i = 0; i < len; i++)
                bytes[i] ^= 54;

            // Encoding.UTF8 replaces invalid byte sequences with the replacement character instead
            // of throwing, so mismatched XOR bytes give garbled text and no error.
            return Encoding.UTF8.GetString(bytes);
        }

        /// <summary>
        /// Reads a 4-byte count followed by that many doubles. For example, a count of 3 uses 4 +
        /// 3*8 = 28 bytes. A count of 0 gives an empty list.
        /// </summary>
        public List<double> read_double_array()
        {
            // A new list is built on every call, so two calls never return the same list object.
            List<double> result = new List<double>();
            // A negative count skips the loop, so it gives an empty list just as 0 does. Only the
            // 4 count bytes are consumed.
            int nLen = read_int();
            // Each double moves the cursor by 8, so a count of n leaves the cursor 4 + 8n bytes
            // after where it started.
            for (int i = 0; i < nLen; ++i)
                result.Add(read_double());
            return result;
        }

        /// <summary>
        /// Reads a 4-byte count followed by that many length-prefixed strings.
        /// </summary>
        public List<string> read_string_array()
        {
            List<string> result = new List<string>();
            // The strings vary in size. For example, a count of 2 with texts of 1 and 3 bytes
            // moves the cursor 4 + (2+1) + (2+3) = 12 bytes.
            int nLen = read_int();
            for (int i = 0; i < nLen; ++i)
                result.Add(read_string());
            return result;
        }

//---------------------------Unique---------------------------
        public Dictionary<int, int> read_int_unique()
        {
            // Map format: a 4-byte entry count, then for each entry a key followed by its 4-byte
            // value. For example, two int entries take 4 + 2*8 = 20 bytes.
            Dictionary<int, int> result = new Dictionary<int, int>();
            // As with the arrays, a negative count gives an empty map and consumes only the 4
            // count bytes.
            int nLen = read_int();
            int r_k;
            int r_v;
            for (int i = 0; i < nLen; ++i)
            {
                // The key is read before the value, so the file must store each pair key first.
                r_k=read_int();
                r_v=read_int();
                // Dictionary.Add throws on a duplicate key, so a table with repeated keys aborts
                // the load partway, and the cursor is left mid-table.
                result.Add(r_k, r_v);
            }
            return result;
        }

        /// <summary>
        /// Keys are compared as exact floats, so lookups must use bit-identical values to the ones
        /// that were written.
        /// </summary>
        public Dictionary<float, int> read_float_unique()
        {
            Dictionary<float, int> result = new Dictionary<float, int>();
            // Each entry is a 4-byte float key and a 4-byte int value. For example, a map of 3
            // entries spans 4 + 24 = 28 bytes.
            int nLen = read_int();
            float r_k;
            int r_v;
            for (int i = 0; i < nLen; ++i)
            {
                r_k = read_float();
                r_v = read_int();
                // float.Equals treats NaN as equal to NaN, so one NaN key can be stored and a
                // second NaN key counts as a duplicate.
                result.Add(r_k, r_v);
            }
            return result;
        }

        /// <summary>
        /// Each string key carries its own 2-byte length, so entry sizes vary and the table can
        /// only be walked in order.
        /// </summary>
        public Dictionary<string, int> read_string_unique()
        {
            Dictionary<string, int> result = new Dictionary<string, int>();
            // Each entry takes 2 bytes, plus the key bytes, plus 4. For example, a single 5-byte
            // key makes the whole map 4 + 11 = 15 bytes.
            int nLen = read_int();
            string r_k;
            int r_v;
            for (int i = 0; i < nLen; ++i)
            {
                r_k = read_string();
                r_v = read_int();
                // Keys use the default ordinal string comparer, so two keys that differ only in
                // case are distinct and do not collide.
                result.Add(r_k, r_v);
            }
            return result;
        }


        //---------------------------two---------------------------
        public Dictionary<int, Dictionary<int, int>> read_int_int_primary()
        {

            // The layout is an outer count, then for each entry an int key followed by a complete
            // single-level map with its own count. For example, one outer key whose inner map
            // holds 2 pairs takes 4 + 4 + (4 + 16) = 28 bytes.
            Dictionary<int, Dictionary<int, int>> result = new Dictionary<int, Dictionary<int, int>>();
            int nLen = read_int();
            int r_k;
            Dictionary<int, int> r_v;
            for (int i = 0; i < nLen; ++i)
            {
                r_k = read_int();
                // The inner reader shares the cursor, so its count and entries are consumed before
                // the next outer key is read. An inner count of 0 still adds the outer key, mapped
                // to an empty map.
                r_v = read_int_unique();
                // Duplicate outer keys throw here as well. The nested map has already been
                // consumed by then.
                result.Add(r_k, r_v);
            }
            return result;
        }

        /// <summary>
        /// This uses the same outer layout as read_int_int_primary, with float-keyed inner maps.
        /// One outer key over one inner pair spans 4 + 4 + 4 + 8 = 20 bytes.
        /// </summary>
        public Dictionary<int, Dictionary<float, int>> read_int_float_primary()
        {

            Dictionary<int, Dictionary<float, int>> result = new Dictionary<int, Dictionary<float, int>>();
            int nLen = read_int();
            int r_k;
            Dictionary<float, int> r_v;
            for (int i = 0; i < nLen; ++i)
            {
                r_k = read_int();
                r_v = read_float_unique();
                result.Add(r_k, r_v);
            }
            return result;
        }

        /// <summary>
        /// Inner keys are length-prefixed strings. One outer key over one inner pair whose key is 2
        /// bytes takes 4 + 4 + 4 + (2 + 2 + 4) = 20 bytes.
        /// </summary>
        public Dictionary<int, Dictionary<string, int>> read_int_string_primary()
        {

            Dictionary<int, Dictionary<string, int>> result = new Dictionary<int, Dictionary<string, int>>();
            int nLen = read_int();
            int r_k;
            Dictionary<string, int> r_v;
            for (int i = 0; i < nLen; ++i)
            {
                r_k = read_int();
                r_v = read_string_unique();
                result.Add(r_k, r_v);
            }
            return result;
        }

        //float first
        public Dictionary<float, Dictionary<int, int>> read_float_int_primary()
        {

            // A float outer key is 4 bytes, so the byte layout matches read_int_int_primary entry
            // for entry. Only the meaning of the key bytes differs.
            Dictionary<float, Dictionary<int, int>> result = new Dictionary<float, Dictionary<int, int>>();
            int nLen = read_int();
            float r_k;
            Dictionary<int, int> r_v;
            for (int i = 0; i < nLen; ++i)
            {
                r_k = read_float();
                r_v = read_int_unique();
                result.Add(r_k, r_v);
            }
            return result;
        }

        /// <summary>
        /// Both levels use float keys, so a lookup must reproduce the stored bit patterns at both
        /// levels.
        /// </summary>
        public Dictionary<float, Dictionary<float, int>> read_float_float_primary()
        {

            Dictionary<float, Dictionary<float, int>> result = new Dictionary<float, Dictionary<float, int>>();
            int nLen = read_int();
            float r_k;
            Dictionary<float, int> r_v;
            for (int i = 0; i < nLen; ++i)
            {
                r_k = read_float();
                r_v = read_float_unique();
                result.Add(r_k, r_v);
            }
            return result;
        }

        /// <summary>
        /// Outer keys are floats and inner keys are strings. An exception from any inner map
        /// abandons the whole outer result.
        /// </summary>
        public Dictionary<float, Dictionary<string, int>> read_float_string_primary()
        {

            Dictionary<float, Dictionary<string, int>> result = new Dictionary<float, Dictionary<string, int>>();
            int nLen = read_int();
            float r_k;
            Dictionary<string, int> r_v;
            for (int i = 0; i < nLen; ++i)
            {
                r_k = read_float();
                r_v = read_string_unique();
                result.Add(r_k, r_v);
            }
            return result;
        }
        /*******************string first*****************/
                public Dictionary<string, Dictionary<int, int>> read_string_int_primary()
        {

            // The outer key's own length prefix comes first. For example, a 3-byte outer key takes
            // 5 bytes before its inner map's count.
            Dictionary<string, Dictionary<int, int>> result = new Dictionary<string, Dictionary<int, int>>();
            int nLen = read_int();
            string r_k;
            Dictionary<int, int> r_v;
            for (int i = 0; i < nLen; ++i)
            {
                r_k = read_string();
                r_v = read_int_unique();
                result.Add(r_k, r_v);
            }
            return result;
        }

        /// <summary>
        /// String outer keys over float inner keys. One 2-byte outer key with one inner pair spans
        /// 4 + (2+2) + 4 + 8 = 20 bytes.
        /// </summary>
        public Dictionary<string, Dictionary<float, int>> read_string_float_primary()
        {

            Dictionary<string, Dictionary<float, int>> result = new Dictionary<string, Dictionary<float, int>>();
            int nLen = read_int();
            string r_k;
            Dictionary<float, int> r_v;
            for (int i = 0; i < nLen; ++i)
            {
                r_k = read_string();
                r_v = read_float_unique();
                result.Add(r_k, r_v);
            }
            return result;
        }

        /// <summary>
        /// Both levels are strings, so no entry has a fixed size and the table can be read only
        /// from its start.
        /// </summary>
        public Dictionary<string, Dictionary<string, int>> read_string_string_primary()
        {

            Dictionary<string, Dictionary<string, int>> result = new Dictionary<string, Dictionary<string, int>>();
            int nLen = read_int();
            string r_k;
            Dictionary<string, int> r_v;
            for (int i = 0; i < nLen; ++i)
            {
                r_k = read_string();
                r_v = read_string_unique();
                result.Add(r_k, r_v);
            }
            return result;
        }


/*************************three************************/
        public Dictionary<int, Dictionary<int, Dictionary<int, int> >> read_int_int_int_primary()
        {

            // The layout is an outer count, then for each entry an int key and a complete
            // two-level table. With one entry at each level and one innermost pair, the whole
            // table is 4 + 4 + 4 + 4 + 4 + 8 = 28 bytes.
            Dictionary<int, Dictionary<int, Dictionary<int, int> >> result = new Dictionary<int, Dictionary<int, Dictionary<int, int> >>();
            int nLen = read_int();
            int r_k;
            Dictionary<int, Dictionary<int, int> > r_v;
            for (int i = 0; i < nLen; ++i)
            {
                r_k = read_int();
                // The two-level call in turn calls read_int_unique, so one outer entry can move
                // the cursor through many nested counts before the next outer key.
                r_v = read_int_int_primary();
                result.Add(r_k, r_v);
            }
            return result;
        }

        public Dictionary<int, Dictionary<int, Dictionary<float, int> >> read_int_int_float_primary()
        {
            Dictionary<int, Dictionary<int, Dictionary<float, int> >> result = new Dictionary<int, Dictionary<int, Dictionary<float, int> >>();
            int nLen = read_int();
            int r_k;
            Dictionary<int, Dictionary<float, int> > r_v;
            for (int i = 0; i < nLen; ++i)
            {
                r_k = read_int();
                // The middle and inner levels come from read_int_float_primary, so only the
                // innermost keys are floats.
                r_v = read_int_float_primary();
                result.Add(r_k, r_v);
            }
            return result;
        }



        /// <summary>
        /// The two outer levels have int keys and the innermost keys are strings, so entry sizes
        /// vary only at the innermost level.
        /// </summary>
        public Dictionary<int, Dictionary<int, Dictionary<string, int> >> read_int_int_string_primary()
        {
            Dictionary<int, Dictionary<int, Dictionary<string, int> >> result = new Dictionary<int, Dictionary<int, Dictionary<string, int> >>();
            int nLen = read_int();
            int r_k;
            Dictionary<int, Dictionary<string, int> > r_v;
            for (int i = 0; i < nLen; ++i)
            {
                r_k = read_int();
                r_v = read_int_string_primary();
                result.Add(r_k, r_v);
            }
            return result;
        }

        /// <summary>
        /// Middle keys are floats read by read_float_int_primary, so the middle and inner levels
        /// follow its layout exactly.
        /// </summary>
        public Dictionary<int, Dictionary<float, Dictionary<int, int> >> read_int_float_int_primary()
        {

            Dictionary<int, Dictionary<float, Dictionary<int, int> >> result = new Dictionary<int, Dictionary<float, Dictionary<int, int> >>();
            int nLen = read_int();
            int r_k;
            Dictionary<float, Dictionary<int, int> > r_v;
            for (int i = 0; i < nLen; ++i)
            {
                r_k = read_int();
                r_v = read_float_int_primary();
                result.Add(r_k, r_v);
            }
            return result;
        }

        /// <summary>
        /// The outer key is an int, and both lower levels are float-keyed through
        /// read_float_float_primary.
        /// </summary>
        public Dictionary<int, Dictionary<float, Dictionary<float, int> >> read_int_float_float_primary()
        {
            Dictionary<int, Dictionary<float, Dictionary<float, int> >> result = new Dictionary<int, Dictionary<float, Dictionary<float, int> >>();
            int nLen = read_int();
            int r_k;
            Dictionary<float, Dictionary<float, int> > r_v;
            for (int i = 0; i < nLen; ++i)
            {
                r_k = read_int();
                r_v = read_float_float_primary();
                result.Add(r_k, r_v);
            }
            return result;
        }
                /// <summary>
                /// Keys run int, then float, then string. Apart from the nested counts, only the
                /// innermost string keys vary in size.
                /// </summary>
                public Dictionary<int, Dictionary<float, Dictionary<string, int> >> read_int_float_string_primary()
        {
            Dictionary<int, Dictionary<float, Dictionary<string, int> >> result = new Dictionary<int, Dictionary<float, Dictionary<string, int> >>();
            int nLen = read_int();
            int r_k;
            Dictionary<float, Dictionary<string, int> > r_v;
            for (int i = 0; i < nLen; ++i)
            {
                r_k = read_int();
                r_v = read_float_string_primary();
                result.Add(r_k, r_v);
            }
            return result;
        }

        /// <summary>
        /// Middle keys are strings, so the size of each outer entry depends on the text of every
        /// middle key it contains.
        /// </summary>
        public Dictionary<int, Dictionary<string, Dictionary<int, int> >> read_int_string_int_primary()
        {

            Dictionary<int, Dictionary<string, Dictionary<int, int> >> result = new Dictionary<int, Dictionary<string, Dictionary<int, int> >>();
            int nLen = read_int();
            int r_k;
            Dictionary<string, Dictionary<int, int> > r_v;
            for (int i = 0; i < nLen; ++i)
            {
                r_k = read_int();
                r_v = read_string_int_primary();
                result.Add(r_k, r_v);
            }
            return result;
        }

        /// <summary>
        /// This has the same shape as read_int_string_int_primary, except that the innermost keys
        /// are floats read by read_float_unique.
        /// </summary>
        public Dictionary<int, Dictionary<string, Dictionary<float, int> >> read_int_string_float_primary()
        {
            Dictionary<int, Dictionary<string, Dictionary<float, int> >> result = new Dictionary<int, Dictionary<string, Dictionary<float, int> >>();
            int nLen = read_int();
            int r_k;
            Dictionary<string, Dictionary<float, int> > r_v;
            for (int i = 0; i < nLen; ++i)
            {
                r_k = read_int();
                r_v = read_string_float_primary();
                result.Add(r_k, r_v);
            }
            return result;
        }
        /// <summary>
        /// Both inner levels use string keys. A duplicate at either level throws from the nested
        /// reader, and this method's partly built result is then lost.
        /// </summary>
        public Dictionary<int, Dictionary<string, Dictionary<string, int> >> read_int_string_string_primary()
        {
            Dictionary<int, Dictionary<string, Dictionary<string, int> >> result = new Dictionary<int, Dictionary<string, Dictionary<string, int> >>();
            int nLen = read_int();
            int r_k;
            Dictionary<string, Dictionary<string, int> > r_v;
            for (int i = 0; i < nLen; ++i)
            {
                r_k = read_int();
                r_v = read_string_string_primary();
                result.Add(r_k, r_v);
            }
            return result;
        }
        //float first


        public Dictionary<float, Dictionary<int, Dictionary<int, int> >> read_float_int_int_primary()
        {

            // A float outer key is followed by a full int-int two-level table. One entry at each
            // level with one innermost pair is 28 bytes, as in read_int_int_int_primary, because
            // float and int keys are both 4 bytes.
            Dictionary<float, Dictionary<int, Dictionary<int, int> >> result = new Dictionary<float, Dictionary<int, Dictionary<int, int> >>();
            int nLen = read_int();
            float r_k;
            Dictionary<int, Dictionary<int, int> > r_v;
            for (int i = 0; i < nLen; ++i)
            {
                r_k = read_float();
                r_v = read_int_int_primary();
                result.Add(r_k, r_v);
            }
            return result;
        }

        /// <summary>
        /// Keys run float, then int, then float. The lower two levels are read by
        /// read_int_float_primary.
        /// </summary>
        public Dictionary<float, Dictionary<int, Dictionary<float, int> >> read_float_int_float_primary()
        {
            Dictionary<float, Dictionary<int, Dictionary<float, int> >> result = new Dictionary<float, Dictionary<int, Dictionary<float, int> >>();
            int nLen = read_int();
            float r_k;
            Dictionary<int, Dictionary<float, int> > r_v;
            for (int i = 0; i < nLen; ++i)
            {
                r_k = read_float();
                r_v = read_int_float_primary();
                result.Add(r_k, r_v);
            }
            return result;
        }
        /// <summary>
        /// The outer and middle keys are fixed-size, and only the innermost string keys change the
        /// size of an entry.
        /// </summary>
        public Dictionary<float, Dictionary<int, Dictionary<string, int> >> read_float_int_string_primary()
        {
            Dictionary<float, Dictionary<int, Dictionary<string, int> >> result = new Dictionary<float, Dictionary<int, Dictionary<string, int> >>();
            int nLen = read_int();
            float r_k;
            Dictionary<int, Dictionary<string, int> > r_v;
            for (int i = 0; i < nLen; ++i)
            {
                r_k = read_float();
                r_v = read_int_string_primary();
                result.Add(r_k, r_v);
            }
            return result;
        }

        /// <summary>
        /// The top two levels have float keys and the innermost keys are ints, so every entry at
        /// every level has a fixed size.
        /// </summary>
        public Dictionary<float, Dictionary<float, Dictionary<int, int> >> read_float_float_int_primary()
        {

            Dictionary<float, Dictionary<float, Dictionary<int, int> >> result = new Dictionary<float, Dictionary<float, Dictionary<int, int> >>();
            int nLen = read_int();
            float r_k;
            Dictionary<float, Dictionary<int, int> > r_v;
            for (int i = 0; i < nLen; ++i)
            {
                r_k = read_float();
                r_v = read_float_int_primary();
                result.Add(r_k, r_v);
            }
            return result;
        }

        /// <summary>
        /// Every level is float-keyed. With one entry at each level and one innermost pair, the
        /// table spans the same 28 bytes as the all-int reader.
        /// </summary>
        public Dictionary<float, Dictionary<float, Dictionary<float, int> >> read_float_float_float_primary()
        {
            Dictionary<float, Dictionary<float, Dictionary<float, int> >> result = new Dictionary<float, Dictionary<float, Dictionary<float, int> >>();
            int nLen = read_int();
            float r_k;
            Dictionary<float, Dictionary<float, int> > r_v;
            for (int i = 0; i < nLen; ++i)
            {
                r_k = read_float();
                r_v = read_float_float_primary();
                result.Add(r_k, r_v);
            }
            return result;
        }
        /// <summary>
        /// Float keys at the outer two levels and string keys innermost. Lookups need exact float
        /// bits at the top two levels.
        /// </summary>
        public Dictionary<float, Dictionary<float, Dictionary<string, int> >> read_float_float_string_primary()
        {
            Dictionary<float, Dictionary<float, Dictionary<string, int> >> result = new Dictionary<float, Dictionary<float, Dictionary<string, int> >>();
            int nLen = read_int();
            float r_k;
            Dictionary<float, Dictionary<string, int> > r_v;
            for (int i = 0; i < nLen; ++i)
            {
                r_k = read_float();
                r_v = read_float_string_primary();
                result.Add(r_k, r_v);
            }
            return result;
        }

        /// <summary>
        /// The middle level has string keys, read through read_string_int_primary, between a float
        /// outer key and int innermost keys.
        /// </summary>
        public Dictionary<float, Dictionary<string, Dictionary<int, int> >> read_float_string_int_primary()
        {

            Dictionary<float, Dictionary<string, Dictionary<int, int> >> result = new Dictionary<float, Dictionary<string, Dictionary<int, int> >>();
            int nLen = read_int();
            float r_k;
            Dictionary<string, Dictionary<int, int> > r_v;
            for (int i = 0; i < nLen; ++i)
            {
                r_k = read_float();
                r_v = read_string_int_primary();
                result.Add(r_k, r_v);
            }
            return result;
        }

        /// <summary>
        /// Keys run float, then string, then float. Only the middle string keys vary in size.
        /// </summary>
        public Dictionary<float, Dictionary<string, Dictionary<float, int> >> read_float_string_float_primary()
        {
            Dictionary<float, Dictionary<string, Dictionary<float, int> >> result = new Dictionary<float, Dictionary<string, Dictionary<float, int> >>();
            int nLen = read_int();
            float r_k;
            Dictionary<string, Dictionary<float, int> > r_v;
            for (int i = 0; i < nLen; ++i)
            {
                r_k = read_float();
                r_v = read_string_float_primary();
                result.Add(r_k, r_v);
            }
            return result;
        }
        /// <summary>
        /// A float outer key sits over two string-keyed levels read by read_string_string_primary.
        /// </summary>
        public Dictionary<float, Dictionary<string, Dictionary<string, int> >> read_float_string_string_primary()
        {
            Dictionary<float, Dictionary<string, Dictionary<string, int> >> result = new Dictionary<float, Dictionary<string, Dictionary<string, int> >>();
            int nLen = read_int();
            float r_k;
            Dictionary<string, Dictionary<string, int> > r_v;
            for (int i = 0; i < nLen; ++i)
            {
                r_k = read_float();
                r_v = read_string_string_primary();
                result.Add(r_k, r_v);
            }
            return result;
        }

        //string first

        public Dictionary<string, Dictionary<int, Dictionary<int, int> >> read_string_int_int_primary()
        {

            // A string outer key comes before a two-level int table. A 4-byte outer key with one
            // entry at each lower level and one innermost pair takes 4 + (2+4) + 4 + 4 + 4 + 8 =
            // 30 bytes.
            Dictionary<string, Dictionary<int, Dictionary<int, int> >> result = new Dictionary<string, Dictionary<int, Dictionary<int, int> >>();
            int nLen = read_int();
            string r_k;
            Dictionary<int, Dictionary<int, int> > r_v;
            for (int i = 0; i < nLen; ++i)
            {
                r_k = read_string();
                r_v = read_int_int_primary();
                result.Add(r_k, r_v);
            }
            return result;
        }

        /// <summary>
        /// Keys run string, then int, then float. The outer key's prefix and text come before the
        /// middle count.
        /// </summary>
        public Dictionary<string, Dictionary<int, Dictionary<float, int> >> read_string_int_float_primary()
        {
            Dictionary<string, Dictionary<int, Dictionary<float, int> >> result = new Dictionary<string, Dictionary<int, Dictionary<float, int> >>();
            int nLen = read_int();
            string r_k;
            Dictionary<int, Dictionary<float, int> > r_v;
            for (int i = 0; i < nLen; ++i)
            {
                r_k = read_string();
                r_v = read_int_float_primary();
                result.Add(r_k, r_v);
            }
            return result;
        }
        /// <summary>
        /// String keys at the outer and innermost levels surround int middle keys, so an entry's
        /// size depends on both sets of texts.
        /// </summary>
        public Dictionary<string, Dictionary<int, Dictionary<string, int> >> read_string_int_string_primary()
        {
            Dictionary<string, Dictionary<int, Dictionary<string, int> >> result = new Dictionary<string, Dictionary<int, Dictionary<string, int> >>();
            int nLen = read_int();
            string r_k;
            Dictionary<int, Dictionary<string, int> > r_v;
            for (int i = 0; i < nLen; ++i)
            {
                r_k = read_string();
                r_v = read_int_string_primary();
                result.Add(r_k, r_v);
            }
            return result;
        }


        /// <summary>
        /// Middle keys are floats, read through read_float_int_primary, under string outer keys.
        /// </summary>
        public Dictionary<string, Dictionary<float, Dictionary<int, int> >> read_string_float_int_primary()
        {

            Dictionary<string, Dictionary<float, Dictionary<int, int> >> result = new Dictionary<string, Dictionary<float, Dictionary<int, int> >>();
            int nLen = read_int();
            string r_k;
            Dictionary<float, Dictionary<int, int> > r_v;
            for (int i = 0; i < nLen; ++i)
            {
                r_k = read_string();
                r_v = read_float_int_primary();
                result.Add(r_k, r_v);
            }
            return result;
        }

        /// <summary>
        /// A string outer key sits over two float-keyed levels. Each outer entry's size varies only
        /// with its own key length and its nested counts.
        /// </summary>
        public Dictionary<string, Dictionary<float, Dictionary<float, int> >> read_string_float_float_primary()
        {
            Dictionary<string, Dictionary<float, Dictionary<float, int> >> result = new Dictionary<string, Dictionary<float, Dictionary<float, int> >>();
            int nLen = read_int();
            string r_k;
            Dictionary<float, Dictionary<float, int> > r_v;
            for (int i = 0; i < nLen; ++i)
            {
                r_k = read_string();
                r_v = read_float_float_primary();
                result.Add(r_k, r_v);
            }
            return result;
        }
        /// <summary>
        /// Keys run string, then float, then string. The inner reader is read_float_string_primary.
        /// </summary>
        public Dictionary<string, Dictionary<float, Dictionary<string, int> >> read_string_float_string_primary()
        {
            Dictionary<string, Dictionary<float, Dictionary<string, int> >> result = new Dictionary<string, Dictionary<float, Dictionary<string, int> >>();
            int nLen = read_int();
            string r_k;
            Dictionary<float, Dictionary<string, int> > r_v;
            for (int i = 0; i < nLen; ++i)
            {
                r_k = read_string();
                r_v = read_float_string_primary();
                result.Add(r_k, r_v);
            }
            return result;
        }

        /// <summary>
        /// Both outer levels are strings and the innermost keys are ints. The middle level is read
        /// by read_string_int_primary.
        /// </summary>
        public Dictionary<string, Dictionary<string, Dictionary<int, int> >> read_string_string_int_primary()
        {

            Dictionary<string, Dictionary<string, Dictionary<int, int> >> result = new Dictionary<string, Dictionary<string, Dictionary<int, int> >>();
            int nLen = read_int();
            string r_k;
            Dictionary<string, Dictionary<int, int> > r_v;
            for (int i = 0; i < nLen; ++i)
            {
                r_k = read_string();
                r_v = read_string_int_primary();
                result.Add(r_k, r_v);
            }
            return result;
        }

        /// <summary>
        /// This matches read_string_string_int_primary, except that the innermost keys are floats.
        /// </summary>
        public Dictionary<string, Dictionary<string, Dictionary<float, int> >> read_string_string_float_primary()
        {
            Dictionary<string, Dictionary<string, Dictionary<float, int> >> result = new Dictionary<string, Dictionary<string, Dictionary<float, int> >>();
            int nLen = read_int();
            string r_k;
            Dictionary<string, Dictionary<float, int> > r_v;
            for (int i = 0; i < nLen; ++i)
            {
                r_k = read_string();
                r_v = read_string_float_primary();
                result.Add(r_k, r_v);
            }
            return result;
        }
        /// <summary>
        /// All three levels use length-prefixed string keys, so the size of the whole table is
        /// known only after reading it through.
        /// </summary>
        public Dictionary<string, Dictionary<string, Dictionary<string, int> >> read_string_string_string_primary()
        {
            Dictionary<string, Dictionary<string, Dictionary<string, int> >> result = new Dictionary<string, Dictionary<string, Dictionary<string, int> >>();
            int nLen = read_int();
            string r_k;
            Dictionary<string, Dictionary<string, int> > r_v;
            for (int i = 0; i < nLen; ++i)
            {
                r_k = read_string();
                r_v = read_string_string_primary();
                result.Add(r_k, r_v);
            }
            // On return the cursor sits just past the last innermost pair, ready for the next
            // value in the file.
            return result;
        }
    }
}
