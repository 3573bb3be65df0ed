/*
 * Static file helpers: writing bytes to a path, hex conversion, LZMA compression and
 * decompression, and MD5/SHA1 hashing. CompressFileLZMA writes the 5-byte coder properties, then
 * the 8-byte original length, then the LZMA stream. Each decompress method reads that 13-byte
 * header back before decoding. The byte[]-and-path overload of DecompresFileForPath treats the
 * decoded data as a packed set of files, which ReadOutFiles splits and writes through SaveFile.
 * The thread variants run the same work on a new thread and report progress through CodeProgress.
 */
using System;
using System.IO;
using System.Security.Cryptography;
using UnityEngine;
using SevenZip;
using SevenZip.Compression.LZMA;
using System.Threading;

public class XCommon{

	/// <summary>
	/// 保存文件
	/// </summary>
	public static void SaveFile(byte[] bytes, string savepath) {
		// The directory is everything before the last '/', so savepath must use forward slashes
		// and contain at least one.
		string dir = savepath.Substring(0, savepath.LastIndexOf('/'));
		if(!Directory.Exists(dir)) {
			Directory.CreateDirectory(dir);
		}
		Stream stream;
		FileInfo info = new FileInfo(savepath);
		// FileInfo.Delete does nothing when the file is absent, so an existing file is replaced
		// and a new one is created the same way.
		info.Delete();
		stream = info.Create();
		stream.Write(bytes, 0, bytes.Length);
		stream.Flush();
		stream.Close();
	}

	/// <summary>
	/// 字节数组转16进制字符串
	/// </summary>
	public static string byteToHexStr(byte[] bytes) {
		// A null array yields an empty string; each byte becomes two uppercase hex digits, so
		// {0x0A, 0xFF} gives "0AFF".
		string result = string.Empty;
		if(bytes != null) {
			for(int i = 0; i < bytes.Length; i++) {
				result += bytes[i].ToString("X2");
			}
		}
		return result;
	}

	/// <summary>
	/// 16进制字符串转字节数组
	/// </summary>
	private static byte[] strToHexByte(string hexString) {
		// Spaces are removed first, so "0A FF" parses as two bytes, each taken from one pair of
		// characters.
		hexString = hexString.Replace(" ", string.Empty);
		if((hexString.Length % 2) != 0) {
			hexString += " ";
		}
		byte[] returnBytes = new byte[hexString.Length / 2];
		for(int i = 0; i < returnBytes.Length; i++) {
			returnBytes[i] = Convert.ToByte(hexString.Substring(i * 2, 2), 16);
		}
		return returnBytes;
	}
	
	#region ZIP
	public class ZIP {
		/// <summary>
		/// 使用线程压缩文件
		/// </summary>
		public static void ThreadCompressFileLZMA(string inFile, string outFile, Action<long, long, long> progressCallback) {
			// The arguments are packed into one array because a parameterized thread start accepts
			// a single object.
			object[] args = new object[]{ inFile, outFile, progressCallback };
			Thread thread = new Thread(ThreadCompressFileLZMA);
			// Returns at once; the only feedback from the worker thread is the progress callback.
			thread.Start(args);
		}
		public static void ThreadCompressFileLZMA(object args) {
			object[] param = (object[])args;
			string inFile = (string)param[0];
			string outFile = (string)param[1];
			Action<long, long, long> progressCallback = (Action<long, long, long>)param[2];
			CompressFileLZMA(inFile, outFile, progressCallback);
		}	
		
		/// <summary>
		/// 压缩文件
		/// </summary>
		public static void CompressFileLZMA(string inFile, string outFile, Action<long, long, long> progressCallback = null){
			Encoder coder = new Encoder();
			// The input must already exist; the output is created or truncated.
			FileStream input = new FileStream(inFile, FileMode.Open);
			FileStream output = new FileStream(outFile, FileMode.Create);
			CodeProgress progress = null;
			if(progressCallback != null) {
				progress = new CodeProgress();
				progress.onHandle = delegate(long insize, long outsize) {
					// The callback receives the total input length, the bytes read so far and the
					// bytes written so far.
					progressCallback(input.Length, insize, outsize);
				};
			}
			
			// 写压缩文件的属性标志
			coder.WriteCoderProperties(output);
			// 写文件的原始大小的标志
			output.Write(BitConverter.GetBytes(input.Length), 0, 8);
			// 写压缩后文件的内容  
			coder.Code(input, output, input.Length, -1, progress);
			
			// 关闭占用的资源
			output.Flush();
			output.Close();
			input.Close();
		}
		
