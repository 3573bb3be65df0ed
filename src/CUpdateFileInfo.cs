/*
 * Holds one changed file's relative path, expected MD5, size and compressed size.
 */
using UnityEngine;

public class CUpdateFileInfo {
	public string file{ get; set; }
	public string md5{ get; set; }
	public long size{ get; set; }
	public long sizecmp{ get; set; }
}
