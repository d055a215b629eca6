/*
 * Static helpers that work on directory trees and path strings: they change file attributes, copy
 * and delete whole trees, and convert paths between absolute and relative forms. The tree
 * operations recurse through Directory.GetDirectories and Directory.GetFiles. The two-argument
 * DeleteDirectory runs SetFileAttributes, then a rename, then the one-argument DeleteDirectory, in
 * that order. The one-argument ResolvePath splits a path at its first ".." and passes both halves
 * to the two-argument form. MakeShortPath calls GetShortPathName in kernel32.dll through the
 * Kernel32 platform invoke class at the end.
 */
using System;
using System.IO;
using System.Collections.Generic;
using System.Text;

namespace Common.FileSystemUtilities
{
    #region Public Methods

    /// <summary>
    /// 提供一些有关文件系统的实用操作方法
    /// </summary>
    public class FileSystem
    {
        /// <summary>
        /// 获取长路径文件夹或文件对应的短路径格式。
        /// </summary>
        /// <param name="path">长路径字符串。</param>
        /// <returns>返回长路径文件或文件夹对应的短路径格式</returns>
        public static string MakeShortPath(string path)
        {
            // The same 255 is both the StringBuilder capacity and the buffer size passed to the
            // API, so the two must change together. The count GetShortPathName returns is not
            // checked, so the result is whatever text the call left in the buffer.
            int length = 255;
            StringBuilder fileShortName = new StringBuilder(length);

            Kernel32.GetShortPathName(path, fileShortName, length);

            return fileShortName.ToString();
        }

        /// <summary>
        /// 递归查找path下所有包括子路径的文件，并修改其文件属性。
        /// </summary>
        /// <param name="path">文件路径。</param>
        /// <param name="recurse">搜索的子目录中是否也包含。</param>
        /// <param name="attributes">修改的文件属性。</param>
        public static void SetFileAttributes(string path, bool recurse, FileAttributes attributes)
        {
            // Subdirectories are handled depth first, before this directory's files. Only files
            // get the new attributes, never the directories themselves, and the value replaces
            // every existing flag rather than adding to them.
            if (recurse)
            {
                string[] directories = Directory.GetDirectories(path);

                foreach (string eachDir in directories)
                {
                    SetFileAttributes(eachDir, recurse, attributes);
                }
            }

            string[] files = Directory.GetFiles(path);

            foreach (string eachFile in files)
            {
                FileInfo info = new FileInfo(eachFile);

                info.Attributes = attributes;
            }
        }

        /// <summary>
        /// 拷贝sourcePath下面的所有文件及文件夹到destinationPath。
        /// </summary>
        /// <param name="sourcePath">拷贝的来源目录。</param>
        /// <param name="destinationPath">拷贝的目标目录。</param>
        /// <param name="overwrite">是否允许覆盖目标目录下的同名文件。</param>
        public static void CopyDirectory(string sourcePath, string destinationPath, bool overwrite)
        {
            // Creating the target here also lets each recursive call recreate the empty
            // subdirectories of the source.
            if (!Directory.Exists(destinationPath))
            {
                Directory.CreateDirectory(destinationPath);
            }

            string[] directories = Directory.GetDirectories(sourcePath);

            foreach (string eachDir in directories)
            {
                DirectoryInfo di = new DirectoryInfo(eachDir);
                CopyDirectory(di.FullName, Path.Combine(destinationPath, di.Name), overwrite);
            }

            string[] files = Directory.GetFiles(sourcePath);

            foreach (string eachFile in files)
            {
                FileInfo fileInfo = new FileInfo(eachFile);
                // With overwrite false, File.Copy throws IOException when the target file already
                // exists, and the copy stops part way through.
                File.Copy(fileInfo.FullName, Path.Combine(destinationPath, fileInfo.Name), overwrite);
            }
        }

        /// <summary>
        /// 删除指定目录下所有文件以及子目录文件
        /// </summary>
        /// <param name="path">目标路径</param>
        public static void DeleteDirectory(string path)
        {
            string[] files = Directory.GetFiles(path);

            foreach (string eachFile in files)
            {
                // File.Delete refuses read-only files, so each file is reset to Normal first; the
                // subdirectories themselves keep their attributes.
                File.SetAttributes(eachFile, FileAttributes.Normal);
                File.Delete(eachFile);
            }

            string[] directories = Directory.GetDirectories(path);

            foreach (string eachDir in directories)
            {
                DeleteDirectory(eachDir);
            }

            // Directory.Delete without the recursive flag needs an empty directory, so it must
            // come after both loops above.
            Directory.Delete(path);
        }

        /// <summary>
        /// 删除指定目录下所有文件以及子目录文件
        /// </summary>
        /// <param name="path">目标路径</param>
        /// <param name="tempSuffix">删除前的临时后缀名</param>
        public static void DeleteDirectory(string path, string tempSuffix)
        {
            // Attributes are cleared on the whole tree first. The directory is then renamed by
            // plain string concatenation, so C:\data with suffix .del becomes C:\data.del, and
            // only the renamed directory is deleted. The original name is free as soon as the move
            // succeeds.
            FileSystem.SetFileAttributes(path, true, FileAttributes.Normal);

            string deletedPath = string.Format("{0}{1}", path, tempSuffix);

            Directory.Move(path, deletedPath);

            DeleteDirectory(deletedPath);
        }