		/// <summary>
		/// Reads the 13-byte header, then decodes exactly outSize bytes into outFile. The finally
		/// block closes both streams even if decoding throws.
		/// </summary>
		public static void DecompressFileLZMA(byte[] inBytes, string outFile){
			Decoder coder = new Decoder();
			System.IO.Stream input = new MemoryStream(inBytes);
			FileStream output = new FileStream(outFile, FileMode.Create);
			
			// 读取压缩文件的属性
			byte[] properties = new byte[5];
			input.Read(properties, 0, 5);
			
			byte[] fileLengthBytes = new byte[8];
			input.Read(fileLengthBytes, 0, fileLengthBytes.Length);
			long outSize = BitConverter.ToInt64(fileLengthBytes, 0);
			
			try{
				coder.SetDecoderProperties(properties);
				coder.Code(input, output, input.Length, outSize, null);
			}
			finally{
				output.Flush();
				output.Close();
				input.Close();
			}
		}

		/// <summary>
		/// 使用线程解压到指定流
		/// </summary>
		public static void DecompresFileForPath(MemoryStream output, byte[] inbytes, Action<long, long> progressCallback = null) {
			object[] args = new object[] { output, inbytes, progressCallback };
			Thread thread = new Thread(ThreadDecompres);
			thread.Start(args);
		}
		private static void ThreadDecompres(object args) {
			object[] param = (object[])args;
			MemoryStream output = (MemoryStream)param[0];
			byte[] inbytes = (byte[])param[1];
			Action<long, long> progressCallback = (Action<long, long>)param[2];
			#region Decompress
			Decoder coder = new Decoder();
			System.IO.Stream input = new MemoryStream(inbytes);

			// 读取压缩文件的属性
			byte[] properties = new byte[5];
			input.Read(properties, 0, 5);

			byte[] fileLengthBytes = new byte[8];
			input.Read(fileLengthBytes, 0, fileLengthBytes.Length);
			long outSize = BitConverter.ToInt64(fileLengthBytes, 0);
			CodeProgress pro = null;
			if (progressCallback != null) {
				pro = new CodeProgress();
				// Progress gives compressed bytes read and decoded bytes written; the output
				// stream is left open for the caller.
				pro.onHandle = progressCallback;
			}
			coder.SetDecoderProperties(properties);
			coder.Code(input, output, input.Length, outSize, pro);

			input.Close();
			input = null;
			coder = null;
			#endregion
		}
		/// <summary>
		/// 解压到指定文件
		/// </summary>
		public static void DecompresFileForPath(byte[] inbytes, string outpath){
			Decoder coder = new Decoder();
			System.IO.Stream input = new MemoryStream(inbytes);
			MemoryStream output = new MemoryStream();
			byte[] properties = new byte[5];
			input.Read(properties, 0, 5);
			byte[] fileLengthBytes = new byte[8];
			input.Read(fileLengthBytes, 0, fileLengthBytes.Length);
			long outSize = BitConverter.ToInt64(fileLengthBytes, 0);
			
			coder.SetDecoderProperties(properties);
			coder.Code(input, output, input.Length, outSize, null);
			
			ReadOutFiles(output, outpath);
			
			output.Dispose();
			output.Close();
		}
		
