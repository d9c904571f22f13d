/*
 * Checks two folder scans against the fixture tree. Batch.GetPhotoFiles must keep only .jpg,
 * .jpeg, .png and .bmp files and drop names containing Template or template. FolderTreeControl
 * fills a check-box TreeView from a root, tags each node with a NodeFolderInfo and returns the
 * checked photo folders as targets. The tree test walks every node into a dictionary keyed by
 * path, so assertions can find nodes by path segments under the fixture root.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using Xunit;

namespace Teldalia.TrafficLane.Batch.Tests
{
    public class BatchFolderTests
    {
        [Fact]
        public void GetPhotoFiles_ListsPictureExtensionsAndLeavesOutTemplates()
        {
            using (var fx = new FolderFixture())
            {
                // A subfolder of its own, so the listing sees only the files written here.
                string dir = FolderFixture.Dir(Path.Combine(fx.Root, "写真"));
                foreach (string name in new[] { "a.jpg", "b.jpeg", "c.png", "d.bmp", "Template_e.jpg", "road_template.png" })
                {
                    FolderFixture.Photo(Path.Combine(dir, name));
                }
                // The .txt and .gif files hold plain text, so they can only be skipped by
                // extension. The .gif also shows that not every image type is listed.
                File.WriteAllText(Path.Combine(dir, "memo.txt"), "x");
                File.WriteAllText(Path.Combine(dir, "f.gif"), "x");

                // Sorted by name, so the comparison does not depend on the order the file system
                // returns entries.
                var names = Batch.GetPhotoFiles(dir).Select(Path.GetFileName).OrderBy(n => n).ToArray();

                Assert.Equal(new[] { "a.jpg", "b.jpeg", "c.png", "d.bmp" }, names);
            }
        }

        [Fact]
        public void SetRootFolder_TypesFoldersAndChecksOnlyPhotoBranches()
        {
            using (var fx = new FolderFixture())
            using (var tree = new TreeView { CheckBoxes = true })
            {
                // backup holds a photo yet is expected as Check, and 出力 holds only result.csv and
                // is also Check. So a folder's type rests on more than whether it holds photos.
                FolderFixture.Photo(Path.Combine(fx.Root, "backup", "001.jpg"));
                File.WriteAllText(Path.Combine(FolderFixture.Dir(Path.Combine(fx.Root, "出力")), "result.csv"), "No\n");
                var control = new FolderTreeControl(tree);

                control.SetRootFolder(fx.Root);

                var nodes = new Dictionary<string, TreeNode>();
                // Recursive walk keyed by FolderPath. Every node's Tag must be a NodeFolderInfo or
                // the cast throws.
                void Walk(TreeNodeCollection children)
                {
                    foreach (TreeNode n in children)
                    {
                        nodes[((NodeFolderInfo)n.Tag).FolderPath] = n;
                        Walk(n.Nodes);
                    }
                }
                Walk(tree.Nodes);
                // Both helpers rebuild a full path from segments, so a folder absent from the tree
                // throws KeyNotFoundException instead of failing an assertion.
                NodeFolderInfo Info(params string[] parts) => (NodeFolderInfo)nodes[Path.Combine(fx.Root, Path.Combine(parts))].Tag;
                bool Checked(params string[] parts) => nodes[Path.Combine(fx.Root, Path.Combine(parts))].Checked;

                Assert.Equal(NodeFolderType.Photo, Info("路線1", "R1").FolderType);
                // R1 holds 001.jpg and 002.jpg. The result.csv in its result subfolder is not
                // counted.
                Assert.Equal(2, Info("路線1", "R1").PhotoCount);
                Assert.Equal(NodeFolderType.Check, Info("路線1", "R1", "R1 診断結果").FolderType);
                Assert.Equal(NodeFolderType.Check, Info("backup").FolderType);
                Assert.Equal(NodeFolderType.Check, Info("出力").FolderType);
                Assert.Equal(NodeFolderType.Ai, Info("AI").FolderType);
                Assert.Equal(NodeFolderType.Non, Info("空").FolderType);
                // 路線1 has only subfolders and no photos of its own, so it is Non, like the empty
                // 空.
                Assert.Equal(NodeFolderType.Non, Info("路線1").FolderType);
                // Checking the root cascades to every folder but result and AI folders.
                Assert.True(Checked("路線1", "R2") && Checked("R3") && Checked("空"));
                Assert.False(Checked("路線1", "R1", "R1 診断結果") || Checked("AI") || Checked("backup"));

                // 空 is checked but typed Non and is left out, so a target must be both checked and
                // Photo: R1, R2 and R3.
                var targets = control.GetTargetNodes().Select(n => ((NodeFolderInfo)n.Tag).FolderPath).OrderBy(p => p);
                Assert.Equal(new[] { Path.Combine(fx.Root, "R3"), Path.Combine(fx.Root, "路線1", "R1"), Path.Combine(fx.Root, "路線1", "R2") }.OrderBy(p => p), targets);
            }
        }
    }
}
