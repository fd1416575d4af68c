// Stand-in for Easy Save 2 (ES2, global namespace): a small file store of byte arrays under Application.persistentDataPath.
using System;
using System.IO;
using UnityEngine;

public static class ES2
{
	// A relative path is resolved under Application.persistentDataPath; an absolute one is kept.
	static string FullPath(string path)
	{
		if (path == null) throw new ArgumentNullException(nameof(path));
		return Path.IsPathRooted(path) ? path : Path.Combine(Application.persistentDataPath, path);
	}

	public static void Save(byte[] data, string path)
	{
		string full = FullPath(path);
		string dir = Path.GetDirectoryName(full);
		if (!string.IsNullOrEmpty(dir)) Directory.CreateDirectory(dir);
		File.WriteAllBytes(full, data ?? new byte[0]);
	}

	public static T[] LoadArray<T>(string path)
	{
		string full = FullPath(path);
		if (!File.Exists(full)) throw new FileNotFoundException("ES2: no file at " + full, full);
		if (typeof(T) != typeof(byte)) throw new NotSupportedException("ES2 stand-in: only byte arrays are stored.");
		return (T[])(object)File.ReadAllBytes(full);
	}

	public static bool Exists(string path)
	{
		return File.Exists(FullPath(path));
	}

	public static void Delete(string path)
	{
		string full = FullPath(path);
		if (File.Exists(full)) File.Delete(full);
	}
}
