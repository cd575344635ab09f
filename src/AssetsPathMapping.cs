/*
 * Loads a text config of "original#index" lines into a lookup from index segment to original
 * directory, then rewrites slash-separated paths by replacing each segment found in that lookup.
 * Load must run before ConvertPath, because ConvertPath only reads the dictionary that Load fills,
 * and each later Load discards the previous entries.
 */
using System;
using System.IO;
using Common;

public class AssetsPathMapping : Singleton<AssetsPathMapping>
{
    public bool Load(string path="")
    {
        if (string.IsNullOrEmpty(path))
        {
            // An empty argument falls back to the configured default path, so Load() with no
            // argument reads the standard mapping file.
            path = FileUtils.AssetsPathMappingConfigPath;
        }

        // 清空索引列表
        m_mappingsAssetsIndex.Clear();
        // Both tables are emptied before the file check, so a missing file leaves the mapping
        // empty and Load returns false.
        m_mappingsIndexAssets.Clear();
        bool loaded = false;
        // 读取配置文本
        if (File.Exists(path))
        {
            using (StreamReader sr = new StreamReader(path))
            {
                string line = sr.ReadLine();
                // Reading stops at the first empty line or at end of file, so any lines after a
                // blank line are ignored.
                while (!string.IsNullOrEmpty(line))
                {
                    string[] vec = line.Split(new char[] { '#' });
                    // Lines without exactly one '#' are skipped silently, while a line with an
                    // empty half is logged but still added.
                    if (vec.Length == 2)
                    {
                        if (string.IsNullOrEmpty(vec[0]) || string.IsNullOrEmpty(vec[1]))
                        {
                            ULogFile.sharedInstance.LogEx("AssetsLog", "Load Assets Path Mapping Config Failed!{0}, {1} is empty", vec[0], vec[1]);
                        }
                        // The second field is the key: for "Art/Char#c1", segment "c1" maps back
                        // to "Art/Char".
                        m_mappingsIndexAssets.Add(vec[1], vec[0]);
                    }
                    line = sr.ReadLine();
                }
                sr.Close();
                loaded = true;
            }
        }
        return loaded;
    }

    public string ConvertPath(string path)
    {
        string p = string.Empty;
        if (string.IsNullOrEmpty(path))
        {
            return p;
        }
        string[] vec = path.Split(new char[] { '/' });
        if (vec != null)
        {
            for (int i = 0; i < vec.Length; ++i)
            {
                string segment = vec[i];
                
                string orgDir = string.Empty;
                if (m_mappingsIndexAssets.TryGetValue(segment, out orgDir))
                {
                    // A mapped segment is replaced by its directory plus "/", so with c1 mapped to
                    // Art/Char, "c1/hero.prefab" becomes "Art/Char/hero.prefab".
                    p += orgDir;
                    p += "/";
                }
                else
                {
                    // An unmapped segment is appended as is, with no separator; only the last
                    // segment, normally the file name, is expected to be unmapped, so any earlier
                    // one is logged.
                    p += segment;
                    if (i + 1 != vec.Length)
                    {
                        ULogFile.sharedInstance.LogEx("AssetsLog", "Convert Assets Path Failed! File:{0}, Curr:{1}, index:{2}", path, p, i);
                    }
                }
            }
        }
        return p;
    }

    public override void Initialize()
    {
    }

    public override void Uninitialize()
    {
        
    }
    private DictsString m_mappingsAssetsIndex = new DictsString();
    private DictsString m_mappingsIndexAssets = new DictsString();
}
