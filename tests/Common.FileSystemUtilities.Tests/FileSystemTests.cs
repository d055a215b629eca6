/*
 * xUnit tests for the FileSystem helpers. Each test gets its own folder under the system temp
 * path. The constructor creates that folder and Dispose removes it recursively. WriteFile places
 * files inside it and creates parent folders as needed. The attribute, copy and delete tests work
 * on real files. The MakePathRelative and ResolvePath tests use fixed string paths and never touch
 * the disk.
 */
using System;
using System.IO;
using Xunit;

namespace Common.FileSystemUtilities.Tests
{
    /// <summary>
    /// 每个测试在新建的临时目录中进行，结束后删除该目录。
    /// </summary>
    public class FileSystemTests : IDisposable
    {
        /// <summary>
        /// xUnit builds a new instance for each test, and the "N" format gives 32 hex digits
        /// without hyphens, so each test gets a fresh folder name.
        /// </summary>
        private readonly string root = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N"));

        public FileSystemTests()
        {
            Directory.CreateDirectory(root);
        }

        public void Dispose()
        {
            Directory.Delete(root, true);
        }

        /// <summary>
        /// Creates any missing parent folders first, so nested paths such as "a/b/nested.txt" can
        /// be written in one call; returns the full path.
        /// </summary>
        private string WriteFile(string relativePath, string content)
        {
            string file = Path.Combine(root, relativePath);
            Directory.CreateDirectory(Path.GetDirectoryName(file));
            File.WriteAllText(file, content);
            return file;
        }

        [Fact]
        public void MakeShortPathGivesExistingPathAndEmptyForMissing()
        {
            string folder = Path.Combine(root, "with space");
            Directory.CreateDirectory(folder);

            // Expects an existing path containing a space to come back unchanged and a missing
            // path to give an empty string.
            Assert.Equal(folder, FileSystem.MakeShortPath(folder));
            Assert.Equal("", FileSystem.MakeShortPath(Path.Combine(root, "missing")));
        }

        [Fact]
        public void SetFileAttributesRecursiveReachesNestedFiles()
        {
            string nested = WriteFile("a/b/nested.txt", "x");

            FileSystem.SetFileAttributes(root, true, FileAttributes.ReadOnly);

            Assert.True(File.GetAttributes(nested).HasFlag(FileAttributes.ReadOnly));
        }

        [Fact]
        public void SetFileAttributesWithoutRecurseChangesOnlyTopFiles()
        {
            string top = WriteFile("top.txt", "x");
            string nested = WriteFile("a/nested.txt", "x");

            // With recurse false, only files directly in root should change; the file in "a" must
            // stay writable.
            FileSystem.SetFileAttributes(root, false, FileAttributes.ReadOnly);

            Assert.True(File.GetAttributes(top).HasFlag(FileAttributes.ReadOnly));
            Assert.False(File.GetAttributes(nested).HasFlag(FileAttributes.ReadOnly));
        }

        [Fact]
        public void CopyDirectoryCopiesTreeAndHonoursOverwrite()
        {
            string source = Path.Combine(root, "source");
            string destination = Path.Combine(root, "destination");
            string copied = Path.Combine(destination, "a", "b.txt");
            WriteFile("source/a/b.txt", "old");

            FileSystem.CopyDirectory(source, destination, false);
            Assert.Equal("old", File.ReadAllText(copied));

            // A second copy without overwrite onto existing files must throw; the copy that
            // follows with overwrite true must replace "old" with "new".
            Assert.Throws<IOException>(() => FileSystem.CopyDirectory(source, destination, false));

            WriteFile("source/a/b.txt", "new");
            FileSystem.CopyDirectory(source, destination, true);
            Assert.Equal("new", File.ReadAllText(copied));
        }

        [Fact]
        public void DeleteDirectoryRemovesTreeOfReadOnlyFiles()
        {
            string tree = Path.Combine(root, "tree");
            WriteFile("tree/top.txt", "x");
            WriteFile("tree/a/b/nested.txt", "x");
            // Files are made read-only first, so the test shows DeleteDirectory removes the tree
            // anyway.
            FileSystem.SetFileAttributes(tree, true, FileAttributes.ReadOnly);

            FileSystem.DeleteDirectory(tree);

            Assert.False(Directory.Exists(tree));
        }

        [Fact]
        public void DeleteDirectoryWithTempSuffixLeavesNeitherFolder()
        {
            string tree = Path.Combine(root, "tree");
            WriteFile("tree/a/nested.txt", "x");

            FileSystem.DeleteDirectory(tree, ".deleting");

            Assert.False(Directory.Exists(tree));
            // Also checks that no folder named with the suffix is left beside the tree.
            Assert.False(Directory.Exists(tree + ".deleting"));
        }

        [Fact]
        public void MakePathRelativeWalksUpFromCommonPrefix()
        {
            // The common prefix is "/srv/app", the leftover part "bin" becomes "..", and
            // "data/x.txt" is appended.
            Assert.Equal("../data/x.txt", FileSystem.MakePathRelative("/srv/app/bin", "/srv/app/data/x.txt"));
        }

        [Fact]
        public void MakePathRelativeRejectsInvalidPaths()
        {
            Assert.Throws<ArgumentNullException>(() => FileSystem.MakePathRelative(null, "/srv"));
            Assert.Throws<ArgumentNullException>(() => FileSystem.MakePathRelative("/srv", null));
            Assert.Throws<ArgumentException>(() => FileSystem.MakePathRelative("", "/srv"));
            Assert.Throws<ArgumentException>(() => FileSystem.MakePathRelative("/srv", ""));
            // Assert.Throws matches the exact type, so the null cases must throw
            // ArgumentNullException and the empty or relative inputs plain ArgumentException.
            Assert.Throws<ArgumentException>(() => FileSystem.MakePathRelative("srv/a", "opt/b"));
        }

        [Fact]
        public void ResolvePathResolvesParentParts()
        {
            // "bin/.." cancels out, giving /srv/app/data/x.txt; in the last case ".." at the root
            // stays at the root.
            Assert.Equal("/srv/app/data/x.txt", FileSystem.ResolvePath("/srv/app/bin/../data/x.txt"));
            Assert.Equal("/srv/app/bin/x.txt", FileSystem.ResolvePath("/srv/app/bin/x.txt"));
            Assert.Equal("/tmp/x.txt", FileSystem.ResolvePath("/../tmp/x.txt"));
        }

        [Fact]
        public void ResolvePathAgainstRootSkipsDotPartsAndKeepsRootedPaths()
        {
            // The relative part is resolved against conf.ini's folder "/srv/app": ".." gives /srv,
            // "." is skipped, and "lib/y.dll" is appended. A rooted second path comes back as
            // given.
            Assert.Equal("/srv/lib/y.dll", FileSystem.ResolvePath("/srv/app/conf.ini", "../lib/./y.dll"));
            Assert.Equal("/opt/z.dll", FileSystem.ResolvePath("/srv/app/conf.ini", "/opt/z.dll"));
        }
    }
}