        /// <summary>
        /// 提供从指定起始目录开始查找，找到指定目标路径的相对路径。
        /// </summary>
        /// <param name="fromDirectory">相对路径的起始目录。</param>
        /// <param name="toPath">要寻找的目标路径。</param>
        /// <returns>目标路径相对于起始目录的相对路径。</returns>
        public static string MakePathRelative(string fromDirectory, string toPath)
        {
            if (fromDirectory == null)
                throw new ArgumentNullException("fromDirectory");

            if (fromDirectory.Length == 0)
                throw new ArgumentException("必须包含有效的路径", "fromDirectory");

            if (toPath == null)
                throw new ArgumentNullException("toPath");

            if (toPath.Length == 0)
                throw new ArgumentException("必须包含有效的路径", "toPath");

            if (Path.IsPathRooted(fromDirectory) && Path.IsPathRooted(toPath))
            {
                string fromRootPath = Path.GetPathRoot(fromDirectory);
                string toPathRootPath = Path.GetPathRoot(toPath);

                // This string.Compare is case-sensitive, so roots that differ only in letter case
                // are rejected.
                if (string.Compare(fromRootPath, toPathRootPath) != 0)
                {
                    throw new ArgumentException(string.Format("路径 '{0}' 和 '{1}' 具有不同的根路径", fromDirectory, toPath));
                }
            }

            // Only Path.DirectorySeparatorChar splits the segments, and they are compared
            // case-sensitively. Example: from C:\a\b to C:\a\c\d.txt gives [C:, a, b] and [C:, a,
            // c, d.txt]. That makes lastCommonRoot 1, adds one .. for b, and returns ..\c\d.txt.
            string[] fromPaths = fromDirectory.Split(Path.DirectorySeparatorChar);

            string[] toPaths = toPath.Split(Path.DirectorySeparatorChar);

            int length = Math.Min(fromPaths.Length, toPaths.Length);

            int lastCommonRoot = -1;

            for (int x = 0; x < length; ++x)
            {
                if (string.Compare(fromPaths[x], toPaths[x]) != 0)
                    break;

                lastCommonRoot = x;
            }

            // A value of -1 means even the first segments differ, for example two relative paths
            // that start with different names.
            if (lastCommonRoot == -1)
            {
                throw new ArgumentException(string.Format("路径 '{0}' 和 '{1}' 没有共同的前缀路径。", fromDirectory, toPath));
            }

            List<string> relativePaths = new List<string>();

            for (int x = lastCommonRoot + 1; x < fromPaths.Length; ++x)
            {
                // Empty segments, such as the one after the trailing separator in C:\a\b\, add no
                // .. step.
                if (fromPaths[x].Length > 0)
                    relativePaths.Add("..");
            }

            for (int x = lastCommonRoot + 1; x < toPaths.Length; ++x)
            {
                relativePaths.Add(toPaths[x]);
            }

            // Identical paths leave the list empty and return an empty string.
            return string.Join(Path.DirectorySeparatorChar.ToString(), relativePaths.ToArray());
        }

        /// <summary>
        /// 将路径中有..的地方解析为完整的路径形式
        /// </summary>
        public static string ResolvePath(string path)
        {
            string resolvePath = path;

            // Only the first .. is used as the split point; any later ones stay in pathPost and
            // are handled by the two-argument loop. Example: C:\a\b\..\c splits into C:\a\b\ and
            // ..\c, which resolves to C:\a\c.
            if (path.Contains(".."))
            {
                int point = path.IndexOf("..");
                string pathPre = path.Substring(0, point);
                string pathPost = path.Substring(point);
                resolvePath = FileSystem.ResolvePath(pathPre, pathPost);
            }

            return resolvePath;
        }

        /// <summary>
        /// 将相对路径根据root路径转换为完整路径
        /// </summary>
        public static string ResolvePath(string root, string relativePath)
        {
            // A rooted second argument is returned unchanged, and root is ignored.
            if (Path.IsPathRooted(relativePath))
            {
                return relativePath;
            }

            string path = "";

            char[] c = { '\\', '/' };

            // GetDirectoryName drops the last segment of root unless root ends with a separator,
            // so root acts like a file path: root C:\a\b.txt with c.txt gives C:\a\c.txt.
            string dir = Path.GetDirectoryName(root);

            // When root is itself a drive root, GetDirectoryName yields nothing, so the root
            // string is used instead.
            if (string.IsNullOrEmpty(dir))
            {
                dir = Path.GetPathRoot(root);
            }

            // Input is split on both slash kinds, but the output is joined with
            // Path.DirectorySeparatorChar only.
            string[] dirs = dir.Split(c);
            List<string> nDirs = new List<string>(dirs);

            string[] relDirs = relativePath.Split(c);
            foreach (string d in relDirs)
            {
                if (d == "..")
                {
                    // The Count check keeps the first segment, so extra .. steps stop there
                    // instead of removing it.
                    if (nDirs.Count > 1)
                        nDirs.RemoveAt(nDirs.Count - 1);
                }
                else if (d == ".")
                {
                    continue;
                }
                else
                {
                    nDirs.Add(d);
                }
            }

            // isFirst puts a separator between segments but not before the first one.
            bool isFirst = true;
            foreach (string d in nDirs)
            {
                if (isFirst)
                {
                    isFirst = false;
                }
                else
                {
                    path += Path.DirectorySeparatorChar;
                }

                path += d;
            }

            return path;
        }

        #endregion
    }

    internal class Kernel32
    {
        /// <summary>
        /// CharSet.Auto with LPTStr marshals both strings in the platform's native character width,
        /// and shortPathLength gives the buffer size in characters.
        /// </summary>
        [System.Runtime.InteropServices.DllImport("kernel32.dll", CharSet = System.Runtime.InteropServices.CharSet.Auto)]
        public static extern int GetShortPathName([System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.LPTStr)]string path, [System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.LPTStr)]StringBuilder shortPath, int shortPathLength);
    }
}
