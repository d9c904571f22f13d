using System;

namespace CGDrawLibrary.Scan
{
    /// <summary>
    /// スキャン対象の値の種類（スキャン時に使用）
    /// </summary>
    [Flags]
    public enum ScanTargetValueMode
    {
        /// <summary>
        /// 指定なし
        /// </summary>
        Non = 0,
        /// <summary>
        /// Z値
        /// </summary>
        Z = 1,
        /// <summary>
        /// 方線値
        /// </summary>
        Housen = 2,
        /// <summary>
        /// 色値
        /// </summary>
        Color = 4,
        /// <summary>
        /// テクスチャ値
        /// </summary>
        Texture = 8,
    }
    /// <summary>
    /// スキャン内の走査線モード
    /// </summary>
    public enum PartLineAreaMode
    {
        /// <summary>
        /// 指定なし
        /// </summary>
        Non,
        /// <summary>
        /// 目的地
        /// </summary>
        WayPoint,
        /// <summary>
        /// 終端
        /// </summary>
        Terminal,
    }

    /// <summary>
    /// 各種関数（スキャン時に使用）
    /// </summary>
    public enum ScanFunctionIndex
    {
        /// <summary>
        /// Z値での関数指定
        /// </summary>
        Z,
        /// <summary>
        /// HsIndexでの基線線方向での関数指定
        /// </summary> 
        HsX,
        /// <summary>
        /// HsIndexでの基線線方向での関数指定
        /// </summary>
        HsY,
        /// <summary>
        /// HsIndexでの基線線方向での関数指定
        /// </summary>
        HsZ,
        /// <summary>
        /// カラー時のBGRのR指の関数指定
        /// </summary> 
        CrR,
        /// <summary>
        /// カラー時のBGRのG指の関数指定
        /// </summary>
        CrG,
        /// <summary>
        /// カラー時のBGRのB指の関数指定
        /// </summary>
        CrB,
        /// <summary>
        /// テクスチャ時のX方向の関数指定
        /// </summary>
        TxX,
        /// <summary>
        /// テクスチャ時のY方向の関数指定
        /// </summary>
        TxY,
    }
}
