/*
 * Holds numeric data of one element type in an array whose last two dimensions form one
 * rectangular block and whose leading dimensions are nested jagged arrays, and clears it by
 * block-copying a prepared buffer over it. The constructor allocates the outer array, lets the
 * Init methods fill each jagged level, and then builds a zero buffer covering the last two
 * dimensions. SetClearArea swaps in a smaller buffer for a range of rows, SetClearAreaValue may
 * fill that buffer with a repeating pattern, and ClearData(true) then copies it into place;
 * without a clear area, ClearData copies the full buffer. ChannelTypes is a separate list tested
 * by bit flags.
 */
using System;
using System.Collections.Generic;

namespace CGDrawLibrary.Optic
{
  /// <summary>
  /// Imageに対してMxのサブクラスを作成する際の拡張
  /// </summary>
  public class Mtxa
  {
    public int OffsetForOrigin1 = 0;
    public int OffsetForOrigin2 = 0;

    /// <summary>
    /// オートクリアの対象エリアを設定するためのクラス
    /// </summary>
    public Array                  Data;
    /// <summary>
    /// Zero-filled template for the whole final block; its byte size is kept beside it because
    /// Buffer.BlockCopy counts in bytes.
    /// </summary>
    protected Array               Arr2DClear_All;
    protected int                 SizeArr2DClear_All;
    /// <summary>
    /// Template for the rows chosen by SetClearArea, null until that call; ClearData(true) falls
    /// back to the full template while it is null.
    /// </summary>
    protected Array               Arr2DClear;
    protected int                 SizeArr2DClear;
    /// <summary>
    /// Start index and count per dimension, kept as the caller's own arrays, so later changes to
    /// those arrays alter what ClearData(true) clears while the template keeps its old size.
    /// </summary>
    protected int[]               ClearPosition;
    protected int[]               ClearCount;
    public bool                   IsGray  = false;
    public List<ArrayChannelTypes>ChannelTypes = new List<ArrayChannelTypes>();
    private  int[]                _Length;
    public   int[]                Length { get { return _Length; } }

    private ArrayValueTypes               _ValueType;
    public  ArrayValueTypes               ValueType { get { return _ValueType; } }

    private System.Drawing.Imaging.PixelFormat
                                          _BmpPxFormat;
    /// <summary> 
    /// ビットマップ生成時のピクセルフォーマット
    /// </summary>
    public  System.Drawing.Imaging.PixelFormat
                                          BmpPxFormat
                                          { get { return _BmpPxFormat; }
                                            set { _BmpPxFormat = value; } }

    /// <summary>
    /// Worked example for mx_Byte with length 2,3,4,5: GetByteArray returns byte[2][][,], the Init
    /// pass sets each slot to byte[3][,] and then each of those slots to byte[4,5]. One length
    /// gives a flat array, two give a rectangular one, and seven is the most the Get methods build.
    /// </summary>
    public Mtxa(ArrayValueTypes vtype, params int[] length)
    {
      int ndimension = length.Length;
      
      _ValueType = vtype;
      this._Length = new int[length.Length];
      // The lengths are copied, so later changes to the caller's array do not affect the stored
      // shape.
      Array.Copy(length, _Length, length.Length);
      
      switch (vtype)
      {
        case ArrayValueTypes.mx_Byte:
          Data = GetByteArray(ndimension, length);
          InitByteArray(Data, length, 1);
          break;
        case ArrayValueTypes.mx_Int32:
          Data = GetIntArray(ndimension, length);
          InitIntArray(Data, length, 1);
          break;
        case ArrayValueTypes.mx_Float:
          Data = GetFloatArray(ndimension, length);
          InitFloatArray(Data, length, 1);
          break;
        case ArrayValueTypes.mx_Double:
          Data = GetDoubleArray(ndimension, length);
          InitDoubleArray(Data, length, 1);
          break;
      }

      // Runs after _Length and _ValueType are set, because the template's shape and element width
      // come from them.
      MakeArr2DClear_All();
    }
    /// <summary>
    /// Count全体では無く、Countの最終次元のみクリアされる点に注意
    /// 128,3 とかに対して 128 のみのクリアになる
    /// </summary>
    public void ClearData()
    {
      ClearData(false);
    }

