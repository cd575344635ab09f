/*
 * Keeps a static cache of FileTree objects keyed by directory name, each built from a
 * "<dirName>.fls" file list read through FileListFile. GetTree only looks in the cache, while
 * CacheTree loads the tree and stores it when the name is not yet cached.
 */
namespace Game
{
    using Common;
    using System.Collections.Generic;

    //这个类用于存储打包的资源文件夹目录结构，读取文件名路径数据来源是fls文件
    public static class ResFileTree
    {
        #region const and fields

        private const string ExtensionName = "fls";

        /// <summary>
        /// Holds only trees that loaded successfully; a failed load is not stored, so a later
        /// CacheTree call for the same name tries the file again.
        /// </summary>
        private static Dictionary<string, FileTree> m_trees;

        #endregion

        #region class def
        static ResFileTree()
        {
            m_trees = new Dictionary<string, FileTree>();
        }
        #endregion

        /// <summary>
        /// Returns null on a miss instead of loading, so a caller that needs the tree must have
        /// called CacheTree for that name first.
        /// </summary>
        public static FileTree GetTree(string dirName)
        {
            FileTree tree = null;
            if (m_trees.TryGetValue(dirName, out tree))
            {
                return tree;
            }

            return null;
        }

        public static FileTree CacheTree(string dirName)
        {
            FileTree tree = null;
            if (m_trees.TryGetValue(dirName, out tree))
            {
                return tree;
            }

            FileTree loadTree = ResFileTree.LoadTree(dirName);
            if (loadTree != null)
            {
                m_trees.Add(dirName, loadTree);
                tree = loadTree;
            }

            return tree;
        }

        private static FileTree LoadTree(string dirName)
        {
            // Example: dirName "ui/atlas" reads the file "ui/atlas.fls".
            string file = string.Format("{0}.{1}", dirName, ExtensionName);
            FileListFile flsFile = new FileListFile();
            if (flsFile.ReadFromFile(file))
            {
                FileTree tree = new FileTree();
                //这个函数用于将内存中ToBytes后的流数据，读取存储进对应的节点
                //这里不访问静态数据，以保证线程安全
                if (tree.LoadFromFileList(flsFile))
                {
                    return tree;
                }
            }

            return null;
        }
    }
}
