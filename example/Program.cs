/*
 * Runs each FileSystem helper once against the folder named on the command line and prints what it
 * returns. The steps must run in this order. The folder is first copied to a sibling named with
 * ".copy". The copy's files are then made read-only and counted. Next come relative and resolved
 * paths between the original and the copy. Last, the copy is deleted, so every step after
 * CopyDirectory relies on the copy existing.
 */
using System;
using System.IO;
using System.Linq;

namespace Common.FileSystemUtilities.Example
{
    /// <summary>
    /// 对给定目录调用每个方法并打印结果，给定目录保持原样。
    /// </summary>
    public class Program
    {
        public static int Main(string[] args)
        {
            // Exits with code 1 unless exactly one argument is given.
            if (args.Length != 1)
            {
                Console.WriteLine("usage: dotnet run --project example -- <folder>");
                return 1;
            }

            // A trailing separator is trimmed so GetFileName yields the folder's own name:
            // "/data/photos/" becomes "/data/photos", so the copy is "/data/photos.copy".
            string folder = Path.GetFullPath(args[0]).TrimEnd(Path.DirectorySeparatorChar);
            string copyName = Path.GetFileName(folder) + ".copy";
            string copy = Path.Combine(Path.GetDirectoryName(folder), copyName);

            Console.WriteLine("MakeShortPath:     {0}", FileSystem.MakeShortPath(folder));

            // With overwrite false, the tests expect an IOException if a copy is left over from an
            // earlier run.
            FileSystem.CopyDirectory(folder, copy, false);
            Console.WriteLine("CopyDirectory:     {0}", copy);

            FileSystem.SetFileAttributes(copy, true, FileAttributes.ReadOnly);
            string[] copiedFiles = Directory.GetFiles(copy, "*", SearchOption.AllDirectories);
            int readOnly = copiedFiles.Count(f => File.GetAttributes(f).HasFlag(FileAttributes.ReadOnly));
            Console.WriteLine("SetFileAttributes: {0} of {1} files read-only", readOnly, copiedFiles.Length);

            Console.WriteLine("MakePathRelative:  {0}", FileSystem.MakePathRelative(folder, copy));

            // A path that leaves the folder and comes back to its sibling, such as
            // "/data/photos/../photos.copy", which ResolvePath should collapse to the copy's path.
            string throughFolder = Path.Combine(folder, "..", copyName);
            Console.WriteLine("ResolvePath:       {0} -> {1}", throughFolder, FileSystem.ResolvePath(throughFolder));

            FileSystem.DeleteDirectory(copy, ".deleting");
            // Exists reports false when the delete removed the copy.
            Console.WriteLine("DeleteDirectory:   {0} exists: {1}", copy, Directory.Exists(copy));

            return 0;
        }
    }
}
