/*
 * Defines the per-folder record that FolderTreeControl stores in each TreeNode.Tag, and
 * FolderVDTO, which pairs a node with that record and a DataGridViewRow. FolderVDTO's read-only
 * Japanese-named properties turn the record into display strings. NodeFolderInfo is a plain set of
 * get/set properties with no checks, and every mapping of codes, times and empty values to text
 * happens in FolderVDTO's getters.
 */
using System;
using System.Windows.Forms;


namespace Teldalia.TrafficLane.Batch
{
    // ノードのフォルダ状態
    public class NodeFolderInfo
    {
        protected String _FolderPath = "";                                      // フルパス
        protected String _FolderName = "";                                      // フォルダー名
        protected NodeFolderType _FolderType;                                   // フォルダー種別（0:空, 1:写真フォルダ、2：診断結果フォルダ）
        protected NodeFolderStatuses _FolderStatus;                             // フォルダー状態（0：対象外、1：待機中、2：処理中、3：キャンセルされた、4：処理終了、5：エラー発生）
        protected String _FolderComment = "";                                   // 備考（フォルダの処理時に備考として出力する言葉) 右クリック処理などで設定され、自動処理では出力される
        protected int _PhotoCount = 0;                                          // 写真フォルダの場合の画像数                      
        protected int _LeftLineColor = -1;                                      //左車線記録情報（-1未保有　0なし 1白 2黄）
        protected int _RightLineColor = -1;                                     //右車線記録情報（-1未保有　0なし 1白 2黄）
        /// <summary>
        /// Both times stay null until set; 開始時刻 and 終了時刻 show a null time as a run of spaces.
        /// </summary>
        protected DateTime? _StartTime = null;                                  //処理開始時刻
        protected DateTime? _EndTime = null;                                    //処理終了時刻


        public String FolderPath
        {
            get
            {
                return _FolderPath;
            }
            set
            {
                _FolderPath = value;
            }
        }
        public String FolderName
        {
            get
            {
                return _FolderName;
            }
            set
            {
                _FolderName = value;
            }
        }
        public NodeFolderType FolderType
        {
            get
            {
                return _FolderType;
            }
            set
            {
                _FolderType = value;
            }
        }
        public NodeFolderStatuses FolderStatus
        {
            get
            {
                return _FolderStatus;
            }
            set
            {
                _FolderStatus = value;
            }
        }
        
        public String FolderComment
        {
            get
            {
                return _FolderComment;
            }
            set
            {
                _FolderComment = value;
            }
        }

        public int PhotoCount
        {
            get
            {
                return _PhotoCount;
            }
            set
            {
                _PhotoCount = value;
            }
        }

        public int LeftLineColor
        {
            get
            {
                return _LeftLineColor;
            }
            set
            {
                _LeftLineColor = value;

            }
        }

        public int RightLineColor
        {
            get
            {
                return _RightLineColor;
            }
            set
            {
                _RightLineColor = value;
            }
        }

        public DateTime? StartTime
        {
            get
            {
                return _StartTime;
            }
            set
            {
                _StartTime = value;
            }
        }

        public DateTime? EndTime
        {
            get
            {
                return _EndTime;
            }
            set
            {
                _EndTime = value;
            }
        }
    }


    // フォルダ一覧DTO
    public class FolderVDTO
    {
        public TreeNode Node;                   // ノード情報（パスとTag）
        public DataGridViewRow Row;             // DataGridViewRow情報（テーブル側データソース値とセルスタイルなど）
        public NodeFolderInfo Info;             // ノードのTagの　ノードフォルダ情報（状態とか実ファイルの情報）

        /// <summary>
        /// A null node leaves Node null. A node whose Tag is not a NodeFolderInfo gets a fresh
        /// NodeFolderInfo that is not attached to the node, so changes through Info never reach the
        /// tree. Info is never null after construction.
        /// </summary>
        public FolderVDTO(TreeNode node)
        {
            if (node != null)
            {
                Node = node;
                Info = node.Tag as NodeFolderInfo;
            }

            if (Info == null)
            {
                Info = new NodeFolderInfo();
            }

        }
        /// <summary>
        /// Uses the parent's FullPath, which joins node Text values with the TreeView's
        /// PathSeparator rather than disk paths. For a root "…", a child x and a grandchild y, パス
        /// of y is "…\x". A root node, or a DTO built without a node, gives an empty string.
        /// </summary>
        public String パス
        {
            get
            {
                if (Node == null)
                {
                    return "";
                }

                if (Node.Parent == null)
                {
                    return "";
                }

                return Node.Parent.FullPath;
            }
        }

        public String フォルダー名
        {
            get
            {
                return Info.FolderName;
            }
        }

        /// <summary>
        /// PhotoCount stays 0 unless something sets it, so folders not classified as Photo show
        /// "0".
        /// </summary>
        public String 枚数
        {
            get
            {
                return Info.PhotoCount.ToString();
            }
        }
        public String 左
        {
            get
            {
                // Codes follow the notes on _LeftLineColor and _RightLineColor: 0, 1 and 2 map to
                // fixed characters, and -1 or any other value gives an empty string.
                switch (Info.LeftLineColor)
                {
                    case 0:
                        return "―";
                    case 1:
                        return "白";
                    case 2:
                        return "黄";
                    default:
                        return "";
                }
            }
        }
        public String 右
        {
            get
            {
                switch (Info.RightLineColor)
                {
                    case 0:
                        return "―";
                    case 1:
                        return "白";
                    case 2:
                        return "黄";
                    default:
                        return "";
                }
            }
        }
        public String 処理状態
        {

            get
            {

                // Waiting, Started, Canceled, Success and Error each map to a fixed label. Any
                // other status, including the enum's default if it is none of these, falls through
                // to a run of full-width spaces.
                switch (Info.FolderStatus)
                {
                    case NodeFolderStatuses.Waiting:

                        return "待機中...　　　　　";
                    case NodeFolderStatuses.Started:
                        return "処理実行中...";
                    case NodeFolderStatuses.Canceled:
                        return "キャンセル";
                    case NodeFolderStatuses.Success:
                        return "処理終了";

                    case NodeFolderStatuses.Error:
                        return "エラー発生";
                    default:
                        return "　　　　　　　　　　";
                }
            }

        }
        public String 開始時刻
        {

            get
            {
                if (!Info.StartTime.HasValue)
                {
                    return "                              ";
                }
                DateTime dt = (DateTime)Info.StartTime;
                // The / in the format is the .NET date-separator placeholder, so the current
                // culture's separator appears in the output; HH gives a 24-hour clock.
                return dt.ToString("yyyy/MM/dd HH:mm:ss");
            }

        }
        public String 終了時刻
        {

            get
            {
                if (!Info.EndTime.HasValue)
                {
                    return "                              ";
                }
                DateTime dt = (DateTime)Info.EndTime;
                return dt.ToString("yyyy/MM/dd HH:mm:ss");
            }

        }
        public String 備考
        {
            get
            {
                // Only an exact empty string is replaced; a null FolderComment is returned as
                // null.
                if (Info.FolderComment == "")
                {
                    return "　　　　　　　　　　　　　　"; // フレキシブルに調整される、目安
                }
                return Info.FolderComment;
            }
        }
    }
}
