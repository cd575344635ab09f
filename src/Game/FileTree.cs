using System.Collections.Generic;
using System.IO;

namespace Game
{
    /// <summary>
    /// A file list (".fls"): the relative paths of the files of a packaged folder, one per line.
    /// </summary>
    public class FileListFile
    {
        private readonly List<string> m_files = new List<string>();

        public List<string> files
        {
            get { return m_files; }
        }

        /// <summary>
        /// Reads the list; false when the file cannot be read.
        /// </summary>
        public bool ReadFromFile(string file)
        {
            m_files.Clear();
            if (string.IsNullOrEmpty(file) || !File.Exists(file))
            {
                return false;
            }
            try
            {
                foreach (string line in File.ReadAllLines(file))
                {
                    string path = line.Trim().Replace('\\', '/');
                    if (path.Length > 0 && !path.StartsWith("#"))
                    {
                        m_files.Add(path);
                    }
                }
                return true;
            }
            catch (IOException)
            {
                return false;
            }
        }
    }

    /// <summary>
    /// The files of a packaged folder by path (compared without case), each with its index in the
    /// list.
    /// </summary>
    public class FileTree
    {
        private readonly Dictionary<string, int> m_index = new Dictionary<string, int>();

        public int count
        {
            get { return m_index.Count; }
        }

        public bool LoadFromFileList(FileListFile list)
        {
            if (list == null)
            {
                return false;
            }
            m_index.Clear();
            for (int i = 0; i < list.files.Count; i++)
            {
                string key = list.files[i].ToLower();
                if (!m_index.ContainsKey(key))
                {
                    m_index.Add(key, i);
                }
            }
            return true;
        }

        /// <summary>
        /// Index of the file, or -1.
        /// </summary>
        public int GetFileIndex(string path)
        {
            int index;
            return path != null && m_index.TryGetValue(path.Replace('\\', '/').ToLower(), out index) ? index : -1;
        }

        public bool Contains(string path)
        {
            return GetFileIndex(path) >= 0;
        }
    }
}
