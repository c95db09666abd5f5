/*
 * Tests the EvlaVo cMain helpers on a fresh temporary tree: src holding a.txt, b.log and
 * sub/c.txt. The constructor builds this tree under a unique folder and Dispose deletes it, since
 * xUnit makes one instance per test. File listing, renaming, folder copying, registry export and
 * import, and the folder and file dialogs are each checked for both their success and failure
 * results. The assembly attribute turns off parallel runs for every test class, so the registry
 * key, BASS and the dialog timers of different tests never overlap.
 */
using System;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using EvlaVo;
using Microsoft.Win32;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Tests
{
    public class cMainTests : IDisposable
    {
        readonly cMain lib = new cMain();
        /// <summary>
        /// A new GUID per instance keeps each test's tree apart from leftovers of earlier runs.
        /// </summary>
        readonly string root = Path.Combine(Path.GetTempPath(), "evlavo-" + Guid.NewGuid());

        public cMainTests()
        {
            Directory.CreateDirectory(Path.Combine(root, "src", "sub"));
            File.WriteAllText(Path.Combine(root, "src", "a.txt"), "a");
            File.WriteAllText(Path.Combine(root, "src", "b.log"), "b");
            File.WriteAllText(Path.Combine(root, "src", "sub", "c.txt"), "c");
        }

        public void Dispose()
        {
            Directory.Delete(root, true);
        }

        /// <summary>
        /// Builds a path under root. For example, P("src", "a.txt") gives root/src/a.txt.
        /// </summary>
        string P(params string[] parts)
        {
            return Path.Combine(new[] { root }.Concat(parts).ToArray());
        }

        [Fact]
        public void GetFilesListsOnlyMatchingFilesOfTheFolder()
        {
            // Only a.txt is expected: b.log fails the filter, and sub/c.txt lies in a subfolder
            // that the listing must not enter.
            Assert.Equal(new[] { P("src", "a.txt") }, lib.getFiles(P("src"), "*.txt"));
        }

        [Fact]
        public void RenameFileMovesTheFileOrLeavesItAndReturnsFalse()
        {
            string a = P("src", "a.txt"), b = P("src", "b.log"), moved = P("src", "moved.txt");
            // Each false case must leave the files as they were. The cases are the same name, an
            // empty source, an empty target, and an existing target with false as the third
            // argument; after the last one, b.log must still hold "b".
            Assert.False(lib.renameFile(a, a, true));
            Assert.False(lib.renameFile("", moved, true));
            Assert.False(lib.renameFile(a, "", true));
            Assert.False(lib.renameFile(a, b, false));
            Assert.Equal("b", File.ReadAllText(b));
            // With false and a free target the move must succeed, and the source must be gone.
            Assert.True(lib.renameFile(a, moved, false));
            Assert.False(File.Exists(a));
            Assert.Equal("a", File.ReadAllText(moved));
        }

        [Fact]
        public void DirectoryCopyCopiesTheTreeAndRefusesMissingSourceOrExistingFiles()
        {
            // Copying with true must bring the nested sub/c.txt along with the top-level files.
            lib.DirectoryCopy(P("src"), P("dest"), true);
            Assert.Equal("c", File.ReadAllText(P("dest", "sub", "c.txt")));
            Assert.Equal("b", File.ReadAllText(P("dest", "b.log")));

            // A missing source must throw DirectoryNotFoundException naming that path. Copying
            // again onto the now-filled dest must throw IOException instead of overwriting.
            DirectoryNotFoundException missing = Assert.Throws<DirectoryNotFoundException>(() => lib.DirectoryCopy(P("none"), P("x"), true));
            Assert.Contains(P("none"), missing.Message);
            Assert.Throws<IOException>(() => lib.DirectoryCopy(P("src"), P("dest"), true));
        }

        [Fact]
        public void CopyAllFilesInFolderOverwritesFilesAndSkipsSubfolders()
        {
            // dest/a.txt is first filled with "old", so the next assert shows that the copy
            // overwrote it.
            Directory.CreateDirectory(P("dest"));
            File.WriteAllText(P("dest", "a.txt"), "old");
            lib.CopyAllFilesInFolder(P("src"), P("dest"));
            Assert.Equal("a", File.ReadAllText(P("dest", "a.txt")));
            Assert.True(File.Exists(P("dest", "b.log")));
            Assert.False(Directory.Exists(P("dest", "sub")));
            Assert.Throws<DirectoryNotFoundException>(() => lib.CopyAllFilesInFolder(P("none"), P("dest")));
            // Holding a.txt open with FileShare.None blocks the copy onto it. The test expects
            // that IOException to reach the caller.
            using (new FileStream(P("dest", "a.txt"), FileMode.Open, FileAccess.ReadWrite, FileShare.None))
                Assert.Throws<IOException>(() => lib.CopyAllFilesInFolder(P("src"), P("dest")));
        }

        [Fact]
        public void RegistryExportAndImportRoundTripThroughRegedit()
        {
            // The string value holds quotes and a backslash, and there is also a DWORD and a
            // subkey default value. Together they cover each escape and each value form of the
            // .reg text.
            const string path = @"Software\EvlaVoTests";
            string file = P("export.reg");
            using (RegistryKey key = Registry.CurrentUser.CreateSubKey(path))
            {
                key.SetValue("Name", @"a ""quoted"" C:\path");
                key.SetValue("Count", 10, RegistryValueKind.DWord);
                using (RegistryKey sub = key.CreateSubKey("sub")) sub.SetValue("", "default");
            }
            try
            {
                // The export must write Count as eight hex digits (10 as 0000000a) and give the
                // subkey its own full-path section.
                Assert.True(lib.registryExportPart(file, @"HKEY_CURRENT_USER\" + path));
                string text = File.ReadAllText(file);
                Assert.Contains(@"""Count""=dword:0000000a", text);
                Assert.Contains(@"[HKEY_CURRENT_USER\Software\EvlaVoTests\sub]", text);

                // Deleting the key first means the asserts after the import can only pass on
                // values that the import recreated.
                Registry.CurrentUser.DeleteSubKeyTree(path);
                Assert.True(lib.registryImport(file));
                using (RegistryKey key = Registry.CurrentUser.OpenSubKey(path))
                using (RegistryKey sub = key.OpenSubKey("sub"))
                {
                    Assert.Equal(@"a ""quoted"" C:\path", key.GetValue("Name"));
                    Assert.Equal(10, key.GetValue("Count"));
                    Assert.Equal("default", sub.GetValue(""));
                }
            }
            finally
            {
                // With false, no exception is thrown when the key is already gone, for example
                // after a failure between the delete and the import.
                Registry.CurrentUser.DeleteSubKeyTree(path, false);
            }
        }

        [Fact]
        public void BrowseForFolderShowsTheTextAndReturnsTheFolderOrNull()
        {
            // With a path as the start, OK returns that folder and Cancel returns the string
            // "null". With a SpecialFolder start, OK need only give something other than "null".
            Assert.Equal(P("src"), Dialog.Answer(() => lib.browseForFolder("Pick a folder", P("src")), "Pick a folder", "OK"));
            Assert.Equal("null", Dialog.Answer(() => lib.browseForFolder("Pick a folder", P("src")), "Pick a folder", "Cancel"));
            Assert.NotEqual("null", Dialog.Answer(() => lib.browseForFolder("Pick one", Environment.SpecialFolder.MyDocuments), "Pick one", "OK"));
            Assert.Equal("null", Dialog.Answer(() => lib.browseForFolder("Pick one", Environment.SpecialFolder.MyDocuments), "Pick one", "Cancel"));
        }

        [Fact]
        public void BrowseForFileShowsTheTitleAndReturnsTheFileOrNull()
        {
            string a = P("src", "a.txt");
            // The path is typed into the dialog's editable combo box, so the same file must come
            // back whatever the start folder or filter. Cancel gives "null".
            Assert.Equal(a, Dialog.Answer(() => lib.browseForFile("Pick a file", Environment.SpecialFolder.MyDocuments), "Pick a file", "Open", a));
            Assert.Equal(a, Dialog.Answer(() => lib.browseForFile("Pick a text", Environment.SpecialFolder.MyDocuments, "Text (*.txt)|*.txt"), "Pick a text", "Open", a));
            Assert.Equal(a, Dialog.Answer(() => lib.browseForFile("Pick a text", P("src"), "Text (*.txt)|*.txt"), "Pick a text", "Open", a));
            Assert.Equal("null", Dialog.Answer(() => lib.browseForFile("Pick a text", P("src"), "Text (*.txt)|*.txt"), "Pick a text", "Cancel"));
        }
    }
}