    /// <summary>
    /// 0でクリアする
    /// </summary>
    public void ClearData(bool isSetArea)
    {
      // The last argument of each call is the element size in bytes (1, 4 or 8), which ClearArray
      // uses to turn indices into byte offsets.
      int n = _Length.Length;
      if(isSetArea == false || Arr2DClear == null)
      {
        switch(_ValueType)
        {
          case ArrayValueTypes.mx_Byte:
            // Full clear: position all zeros and count equal to the lengths, so every block under
            // every leading index gets the full template.
            ClearArray( Data, new int[n], _Length, 1,     Arr2DClear_All, SizeArr2DClear_All, 1);
            break;
          case ArrayValueTypes.mx_Int32:
            ClearArray( Data, new int[n], _Length, 1,     Arr2DClear_All, SizeArr2DClear_All, 4);
            break;
          case ArrayValueTypes.mx_Float:
            ClearArray( Data, new int[n], _Length, 1,     Arr2DClear_All, SizeArr2DClear_All, 4);
            break;
          case ArrayValueTypes.mx_Double:
            ClearArray( Data, new int[n], _Length, 1,     Arr2DClear_All, SizeArr2DClear_All, 8);
            break;
        }
      }
      else
      {
        // Area clear: starts at ClearPosition and copies the smaller template sized by
        // SetClearArea.
        switch(_ValueType)
        {
          case ArrayValueTypes.mx_Byte:
            ClearArray( Data, ClearPosition, ClearCount, 1, Arr2DClear,     SizeArr2DClear,     1);
            break;
          case ArrayValueTypes.mx_Int32:
            ClearArray( Data, ClearPosition, ClearCount, 1, Arr2DClear,     SizeArr2DClear,     4);
            break;
          case ArrayValueTypes.mx_Float:
            ClearArray( Data, ClearPosition, ClearCount, 1, Arr2DClear,     SizeArr2DClear,     4);
            break;
          case ArrayValueTypes.mx_Double:
            ClearArray( Data, ClearPosition, ClearCount, 1, Arr2DClear,     SizeArr2DClear,     8);
            break;
        }
      }
    }
    /// <summary>
    ///クリアする領域をコピーする2次元配列を作成。
    ///最後の3次元を省略したら　従来と同じ処理になる。
    /// </summary>
    protected void MakeArr2DClear_All()
    {
      //生成する2次元配列の次元の大きさを設定する
      int ndimension = _Length.Length;  //クリアされる配列自身の次元（多次元配列はもちろんサポート　2次元配列だったら2
      int size = 1;                     //クリア時にバイト単位で扱いたいときのための補助
      int xsize, ysize;                 //2次元配列に対してクリアするサイズ
      // A one-dimensional array still gets a two-dimensional template of length by 1, so the whole
      // flat array is cleared by one copy.
      if(ndimension == 1)
      {
        xsize = _Length[0];
        switch(_ValueType)
        {
          case ArrayValueTypes.mx_Byte:   Arr2DClear_All = new Byte[xsize, 1]; break;
          case ArrayValueTypes.mx_Int32:  Arr2DClear_All = new Int32[xsize,1]; size = 4; break;
          case ArrayValueTypes.mx_Float:  Arr2DClear_All = new Single[xsize,1];size = 4; break;
          case ArrayValueTypes.mx_Double: Arr2DClear_All = new Double[xsize, 1];size = 8;break;
        }
        SizeArr2DClear_All = xsize * size;
        return;
      }

      // For two or more dimensions the template matches the final rectangular block; for Int32
      // data of length 10,8 that is int[10,8], 320 bytes.
      xsize = _Length[ndimension - 1];
      ysize = _Length[ndimension - 2];
      switch (_ValueType)
      {
        case ArrayValueTypes.mx_Byte:   Arr2DClear_All = new Byte[ysize,  xsize];                   break;
        case ArrayValueTypes.mx_Int32:  Arr2DClear_All = new Int32[ysize, xsize]; size = 4;         break;
        case ArrayValueTypes.mx_Float:  Arr2DClear_All = new Single[ysize,xsize]; size = 4;         break;
        case ArrayValueTypes.mx_Double: Arr2DClear_All = new Double[ysize,xsize]; size = 8;         break;
      }
      SizeArr2DClear_All = ysize * xsize * size;
    }