		/// <summary>
		/// 读取解压到文件
		/// </summary>
		public static void ReadOutFiles(MemoryStream output, string path){
			int index = 0;
			while(index < output.Length) {
				output.Seek(index, SeekOrigin.Begin);
				byte[] lenB = new byte[4];
				output.Read(lenB, 0, 4);
				int pathLength = BitConverter.ToInt32(lenB, 0);
				
				index += 4;
				output.Seek(index, SeekOrigin.Begin);
				byte[] pathB = new byte[pathLength];
				output.Read(pathB, 0, pathLength);
				string fname = System.Text.Encoding.UTF8.GetString(pathB);
				
				index += pathLength;
				output.Seek(index, SeekOrigin.Begin);
				byte[] strindexB = new byte[4];
				output.Read(strindexB, 0, 4);
				int startIndex = BitConverter.ToInt32(strindexB, 0);
				
				index += 4;
				output.Seek(index, SeekOrigin.Begin);
				byte[] endindexB = new byte[4];
				output.Read(endindexB, 0, 4);
				int endIndex = BitConverter.ToInt32(endindexB, 0);
				
				index += 4;
				output.Seek(index, SeekOrigin.Begin);
				byte[] outbytes = new byte[endIndex - startIndex];
				output.Read(outbytes, 0, outbytes.Length);
				
				index += outbytes.Length;

				// index has already moved past this record, so a path that resolves outside the
				// target folder is skipped and the loop continues.
				if(!IsInsideFolder(path, fname)) {
					continue;
				}
				// The name is appended directly to path, so path needs a trailing '/' for SaveFile
				// to find the right directory.
				XCommon.SaveFile(outbytes, path + fname);
			}
		}

		private static bool IsInsideFolder(string path, string fname) {
			// Appending "_" makes GetDirectoryName return path itself when it ends with a
			// separator; "/data/out/" gives "/data/out".
			string baseDir = Path.GetDirectoryName(Path.GetFullPath(path + "_"));
			string target = Path.GetFullPath(path + fname);
			// The trailing separator keeps "/data/out" from matching "/data/outside/x".
			baseDir = baseDir.TrimEnd(Path.DirectorySeparatorChar, Path.AltDirectorySeparatorChar) + Path.DirectorySeparatorChar;
			return target.StartsWith(baseDir, StringComparison.Ordinal);
		}
		
		
		public class CodeProgress : ICodeProgress {
			public Action<long, long> onHandle;
			
			public CodeProgress() { }
			/// <summary>
			/// A null onHandle turns progress reports into no-ops.
			/// </summary>
			public void SetProgress(long inSize, long outSize){
				if(onHandle != null) onHandle(inSize, outSize);
			}
		}
	
	}
	#endregion
	#region MD5
	
	/// <summary>
	/// 使用 md5 或 sha1 校验
	/// </summary>
	public class MD5
	{
		public static string MD5File(string fileName)
		{
			return HashFile(fileName, "md5");
		}
		public static string MD5File(System.IO.Stream stream)
		{
			return ByteArrayToHexString(HashData(stream, "md5"));
		}
		
		public static string SHA1File(string fileName)
		{
			return HashFile(fileName, "sha1");
		}
		
		/// <summary>
		/// A missing file yields an empty string rather than an exception.
		/// </summary>
		private static string HashFile(string fileName, string algName)
		{
			if( !System.IO.File.Exists(fileName) )
				return string.Empty;
			
			System.IO.FileStream fs = new System.IO.FileStream(fileName, FileMode.Open, FileAccess.Read);
			byte[] hashBytes = HashData(fs, algName);
			fs.Close();
			return ByteArrayToHexString(hashBytes);
		}
		
		private static byte[] HashData(System.IO.Stream stream, string algName)
		{
			if (algName == null)
			{
				throw new System.ArgumentNullException("algName 不能为 null");
			}
			HashAlgorithm alg;
			// Names are compared case-insensitively; anything other than sha1 or md5 throws.
			if (string.Compare(algName, "sha1", true) == 0)
				alg = System.Security.Cryptography.SHA1.Create();
			else if (string.Compare(algName, "md5", true) == 0)
				alg = System.Security.Cryptography.MD5.Create();
			else
				throw new Exception("algName 只能使用 sha1 或 md5");
			
			return alg.ComputeHash(stream);
		}
		
		private static string ByteArrayToHexString(byte[] buf)
		{
			// BitConverter gives "0A-FF"; removing the dashes yields the same uppercase hex as
			// byteToHexStr.
			return System.BitConverter.ToString(buf).Replace("-", string.Empty);
		}
	}
	#endregion
}
