using System;

namespace CGDrawLibrary.Optic
{
    /// <summary>
    /// 画像情報配列のチャンネル情報
    /// </summary>
    [Flags]
    public enum ArrayChannelTypes : uint
    {
        /// <summary>
        /// ベクトル方向のないもの
        /// </summary>
        Non = 2147483648,//0x80000000
        
        /// <summary>
        /// ベクトル方向付き(X面方向を気にするもの)
        /// </summary>
        NormalX = 256,
        /// <summary>
        /// ベクトル方向付き(Y面方向を気にするもの)
        /// </summary>
        NormalY = 512,
        /// <summary>
        /// ベクトル方向付き(Z面方向を気にするもの)
        /// </summary>
        NormalZ = 1024,
        /// <summary>
        /// ベクトル方向付き(NormalZの点角度を気にするもの(atan2(z,1)...θ=atan(z/1)絶対値、θ=atan(1/z)相対値))
        /// </summary>
        NormalAngle = 4096,
        /// <summary>
        /// ヒストグラム
        /// </summary>
        Histogram = 65536,
        
        /// <summary>
        /// BGRAのB
        /// </summary>
        Color_B = 0,
        /// <summary>
        /// BGRAのG
        /// </summary>
        Color_G = 1,
        /// <summary>
        /// BGRAのR
        /// </summary>
        Color_R = 2,
        /// <summary>
        /// BGRAのA
        /// </summary>
        Color_A = 3,
        /// <summary>
        /// グレー
        /// </summary>
        Color_Gray = 4,
        
        /// <summary>
        /// HSLのL(Lightness)
        /// </summary>
        HSL_L = 16,
        /// <summary>
        /// HSLのS(Saturation)
        /// </summary>
        HSL_S = 17,
        /// <summary>
        /// HSLのH(Hue)
        /// </summary>
        HSL_H = 18,


        /// <summary>
        /// その他の値   (float値)
        /// </summary>
        OtherValue = 128,
    }

    /// <summary>
    /// 画像情報配列の値の型情報
    /// </summary>
    public enum ArrayValueTypes
    {
        /// <summary>
        /// 判別無し
        /// </summary>
        Non,
        /// <summary>
        /// オリジナル配置でのbyte型（byte値）
        /// </summary>
        mx_Byte,
        /// <summary>
        /// オリジナル配置でのint型（int値）
        /// </summary>
        mx_Int32,
        /// <summary>
        /// オリジナル配置でのfloat型（float値）
        /// </summary>
        mx_Float,
        /// <summary>
        /// オリジナル配置でのdouble型（double値）
        /// </summary>
        mx_Double, //オリジナル配置での型
    }
}