    /// <summary>
    /// クリアする領域の位置と大きさを設定する
    /// </summary>
    public void SetClearArea(int[] position, int[] count)
    {
      // Worked example for Int32 data of length 10,8 with position 2,0 and count 3,8: the template
      // becomes int[3,8], 96 bytes, and ClearArray copies it to byte offset 2 * 8 * 4 = 64, which
      // covers rows 2 to 4.
      ClearPosition = position;
      ClearCount    = count;
      //生成する2次元配列の次元の大きさを設定する
      int ndimension = _Length.Length;  //クリアされる配列自身の次元（多次元配列はもちろんサポート　2次元配列だったら2
      int size = 1;                     //クリア時にバイト単位で扱いたいときのための補助
      int xsize, ysize;                 //2次元配列に対してクリアするサイズ
      if(ndimension == 1)
      {
        xsize = count[0];
        switch(_ValueType)
        {
          case ArrayValueTypes.mx_Byte:   
            Arr2DClear = new Byte[xsize,1];  break;
          case ArrayValueTypes.mx_Int32:  
            Arr2DClear = new Int32[xsize,1];  size = 4; break;
          case ArrayValueTypes.mx_Float:  
            Arr2DClear=new Single[xsize,1];size = 4; break;
          case ArrayValueTypes.mx_Double:  
            Arr2DClear = new Double[xsize, 1];size = 8;break;
        }
        SizeArr2DClear = xsize * size;
        return;
      }
      // Columns always come from the full last length, so the clear covers whole rows; with two or
      // more dimensions the last entries of position and count are not read.
      xsize = _Length[ndimension - 1];
      ysize = count[ndimension - 2];
      switch (_ValueType)
      {
        case ArrayValueTypes.mx_Byte:   
          Arr2DClear = new Byte[ysize, xsize];  break;
        case ArrayValueTypes.mx_Int32:  
          Arr2DClear = new Int32[ysize, xsize] ; size = 4; break;
        case ArrayValueTypes.mx_Float:
          Arr2DClear=new Single[ysize,xsize]; size = 4; break;
        case ArrayValueTypes.mx_Double:  
          Arr2DClear = new Double[ysize,xsize];  size = 8; break;
      }
      SizeArr2DClear = ysize * xsize * size;
    }
    /// <summary>
    /// Walks the nested arrays level by level: dimension is the level reached and n1 counts the
    /// indices left below it. With 0 or 1 left the target is the flat or rectangular Data itself
    /// and one copy places the template at position[key] scaled to bytes; with 2 left each block in
    /// the requested range gets its own copy starting at row position[key + 1]; deeper levels
    /// recurse into each selected element.
    /// </summary>
    protected void ClearArray(object oarr, int[] position, int[] count, int dimension, Array arrclear, int clearsize, int unit)
    {
      int n1 = position.Length - dimension;
      int key = dimension - 1;
      int org = position[key];
      int count_key = count[key];
      // End index of the requested range in this dimension, read only by the loops.
      int size = count_key + org;
      int org_unit = org * unit;
      Array arr = (Array)oarr;
      switch (n1)
      {
        case 0:
          Buffer.BlockCopy(arrclear, 0,   arr, org_unit, clearsize);
          break;
        case 1:
          // Row offset: start row times row length, because BlockCopy treats the rectangular array
          // as one row-major run.
          int mpt = _Length[key + 1];
          Buffer.BlockCopy(arrclear, 0,   arr, org_unit * mpt, clearsize);
          break;
        case 2:
          int i;
          for (i = org; i < size; i++)
          {
            Array arr1 = (Array)arr.GetValue(i);
            int mpt1 = _Length[key + 2];
            int shift1 = position[key + 1] * mpt1 * unit;
            Buffer.BlockCopy(arrclear, 0,   arr1, shift1, clearsize);
          }
          break;
        default:
          int j;
          for (j = org; j < size; j++)
          {
            object oarr2 = arr.GetValue(j);
            ClearArray(oarr2, position, count, dimension + 1, arrclear, clearsize, unit);
          }
          break;
      }
    }
    /// <summary>
    /// クリアするデータをSetしておく(ユーザによる自動クリア対象データのセット)
    ///　最後の2次元部分を切り取ったデータを
    ///　高速クリアで利用するためセットする。
    ///　例えば128*128で2次元配列の場合は事前に128*128の
    ///　配列東オブジェクトを　この関数の引数に渡してやる。
    ///　この引数(value)の中身をそのまま使いまわすことで
    ///　高速メモリコピー可能にする。
    /// </summary>
    /// <param name="value"></param>
    public void SetClearAreaValue(Array value)
    {
      // Only the area template is filled, so without a prior SetClearArea there is nothing to
      // fill; a later SetClearArea replaces the buffer with a zeroed one, so the pattern has to be
      // set again after it. The full template used by ClearData() is not touched.
      if(Arr2DClear == null) return;

      Array dst = Arr2DClear; //クリアする対象配列
      int dx = dst.GetLength(0); //クリアする配列の次元のサイズ
      int dy = dst.GetLength(1);

      //クリアする配列全体のバイト単位のサイズ
      int dsize = System.Runtime.InteropServices.Marshal.SizeOf(dst.GetType().GetElementType()) * dx * dy;

      int rank = value.Rank; //クリアするデータのランク(普通は2次元なので2)
      int dimsize = 1;    //クリアに利用するデータのバイト単位でのサイズ
      Type t = value.GetType().GetElementType(); //クリアデータのタイプ

      int i;
      //クリアデータのサイズをバイト単位で計算
      for(i = 0; i < rank; i++)
      {
        dimsize *= value.GetLength(i);
      }
      dimsize *= System.Runtime.InteropServices.Marshal.SizeOf(t);

      // Worked example: a 96-byte int[3,8] template and a byte[2,5] pattern of 10 bytes give 9
      // whole copies and a 6-byte remainder. A pattern larger than the template gives qt = 0, and
      // only its first bytes are used.
      int qt = dsize / dimsize; //クリアデータで何回埋めるかを計算
      // クリアデータでクリア配列を埋める
      for(i = 0; i < qt; i++)
      {
        // Copies are byte-wise, so a pattern of another element type is laid down as raw bytes
        // rather than converted.
        System.Buffer.BlockCopy(value, 0, dst, dimsize * i, dimsize);
      }
      // 余りを計算してその分を埋める
      int residue = dsize % dimsize;
      if(residue > 0)
      {
        System.Buffer.BlockCopy(value, 0, dst, dimsize * qt, residue);
      }
    }
    /// <summary>
    /// Replaces the whole list, keeping the given order and any duplicates.
    /// </summary>
    public void SetChannelTypes(params ArrayChannelTypes[] types)
    {
      ChannelTypes.Clear();
      foreach(ArrayChannelTypes t in types)
      {
        ChannelTypes.Add(t);
      }
    }
    /// <summary>
    /// True when some stored entry contains every bit of type; a type with no bits set matches any
    /// entry, and an empty list gives false.
    /// </summary>
    public bool ExistChannelTypeFlag(ArrayChannelTypes type)
    {
      foreach(ArrayChannelTypes t in ChannelTypes)
      {
        if((t & type) == type)
        {
          return true;
        }
      }
      return false;
    }

