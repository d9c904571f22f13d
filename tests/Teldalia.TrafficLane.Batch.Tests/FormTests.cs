/*
 * Drives the two batch windows as a user would, on real forms, pumping the message loop where
 * timers must tick. The frmBatch test wires the client's three events, fills the grid from the
 * fixture and clicks Start twice. The first click comes with unset line colours and must not raise
 * BatchAction. The second comes after the colours are set, and its BatchAction handler plays the
 * client's part while Batch's static running flags are up. The frmProgress test feeds the static
 * PrgInfo and waits for the form's timer to copy Step1000 to the bar and close the form once
 * IsWorking drops.
 */
using System.IO;
using System.Linq;
using System.Windows.Forms;
using Teldalia.TrafficLane.AI;
using Xunit;

namespace Teldalia.TrafficLane.Batch.Tests
{
    public class FormTests
    {
        [Fact]
        public void FrmBatch_StartsCheckedPhotoFoldersWithTheirColours_AsTheClientUsesIt()
        {
            using (var fx = new FolderFixture())
            using (var form = new frmBatch())
            {
                BatchActionEventArgs action = null;
                bool closedWhileRunning = false, ended = false;
                // Answers the form's query for AI availability; chkAIRoadArea is expected to be
                // enabled further down.
                form.RequestInf += (s, e) => e.CanAIRoadArea = true;
                form.EndMainBatch += (s, e) => ended = true;
                // Runs inside the second Start click. It checks Batch's static counters at the
                // first of the two targets, then tries to close the window and press Cancel
                // mid-run.
                form.BatchAction += (s, e) =>
                {
                    action = e;
                    Assert.True(Batch.IsRunning);
                    Assert.Equal(2, Batch.RunningTargetCount);
                    Assert.Equal(0, Batch.RunningTargetIndex);
                    form.Close();
                    // Closing during a run must leave the form visible and EndMainBatch not yet
                    // raised.
                    closedWhileRunning = form.Visible && !ended;
                    FolderFixture.Find<Button>(form, "btnCancel").PerformClick();
                    Assert.True(Batch.IsCancelRun);
                    // The client's loop, done: marks the rows and drops the running flag.
                    e.TargetItems.ForEach(i => i.Info.FolderStatus = NodeFolderStatuses.Canceled);
                    // Raising IsViewUpdate and clearing IsRunning hands the run back to the form's
                    // timer, which the Pump below waits on.
                    Batch.IsViewUpdate = true;
                    Batch.IsRunning = false;
                };
                form.Show();
                form.SetAfterSetEvents();
                form.SetRootFolder(fx.Root);
                var grid = FolderFixture.Find<DataGridView>(form, "dgvTarget");
                var tree = FolderFixture.Find<TreeView>(form, "trvFolder");
                // Finds a row by its フォルダー名 cell. Single throws if the name is absent or appears
                // twice.
                DataGridViewRow Row(string name) => grid.Rows.Cast<DataGridViewRow>().Single(r => (string)r.Cells["フォルダー名"].Value == name);

                // R3 unchecked in the tree leaves the grid.
                tree.Nodes[0].Nodes.Cast<TreeNode>().Single(n => n.Text == "R3").Checked = false;
                Assert.Equal(new[] { "R1", "R2" }, grid.Rows.Cast<DataGridViewRow>().Select(r => (string)r.Cells["フォルダー名"].Value).OrderBy(n => n));

                // Rows whose colours were never set (-1) do not start; the box saying so is closed by a timer.
                using (var closer = new Timer { Interval = 300 })
                {
                    // Closes the last open form other than the batch window, which is the box
                    // Start shows. The timer is started before the click because the box blocks
                    // the click until it closes.
                    closer.Tick += (s, e) => Application.OpenForms.Cast<Form>().LastOrDefault(f => f != form)?.Close();
                    closer.Start();
                    FolderFixture.Find<Button>(form, "btnStart").PerformClick();
                }
                Assert.Null(action);

                // All rows white/white, then R1 yellow on the left and no right line.
                grid.SelectAll();
                // With every row selected and the combos at their defaults, each row gets 1 on
                // both sides (white/white), which R2 keeps.
                FolderFixture.Find<Button>(form, "btnSetLineColor").PerformClick();
                grid.ClearSelection();
                Row("R1").Selected = true;
                // Index 2 shows 黄 in the 左 cell and sends LeftLineColor 2. Index 0 sends
                // RightLineColor 0, the no-line choice.
                FolderFixture.Find<ComboBox>(form, "cmbLeftLineColor").SelectedIndex = 2;
                FolderFixture.Find<ComboBox>(form, "cmbRightLineColor").SelectedIndex = 0;
                FolderFixture.Find<Button>(form, "btnSetLineColor").PerformClick();
                Assert.Equal("黄", Row("R1").Cells["左"].Value);

                var ai = FolderFixture.Find<CheckBox>(form, "chkAIRoadArea");
                Assert.True(ai.Enabled);
                ai.Checked = true;
                FolderFixture.Find<Button>(form, "btnStart").PerformClick();

                Assert.NotNull(action);
                Assert.True(action.IsAIRoadArea);
                var sent = action.TargetItems.ToDictionary(i => Path.GetFileName(i.Info.FolderPath));
                Assert.Equal(new[] { "R1", "R2" }, sent.Keys.OrderBy(k => k));
                Assert.Equal((2, 0), (sent["R1"].Info.LeftLineColor, sent["R1"].Info.RightLineColor));
                Assert.Equal((1, 1), (sent["R2"].Info.LeftLineColor, sent["R2"].Info.RightLineColor));
                // Each sent item is the same object bound to its grid row, so the status the
                // handler writes shows up in the grid's 処理状態 cell.
                Assert.All(action.TargetItems, i => Assert.Same(grid.Rows[i.Row.Index].DataBoundItem, i));
                Assert.True(closedWhileRunning);

                // The timer sees the run over: the window takes a new start and closes, telling the client.
                FolderFixture.Pump(500);
                Assert.True(FolderFixture.Find<Button>(form, "btnStart").Enabled);
                Assert.Equal("キャンセル", Row("R1").Cells["処理状態"].Value);
                form.Close();
                Assert.True(ended);
            }
        }

        [Fact]
        public void FrmProgress_BarFollowsStep1000_CancelSetsIsCancelled_ClosesWhenWorkEnds()
        {
            // Init(true) also clears Step1000 and IsCancelled, which earlier uses of the static
            // PrgInfo may have left set.
            frmProgress.PrgInfo.Init(true);
            frmProgress.PrgInfo.IsWorking = true;
            frmProgress.PrgInfo.Step1000 = 250;
            var form = new frmProgress();
            form.Show();
            var bar = FolderFixture.Find<ProgressBar>(form, "prgStep");
            // The bar follows Step1000 only on a timer tick, so it is read after pumping.
            FolderFixture.Pump(300);
            Assert.Equal(250, bar.Value);
            frmProgress.PrgInfo.Step1000 = 800;
            FolderFixture.Pump(300);
            Assert.Equal(800, bar.Value);

            FolderFixture.Find<Button>(form, "btnCancel").PerformClick();
            Assert.True(frmProgress.PrgInfo.IsCancelled);

            // Dropping IsWorking makes the form close itself on a later tick. IsDisposed shows it
            // was closed, not just hidden.
            frmProgress.PrgInfo.IsWorking = false;
            FolderFixture.Pump(300);
            Assert.True(form.IsDisposed);
        }
    }
}
