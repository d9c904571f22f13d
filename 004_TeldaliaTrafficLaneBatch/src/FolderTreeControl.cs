/*
 * Wraps a TreeView to show a folder hierarchy as checkable nodes, each with a NodeFolderInfo in
 * its Tag, and to collect the checked image folders as batch targets. SetRootFolder reads the
 * whole tree from disk in one pass, and setNodeType classifies each subfolder as Check, Ai, Photo
 * or Non. Check and Ai folders get no children, and a raw TVM_SETITEM message removes their
 * checkbox. The check handlers keep parents and children in step through the shared _IsChecking
 * flag, and GetTargetNodes reads the resulting check state.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using System.IO;
using System.Runtime.InteropServices;
using System.Drawing;


namespace Teldalia.TrafficLane.Batch
{
    // ノードチェック状態変更イベントデータ
    public class NodeCheckedChangedEventArgs : EventArgs
    {
        public TreeNode MainNode;           // 変更対象となったノード
    }

    // ツリーノードの　ダウン
    public class FolderTreeControl
    {
        private TreeView _Tree;
        /// <summary>
        /// Set while Trv_BeforeCheck cascades check states, so the BeforeCheck and AfterCheck
        /// events raised by those programmatic changes return at once. They neither cascade again
        /// nor raise NodeCheckedChanged.
        /// </summary>
        private Boolean _IsChecking = false;        // チェック状態変更中か

        // ノードチェック状態変更イベント
        public event NodeCheckedChangedEventHandler NodeCheckedChanged;

        public FolderTreeControl(TreeView trv)
        {
            _Tree = trv;
            trv.BeforeExpand += new TreeViewCancelEventHandler(Trv_BeforeExpand);
            trv.BeforeCheck += new TreeViewCancelEventHandler(Trv_BeforeCheck);
            trv.AfterCheck += new TreeViewEventHandler(Trv_AfterCheck);
            trv.Enter += new EventHandler(Trv_Enter);
            trv.Leave += new EventHandler(Trv_Leave);
            trv.DrawNode += new DrawTreeNodeEventHandler(Trv_DrawNode);

        }


        /// <summary>
        /// ノードの描画処理をセットする
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void Trv_DrawNode(object sender, DrawTreeNodeEventArgs e)
        {
            if (e.Node == null)
            {
                return;
            }

            // 被選択ノードか
            bool isSelected = (e.State & TreeNodeStates.Selected) == TreeNodeStates.Selected;

            // TreeViewにフォーカスがない
            bool isHideSelection = !e.Node.TreeView.Focused;

            // Only a selected node in an unfocused tree is painted by hand, so the selection stays
            // visible after focus moves away; every other node uses default drawing. DrawNode
            // fires only while DrawMode is owner-drawn, which SetRootFolder switches on at its
            // end.
            if (isSelected && isHideSelection)
            {
                // ノードを選択状態に見せる
                Font font = e.Node.NodeFont ?? e.Node.TreeView.Font;
                e.Graphics.FillRectangle(SystemBrushes.Highlight, e.Bounds);
                TextRenderer.DrawText(e.Graphics, e.Node.Text, font, e.Bounds, SystemColors.HighlightText);
            }
            else
            {
                // その他のノードは通常通り描画する
                // （選択状態のノードはフォーカスがない場合に選択状態に見せるよう描画がされている扱い）
                e.DrawDefault = true;
            }
        }

        /// <summary>
        /// フォーカスを失う際に　選択ノードの色を初期値に戻す
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void Trv_Leave(object sender, EventArgs e)
        {
            TreeView tr = _Tree;
            if (tr.SelectedNode != null)
            {
                // ノードの背景色・文字色を初期値に戻す
                tr.SelectedNode.BackColor = Color.Empty;
                tr.SelectedNode.ForeColor = Color.Empty;
            }
        }

        /// <summary>
        /// フォーカスを得た際に　選択ノードの色をツリーの色にする
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void Trv_Enter(object sender, EventArgs e)
        {
            TreeView tr = _Tree;
            if (tr.SelectedNode != null)
            {
                // ノードの背景色・文字色を戻す
                tr.SelectedNode.BackColor = tr.BackColor;
                tr.SelectedNode.ForeColor = tr.ForeColor;
            }
        }

        /// <summary>
        /// ツリーをセットアップする
        /// </summary>
        /// <param name="path"></param>
        public void SetRootFolder(string path)
        {
            TreeView tr = _Tree;
            try
            {

                // DrawMode stays Normal while the nodes are built. The finally block switches to
                // OwnerDrawText even when a directory read throws, and the exception still reaches
                // the caller.
                tr.DrawMode = TreeViewDrawMode.Normal;

                tr.Nodes.Clear();
                TreeNode tn = new TreeNode();

                // The root is never passed to setNodeType, so its FolderType keeps the enum's
                // default value.
                NodeFolderInfo finf = new NodeFolderInfo();
                finf.FolderPath = path;
                // setNode copies this "…" into the root's Text, so it becomes the first segment of
                // every node's FullPath.
                finf.FolderName = "…";

                // ノード作成と追加
                tn.ImageIndex = (int)NodeFolderType.Non;
                tn.Tag = finf;

                // The root is in the tree before its subfolders are listed, so HideCheckBox finds
                // their native item handles.
                tr.Nodes.Add(tn);

                // Here setNode lists only the root's direct subfolders; setNodeChildren with true
                // then descends into each of them down to the deepest folder, so the whole
                // directory tree is read before the method returns.
                setNode(tn, false);
                tn.Expand();
                setNodeChildren(tn, true);
                // The new root starts unchecked, so this assignment runs Trv_BeforeCheck, which
                // checks every descendant except Check and Ai folders and their subtrees.
                // Trv_AfterCheck then raises NodeCheckedChanged once, for the root.
                tn.Checked = true;
                tn.EnsureVisible();
            }
            finally
            {
                tr.DrawMode = TreeViewDrawMode.OwnerDrawText;
            }
        }


        private void Trv_BeforeExpand(object sender, TreeViewCancelEventArgs e)
        {
        }

        /// <summary>
        /// 選択したノード以下を最下層のみ洗い替え
        /// </summary>
        /// <param name="node"></param>
        private void setNode(TreeNode node, Boolean isToLast)
        {
            // Clearing first means a second call on the same node rebuilds its children from disk
            // instead of adding duplicates.
            node.Nodes.Clear();
            NodeFolderInfo finf = (NodeFolderInfo)node.Tag;
            node.Text = finf.FolderName;

            NodeFolderType ftype = finf.FolderType;

            if (ftype == NodeFolderType.Check || ftype == NodeFolderType.Ai)
            {
                return;
            }

            // 末端ノードまでのノード作成をする
            foreach (string path in Directory.GetDirectories(finf.FolderPath, "*", SearchOption.TopDirectoryOnly))
            {
                TreeNode cNode = new TreeNode();
                NodeFolderInfo cFinf = new NodeFolderInfo();

                cNode.Tag = cFinf;

                cFinf.FolderName = Path.GetFileName(path);
                cFinf.FolderPath = path;
                cNode.Text = cFinf.FolderName;


                setNodeType(cNode);

                node.Nodes.Add(cNode);

                ftype = cFinf.FolderType;
                if (ftype == NodeFolderType.Check || ftype == NodeFolderType.Ai)
                {
                    HideCheckBox(_Tree, cNode);
                }
               
            }
            // With isToLast true, setNode and setNodeChildren call each other once per folder
            // level, so recursion depth follows directory depth.
            if (isToLast)
            {
                node.Expand();
                setNodeChildren(node, isToLast);
            }


        }

        /// <summary>
        /// ノードの子ノードを追加
        /// </summary>
        /// <param name="node"> 対象ノード</param>
        private void setNodeChildren(TreeNode node)
        {
            setNodeChildren(node, false);
        }

        /// <summary>
        /// ノードの子ノードを追加
        /// </summary>
        /// <param name="node"> 対象ノード</param>
        /// <param name="isToLast"> 最下層まで辿るか</param>
        private void setNodeChildren(TreeNode node, Boolean isToLast)
        {
            foreach (TreeNode cNode in node.Nodes)
            {
                setNode(cNode, isToLast);
            }
        }


        //チェックボックスを非表示にする
        private void HideCheckBox(TreeView tvw, TreeNode node)
        {
            // Limits stateMask to the state-image bits and sets state to 0, which gives the node
            // state image index 0. In a checkbox TreeView that index shows no checkbox, and the
            // node's other state bits are left as they were.
            TVITEM tvi;

            tvi = new TVITEM();
            tvi.hItem = node.Handle;
            tvi.mask = TVIF_STATE;
            tvi.stateMask = TVIS_STATEIMAGEMASK;
            tvi.state = 0;

            SendMessage(tvw.Handle, TVM_SETITEM, System.IntPtr.Zero, ref tvi);
        }

        /// <summary>
        /// ノードタイプをセットする
        /// </summary>
        /// <param name="node"></param>
        private void setNodeType(TreeNode node)
        {
            // Rules are tested in order and the first match wins. A result.csv file, the name
            // "backup" in any case, or a name containing 診断結果 gives Check; the names ai, fup or
            // learning data in any case give Ai; at least one file from Batch.GetPhotoFiles gives
            // Photo and sets PhotoCount; otherwise Non. A folder named AI that holds images is
            // therefore Ai.
            NodeFolderInfo finf = (NodeFolderInfo)node.Tag;

            // 診断結果フォルダか
            if (Directory.GetFiles(finf.FolderPath, "result.csv").Length != 0 || finf.FolderName.ToLower() == "backup" || finf.FolderName.IndexOf("診断結果") > -1)
            {
                finf.FolderType = NodeFolderType.Check;
                node.ImageIndex = (int)finf.FolderType;
                node.SelectedImageIndex = (int)finf.FolderType;
                return;
            }

            //AI/Learning dataフォルダか
            if (finf.FolderName.ToLower() == "ai" || finf.FolderName.ToLower() == "fup" || finf.FolderName.ToLower() == "learning data")
            {
                finf.FolderType = NodeFolderType.Ai;
                node.ImageIndex = (int)finf.FolderType;
                node.SelectedImageIndex = (int)finf.FolderType;

                return;
            }

            // 画像ファイルがあるか（該当フォルダに画像ファイルがなくても子ノードからの起点となるので必要）
            List<string> flst = Batch.GetPhotoFiles(finf.FolderPath);

            if (flst.Count > 0)
            {
                finf.FolderType = NodeFolderType.Photo;
                node.ImageIndex = (int)finf.FolderType;
                node.SelectedImageIndex = (int)finf.FolderType;

                finf.PhotoCount = flst.Count;
                return;
            }

            finf.FolderType = NodeFolderType.Non;
            node.ImageIndex = (int)finf.FolderType;
            node.SelectedImageIndex = (int)finf.FolderType;
        }


        /// <summary>
        /// チェック前（チェックできないフォルダはチェックしない）
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void Trv_BeforeCheck(object sender, TreeViewCancelEventArgs e)
        {
            if (_IsChecking)
            {
                return;
            }

            try
            {
                _IsChecking = true;

                if (e.Node == null)
                {
                    return;
                }

                // 親・子ノードのチェック状態を連動する
                SetNodeChildrenChecked(e.Node, !e.Node.Checked);
                SetNodeParentsChecked(e.Node, !e.Node.Checked);
            }
            finally
            {
                _IsChecking = false;
            }
        }

        /// <summary>
        /// 親・子ノードのチェック状態を連動する
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void Trv_AfterCheck(object sender, TreeViewEventArgs e)
        {
            if (_IsChecking)
            {
                return;
            }

            // Only changes made outside the cascade get here, so subscribers get one event per
            // user or external change, with MainNode set to that node, and none for the cascaded
            // nodes.
            if (NodeCheckedChanged != null)
            {
                NodeCheckedChangedEventArgs nce = new NodeCheckedChangedEventArgs();

                nce.MainNode = e.Node;

                NodeCheckedChanged(this, nce);
            }
        }

        /// <summary>
        /// チェックができる際のみ　子ノードのチェック状態を　親属性に従い一括振分
        /// </summary>
        /// <param name="node"></param>
        /// <param name="isChecked"></param>
        public void SetNodeChildrenChecked(TreeNode node, Boolean isChecked)
        {
            // Check and Ai children are neither changed nor descended into, so anything below them
            // keeps its state.
            foreach (TreeNode cNode in node.Nodes)
            {
                NodeFolderType ftype = ((NodeFolderInfo)cNode.Tag).FolderType;
                if (ftype != NodeFolderType.Check && ftype != NodeFolderType.Ai)   //診断結果フォルダをチェックしない
                {
                    cNode.Checked = isChecked;
                    SetNodeChildrenChecked(cNode, isChecked);
                }
            }
        }

        /// <summary>
        /// 親ノードのチェック状態を　ノードチェック状態に従い再帰一括振分
        /// </summary>
        /// <param name="node">自ノード</param>
        /// <param name="isChecked">チェック状態</param>
        public void SetNodeParentsChecked(TreeNode node, Boolean isChecked)
        {
            // Only checking travels upward: unchecking a node leaves its ancestors checked.
            // Checking a/b/c sets b and then a, up to the root; an ancestor that is already
            // checked is not reassigned, but the walk continues above it.
            if (!isChecked || node.Parent == null)
            {
                return;
            }
            if (node.Parent.Checked != isChecked)
            {
                node.Parent.Checked = isChecked;
            }

            SetNodeParentsChecked(node.Parent, isChecked);

        }

        /// <summary>
        /// ファイル状態をチェックする
        /// </summary>
        /// <param name="finf"></param>
        public static void SetFolderInfoType(NodeFolderInfo finf)
        {
            // 診断結果フォルダか
            if (Directory.GetFiles(finf.FolderPath, "result.csv").Length != 0)
            {
                finf.FolderType = NodeFolderType.Check;
                return;
            }

            // 画像ファイルがあるか（該当フォルダに画像ファイルがなくても子ノードからの起点となるので必要）
            List<string> flst = Batch.GetPhotoFiles(finf.FolderPath);

            if (flst.Count > 0)
            {
                finf.FolderType = NodeFolderType.Photo;
                return;
            }

            finf.FolderType = NodeFolderType.Non;
        }

        //対象ノードの取得
        public List<TreeNode> GetTargetNodes()
        {
            // ルートノード取得
            TreeNode rootNode = _Tree.Nodes[0];
            // Nodes[0] throws when the tree is empty, so SetRootFolder must have run first.
            return GetTargetNodes(rootNode);
        }

        //対象ノードの取得
        public List<TreeNode> GetTargetNodes(TreeNode node)
        {
            List<TreeNode> list = new List<TreeNode>();
            setCheckedNodesToList(node, list);
            return list;
        }


        //対象ノードをリストへ
        private void setCheckedNodesToList(TreeNode node, List<TreeNode> list)
        {
            // ノードのチェックがはずれていたら何もしない
            if (node.Checked == false)
            {
                return;
            }
            switch (((NodeFolderInfo)node.Tag).FolderType)
            {
                case NodeFolderType.Check:
                case NodeFolderType.Ai:
                    return;
                case NodeFolderType.Photo:
                    list.Add(node);
                    break;

            }
            foreach (TreeNode childNode in node.Nodes)
            {
                setCheckedNodesToList(childNode, list);
            }
        }

        // ノードのチェックボックスを非表示にするために必要
        [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Auto, Pack = 8)]
        private struct TVITEM
        {
            /// <summary>
            /// Fields keep the native TVITEM order under sequential layout so SendMessage can
            /// marshal the struct by reference. HideCheckBox fills only mask, hItem, state and
            /// stateMask.
            /// </summary>
            public int mask;
            public IntPtr hItem;
            public int state;
            public int stateMask;
            [MarshalAs(UnmanagedType.LPTStr)]
            public string lpszText;
            public int cchTextMax;
            public int iImage;
            public int iSelectedImage;
            public int cChildren;
            public IntPtr lParam;
        }
        // The CharSet must match the CharSet of the corresponding PInvoke signature
        [DllImport("user32.dll", CharSet = CharSet.Auto)]
        static extern IntPtr SendMessage(IntPtr hWnd, int Msg, IntPtr wParam, ref TVITEM lParam);
        /// <summary>
        /// TVIF_STATE tells the control to apply state and stateMask; TVIS_STATEIMAGEMASK selects
        /// bits 12 to 15, which hold the state image index.
        /// </summary>
        private const int TVIF_STATE = 0x8;
        private const int TVIS_STATEIMAGEMASK = 0xF000;
        private const int TV_FIRST = 0x1100;
        /// <summary>
        /// TV_FIRST + 63 is TVM_SETITEMW, the Unicode variant that matches the CharSet.Auto marshalling.
        /// </summary>
        private const int TVM_SETITEM = TV_FIRST + 63;

    }
}
