/*
 * Resource helpers that build "Assets/Resources" style paths, wrap ResManager's blocking load in a
 * callback, and read two image configuration files. One file is an XML list of head image bounds,
 * parsed into HeadTexInfo. The other is a length-prefixed binary table of image sizes keyed by
 * file name, parsed into ImageConfigInfo.
 */
using UnityEngine;
using System.Security;
using Common;
using Mono.Xml;
using System.IO;
using System.Text;
using System.Collections.Generic;

/// <summary>
/// One XML entry of the NPC image config: the source file name and its four edge values, each 0
/// when the attribute does not parse as a float.
/// </summary>
public struct HeadTexInfo
{
    public string m_originfile;
    public float headImageTop;
    public float headImageBottom;
    public float headImageLeft;
    public float headImageRight;
}

/// <summary>
/// One record of the binary image config: source file name with its width and height.
/// </summary>
public struct ImageConfigInfo
{
    public string m_originfile;
    public int m_originWidth;
    public int m_originHeight;
}

public class ResourcesUtils
{
    /// <summary>
    /// Paths already starting with "Assets/" only get the extension. ("UI/Btn", ".prefab") becomes
    /// "Assets/Resources/UI/Btn.prefab", and "Assets/X" becomes "Assets/X.prefab".
    /// </summary>
    public static string GetAssetFullPath(string relatePath, string extension)
    {
        if (!relatePath.StartsWith("Assets/"))
        {
            return "Assets/Resources/" + relatePath + extension;
        }
        else
        {
            return relatePath + extension;
        }
    }

    /// <summary>
    /// Loads the asset at path through ResManager (Resources first, then a bundle already on
    /// disk) and calls callback with it, or with null when it is missing, so counting callers
    /// always get their call. No bundle stays open, so the second argument is null.
    /// </summary>
    public static void AsyncLoadAndCallbackWithAsset<T>(string path, System.Action<Object, AssetBundle> callback) where T : Object
    {
        Object asset = Res.ResManager.Instance.SyncLoadAsset(path);
        if (callback != null)
        {
            callback(asset as T, null);
        }
    }

    public static void LoadOffScene()
    {
        UnityEngine.SceneManagement.SceneManager.LoadScene("Off");
    }

    public static StringHashGen m_currHashGen = new StringHashGen(2147483647u, null);

    /// <summary>
    /// Returns null when the file is missing, and an empty list when the XML cannot be parsed. Each
    /// child element yields one entry in document order, with a missing or bad number left as 0 by
    /// TryParse.
    /// </summary>
    public static List<HeadTexInfo> LoadNpcImageConfig(string filePath)
    {
        if (!File.Exists(filePath))
        {
            return null;
        }
        List<HeadTexInfo> elementList = new List<HeadTexInfo>();
        SecurityParser root = MonoXmlUtils.LoadXml(filePath);
        if (root != null)
        {
            SecurityElement rootEle = root.ToXml();
            if (rootEle != null && rootEle.Children != null)
            {
                for (int i = 0, imax = rootEle.Children.Count; i < imax; ++i)
                {
                    SecurityElement ele = rootEle.Children[i] as SecurityElement;
                    if (ele != null)
                    {
                        HeadTexInfo info = new HeadTexInfo();
                        info.m_originfile = ele.Attribute("origin");
                        float.TryParse(ele.Attribute("top"), out info.headImageTop);
                        float.TryParse(ele.Attribute("bottom"), out info.headImageBottom);
                        float.TryParse(ele.Attribute("left"), out info.headImageLeft);
                        float.TryParse(ele.Attribute("right"), out info.headImageRight);
                        elementList.Add(info);
                    }
                }
            }
        }
        return elementList;
    }

    /// <summary>
    /// Each record is a 4-byte length read by BitConverter, then that many bytes of
    /// "name,width,height" text in the default encoding. Reading stops at end of file or at a
    /// length that is negative or larger than what remains. A record that is not three fields or
    /// has non-integer sizes makes the whole result null. A repeated name is logged and skipped,
    /// keeping the first.
    /// </summary>
    public static Dictionary<string, ImageConfigInfo> LoadImageConfigFromBin(string filePath)
    {
        if (!File.Exists(filePath))
        {
            return null;
        }
        Dictionary<string, ImageConfigInfo> dictInfo = new Dictionary<string, ImageConfigInfo>();
        using (FileStream fs = File.Open(filePath, FileMode.Open, FileAccess.Read))
        {
            int readlen = 0, datalen = 0;
            string recordText = "";
            string[] data = null;
            byte[] buf = new byte[4], databuf = null;
            while((readlen = fs.Read(buf, 0, 4)) > 0)
            {
                datalen = System.BitConverter.ToInt32(buf, 0);
                if (datalen < 0 || datalen > fs.Length - fs.Position)
                {
                    break;
                }
                databuf = new byte[datalen];
                readlen = fs.Read(databuf, 0, datalen);
                if (readlen == -1)   // 读取结束
                {
                    break;
                }
                recordText = System.Text.Encoding.Default.GetString(databuf);
                data = recordText.Split(',');
                if (data == null || data.Length != 3)
                {
                    Debug.LogError("LoadImageConfigFromBin: data is broken!!!! data = " + recordText);
                    return null;
                }
                ImageConfigInfo info = new ImageConfigInfo();
                info.m_originfile = data[0];
                if (dictInfo.ContainsKey(info.m_originfile))
                {
                    Debug.LogError("重复值在StreamingAssets/ImageConfig.bin：" + info.m_originfile);
                    continue;
                }
                if (int.TryParse(data[1], out info.m_originWidth) && int.TryParse(data[2], out info.m_originHeight))
                {
                    dictInfo.Add(info.m_originfile, info);
                }
                else
                {
                    Debug.LogError("LoadImageConfigFromBin: data is broken!!!! data = " + recordText);
                    return null;
                }                
            }
        }
        return dictInfo;
    }

    /// <summary>
    /// Reports false only for paths under "Resources/Default" and true for every other path; the
    /// two-argument overload reports true for all input.
    /// </summary>
    public static bool ExistAsset(string path)
    {
        if (path.Contains("Resources/Default"))
        {
            return false;
        }
        return true;
    }

    public static bool ExistAsset(string fullFilePath, string ext)
    {
        return true;
    }
}