    #region Initializer関数群
    /// <summary>
    /// Allocates the jagged levels top-down: each element at this level becomes the array for the
    /// next level, and recursion stops once two indices remain, because those belong to the
    /// rectangular block made with its parent. The Int, Float and Double versions follow the same
    /// path.
    /// </summary>
    protected void InitByteArray(object oarr, int[] length, int dimension)
    {
      int n1 = length.Length - dimension;
      if(n1 < 2) return;
      if(oarr.GetType().IsArray == false) return;

      Array arr = (Array)oarr;
      int size = arr.GetLength(0);
      for(int i = 0; i < size; i++)
      {
        Array arr2 = GetByteArray(n1, length);
        arr.SetValue(arr2, i);
        InitByteArray(arr2, length, dimension + 1);
      }
    }
    /// <summary>
    /// dimension is how many indices remain, and length[length.Length - dimension] is the size at
    /// this level. With two remaining the result is rectangular using the last length; with three
    /// to seven it is a jagged array one level shorter whose slots are still null; above seven it
    /// returns null.
    /// </summary>
    protected Array GetByteArray(int dimension, int[] length)
    {
      int nused = length.Length - dimension;
      int mdx = length[nused];
      switch (dimension)
      {
        case 1: return new byte[mdx];
        case 2:
          int ndx = length[length.Length - 1];
          return new byte[mdx, ndx];
        case 3: return new byte[mdx][,];
        case 4: return new byte[mdx][][,];
        case 5: return new byte[mdx][][][,];
        case 6: return new byte[mdx][][][][,];
        case 7: return new byte[mdx][][][][][,];
      }
      return null;
    }
    protected void InitIntArray(object oarr, int[] length, int dimension)
    {
      int n1 = length.Length - dimension;
      if(n1 < 2) return;
      if(oarr.GetType().IsArray == false) return;

      Array arr = (Array)oarr;
      int size = arr.GetLength(0);
      for(int i = 0; i < size; i++)
      {
        Array arr2 = GetIntArray(n1, length);
        arr.SetValue(arr2, i);
        InitIntArray(arr2, length, dimension + 1);
      }
    }
    protected Array GetIntArray(int dimension, int[] length)
    {
      int nused = length.Length - dimension;
      int mdx = length[nused];
      switch (dimension)
      {
        case 1: return new int[mdx];
        case 2:
          int ndx = length[length.Length - 1];
          return new int[mdx, ndx];
        case 3: return new int[mdx][,];
        case 4: return new int[mdx][][,];
        case 5: return new int[mdx][][][,];
        case 6: return new int[mdx][][][][,];
        case 7: return new int[mdx][][][][][,];
      }
      return null;
    }
    protected void InitFloatArray(object oarr, int[] length, int dimension)
    {
      int n1 = length.Length - dimension;
      if(n1 < 2) return;
      if(oarr.GetType().IsArray == false) return;

      Array arr = (Array)oarr;
      int size = arr.GetLength(0);
      for(int i = 0; i < size; i++)
      {
        Array arr2 = GetFloatArray(n1, length);
        arr.SetValue(arr2, i);
        InitFloatArray(arr2, length, dimension + 1);
      }
    }
    protected Array GetFloatArray(int dimension, int[] length)
    {
      int nused = length.Length - dimension;
      int mdx = length[nused];
      switch (dimension)
      {
        case 1: return new float[mdx];
        case 2:
          int ndx = length[length.Length - 1];
          return new float[mdx, ndx];
        case 3: return new float[mdx][,];
        case 4: return new float[mdx][][,];
        case 5: return new float[mdx][][][,];
        case 6: return new float[mdx][][][][,];
        case 7: return new float[mdx][][][][][,];
      }
      return null;
    }
    protected void InitDoubleArray(object oarr, int[] length, int dimension)
    {
      int n1 = length.Length - dimension;
      if(n1 < 2) return;
      if(oarr.GetType().IsArray == false) return;

      Array arr = (Array)oarr;
      int size = arr.GetLength(0);
      for (int i = 0; i < size; i++)
      {
        Array arr2 = GetDoubleArray(n1, length);
        arr.SetValue(arr2, i);
        InitDoubleArray(arr2, length, dimension + 1);
      }
    }
    /// <summary>
    /// Same shapes as GetByteArray with double elements, which the clear code copies in 8-byte
    /// units.
    /// </summary>
    protected Array GetDoubleArray(int dimension, int[] length)
    {
      int nused = length.Length - dimension;
      int mdx = length[nused];
      switch (dimension)
      {
        case 1: return new double[mdx];
        case 2:
          int ndx = length[length.Length - 1];
          return new double[mdx, ndx];
        case 3: return new double[mdx][,];
        case 4: return new double[mdx][][,];
        case 5: return new double[mdx][][][,];
        case 6: return new double[mdx][][][][,];
        case 7: return new double[mdx][][][][][,];
      }
      return null;
    }
    #endregion
  }
}
