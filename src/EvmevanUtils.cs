using System;
using System.IO;
using System.Text;
using System.Security.Cryptography;

using UnityEngine;

public class EvmevanUtils {
    
    static string m_internalPersistentDataPath = null;

    public static string persistentDataPathInternal
    {
        get
        {
            if (string.IsNullOrEmpty(m_internalPersistentDataPath))
            {
                m_internalPersistentDataPath = Application.persistentDataPath;

                if (!IsDirectoryWritable(m_internalPersistentDataPath))
                {
                    //proper path missing, probably device is rooted or using a pseudo external storage 
                    m_internalPersistentDataPath = GetPersistentDataPath("storage", "emulated", "0", "Android", "data", Application.identifier, "files");

                }

                if (string.IsNullOrEmpty(m_internalPersistentDataPath))
                {
                    //still haven't found the internal storage path.
                    m_internalPersistentDataPath = GetPersistentDataPath("data", "data", Application.identifier, "files");
                }
            }
            return m_internalPersistentDataPath;
        }
    }

    public static bool IsDirectoryWritable(string path)
    {
        try
        {
            if (!Directory.Exists(path))
            {
                return false;
            }

            string checkFile = Path.Combine(path, Path.GetRandomFileName());
            using (File.Create(checkFile, 1))
            { }
            File.Delete(checkFile);
            return true;
        }
        catch
        {
            return false;
        }
    }


    private static string GetPersistentDataPath(params string[] components)
    {
        try
        {
            string dataPath = Path.DirectorySeparatorChar + string.Join("" + Path.DirectorySeparatorChar, components);

            if (!Directory.GetParent(dataPath).Exists)
            {
                return null;
            }
            if (!Directory.Exists(dataPath))
            {
                Debug.Log("creating directory: " + dataPath);
                Directory.CreateDirectory(dataPath);
            }
            if (!IsDirectoryWritable(dataPath))
            {
                Debug.LogWarning("persistent data path not writable: " + dataPath);
                return null;
            }
            return dataPath;
        }
        catch (Exception ex)
        {
            Debug.LogException(ex);
            return null;
        }
    }

    public static string appendPersistentPath(string _fileName, string _fileType)
    {
        return String.Format("{0}/{1}.{2}", persistentDataPathInternal, _fileName, _fileType);
    }

    public static void SaveToFile(string filename, byte[] data)
	{
		if (string.IsNullOrEmpty(filename)) 
		{
			throw new ArgumentNullException("filename");
		}

		File.WriteAllBytes(appendPersistentPath(filename, "dat"), data);
	}

	public static bool ReadFromFile(string filename, out byte[] data)
	{
		data = null;
		if (string.IsNullOrEmpty(filename))
		{
			return false;
		}

		string fullPath = appendPersistentPath(filename, "dat");
		if (File.Exists(fullPath))
		{
			data = File.ReadAllBytes(fullPath);
			return true;
		}

		return false;
	}

	public static void SaveToFile(string filename, string data)
	{
		if (string.IsNullOrEmpty (filename)) 
		{
			throw new ArgumentNullException("filename");
		}

		File.WriteAllText (appendPersistentPath(filename, "txt"), data);
	}

	public static bool ReadFromFile(string filename, out string data)
	{
		data = string.Empty;
		if (string.IsNullOrEmpty(filename))
		{
			return false;
		}

		string fullPath = appendPersistentPath(filename, "txt");
		if (File.Exists(fullPath))
		{
			data = File.ReadAllText(fullPath);
			return true;
		}

		return false;
	}

	public static string getMd5Hash(string input)
	{
		MD5CryptoServiceProvider md5Hasher = new MD5CryptoServiceProvider();
		byte[] data = md5Hasher.ComputeHash(System.Text.Encoding.Default.GetBytes(input));
		System.Text.StringBuilder sBuilder = new System.Text.StringBuilder ();
		
		for (int i = 0; i < data.Length; i++)
		{
			sBuilder.Append (data[i].ToString ("x2"));
		}
		
		return sBuilder.ToString();
	}

	public static string make64(string _str)
	{
		byte[] bytes = UTF8Encoding.UTF8.GetBytes(_str);
		return Convert.ToBase64String(bytes);
	}
	
	public static string get64(string base64)
	{
		byte[] bytes = Convert.FromBase64String(base64);
		return UTF8Encoding.UTF8.GetString(bytes);
	}

	public static byte[] GetBytes(string str)
	{
		byte[] bytes = new byte[str.Length * sizeof(char)];
		System.Buffer.BlockCopy(str.ToCharArray(), 0, bytes, 0, bytes.Length);
		return bytes;
	}

	public static string GetString(byte[] bytes)
	{
		try 
		{
			char[] chars = new char[bytes.Length / sizeof(char)];
			System.Buffer.BlockCopy(bytes, 0, chars, 0, bytes.Length);
			return new string(chars);
		}
		catch
		{
			Debug.Log("error in GetString");
			return null;
		}
		
	}

	public static void QuitApplication()
	{
		#if UNITY_ANDROID

		using( var unityPlayer = new AndroidJavaClass("com.unity3d.player.UnityPlayer"))
		{
			var activity = unityPlayer.GetStatic<AndroidJavaObject>("currentActivity");                      
			activity.Call<bool>("moveTaskToBack" ,true);
			activity.Call("finish");
		}

		#endif
		
	}
}
