/*
 * Maps an RGB colour into a rotated frame whose first axis runs along the grey diagonal, giving a
 * position along that axis, a distance from it and a hue angle around it. The Alpha, Beta and
 * Gamma setters store an angle in degrees and cache the sines and cosines of it and of its
 * negative, which the plane rotations then read. Construction fixes Gamma and Beta from white, and
 * SetColorPosition overwrites Alpha with the hue of the colour it is given. The six-output
 * GetColorDelta therefore measures colours relative to the hue of the last SetColorPosition call.
 * Static tables built once give integer arc tangents for the angle helpers and for RgbToBrSaAx2.
 */
using System;
using System.Linq;

namespace CGDrawLibrary.Optic
{
  public class ColorCoordInfo
  {
    private double _Alpha = 0;
    private double _Beta = 0;
    private double _Gamma = 0;
    public double Alpha { set { setAlpha(value); }  get { return _Alpha; } }
    public double Beta  { set { setBeta(value); }   get { return _Beta;  } }
    public double Gamma { set { setGamma(value); }  get { return _Gamma; } }

    private int _R = 0;
    private int _G = 0;
    private int _B = 0;
    public int  R { get { return _R; } }
    public int  G { get { return _G; } }
    public int  B { get { return _B; } }
    public int  ThresholdAngleX2 = 10;
    public int  ThresholdBrightness = 15;
    public int  ThresholdSaturation = 18;
    public int  ThresholdMinSaturation = 5;
    public bool IsTuningThSaturationByBr = false;

    private int _Brightness = 0;
    private int _Saturation = 0;
    public int Brightness { get { return _Brightness; } }
    public int Saturation { get { return _Saturation; } }

    /// <summary>
    ///マトリックス掛算を高速化するために過去の結果をキャッシュ。
    ///Alpha,Beta,Gammaを変更した時にのみ更新。
    /// </summary>
    private double _Kdr = (2.0 * Math.PI) / (360.0);
    /// <summary>
    /// The Dash values hold sine and cosine of the negated angle, so the Dash rotations undo the
    /// plain ones; each group of four is refreshed only by its own setter.
    /// </summary>
    private double _SinA  = 0;
    private double _CosA  = 0;
    private double _SinADash = 0;
    private double _CosADash = 0;
    private double _SinB  = 0;
    private double _CosB  = 0;
    private double _SinBDash  = 0;
    private double _CosBDash  = 0;
    private double _SinG  = 0;
    private double _CosG  = 0;
    private double _SinGDash  = 0;
    private double _CosGDash  = 0;

    /// <summary>
    ///レインボー指数に変換するための補助配列。
    /// </summary>
    private static byte[][] _ArrAtan = null;
    /// <summary>
    /// Both tables are indexed [y][x] with 0..127 and hold atan2(y, x) in whole degrees (0..90) or
    /// doubled degrees (0..180); the cell at 0,0 holds 255 because no angle exists there.
    /// </summary>
    private static byte[][] _ArrAtanX2 = null;


    /// <summary>
    /// Set by SetColorPosition only when all three channels are equal and above 128, so a mid grey
    /// such as 128,128,128 leaves it false.
    /// </summary>
    public bool IsWhite = false;
    
    public ColorCoordInfo()
    {
      setWhiteBaseColorPosition();
    }

    /// <summary>
    /// Static field initializers run before the static constructor body, so this instance already
    /// exists when that body moves it to white.
    /// </summary>
    public static ColorCoordInfo _Instance = new ColorCoordInfo();
    private void setAlpha(double a)
    {
      _Alpha  = a;
      double d = a * _Kdr;

      _CosA  = Math.Cos( d);
      _SinA  = Math.Sin( d);
      _CosADash = Math.Cos(-d);
      _SinADash = Math.Sin(-d);
    }
    private void setBeta(double b)
    {
      _Beta = b;
      double d = b * _Kdr;

      _CosB  = Math.Cos( d);
      _SinB  = Math.Sin( d);
      _CosBDash = Math.Cos(-d);
      _SinBDash = Math.Sin(-d);
    }
    private void setGamma(double g)
    {
      _Gamma = g;
      double d = g * _Kdr;

      _CosG  = Math.Cos( d);
      _SinG  = Math.Sin( d);
      _CosGDash = Math.Cos(-d);
      _SinGDash = Math.Sin(-d);
    }

    /// <summary>
    /// Each helper rotates a coordinate pair in one plane by the cached angle; the Dash forms
    /// rotate by the negative angle, taking a colour from RGB space into the grey-axis frame.
    /// </summary>
    private void rotateByAlpha(double b, double g, out double b2, out double g2)
    {
      b2 =　b * _CosA - g * _SinA;
      g2 = b * _SinA + g * _CosA;
    }
    private void rotateByBeta(double r, double g, out double r2, out double g2)
    {
      r2 = r * _CosB - g * _SinB;
      g2 = r * _SinB + g * _CosB;
    }
    private void rotateByGamma(double g, double b, out double g2, out double b2)
    {
      g2 = g * _CosG -  b *_SinG;
      b2 = g * _SinG +  b *_CosG;
    }
    private void rotateByAlphaDash(double b, double g, out double b2, out double g2)
    {
      b2 = b * _CosADash -  g *_SinADash;
      g2 = b * _SinADash +  g *_CosADash;
    }
    private void rotateByBetaDash(double r, double g, out double r2, out double g2)
    {
      r2 = r * _CosBDash -  g *_SinBDash;
      g2 = r * _SinBDash +  g *_CosBDash;
    }
    private void rotateByGammaDash(double g, double b, out double g2, out double b2)
    {
      g2 = g * _CosGDash -  b *_SinGDash;
      b2 = g * _SinGDash +  b *_CosGDash;
    }

    /// <summary>
    /// For white, Gamma becomes atan2(255, 255) = 45 degrees; undoing it turns (g, b) into about
    /// (360.6, 0), and Beta = atan2(360.6, 255) is about 54.74 degrees. Undoing both then puts any
    /// grey on the first axis alone, e.g. white at about 441.7, which is 255 times the square root
    /// of 3.
    /// </summary>
    private void setWhiteBaseColorPosition()
    {
      int r = 255;
      int g = 255;
      int b = 255;
      double t = Math.Atan2(b, g);
      setGamma(t / _Kdr);
      double g2, b2;
      rotateByGammaDash(g, b, out g2, out b2);
      t = Math.Atan2(g2, r);
      setBeta(t / _Kdr);
    }

    /// <summary>
    /// Worked example for pure red 255,0,0: the gamma step leaves 0,0, the beta step gives r2 about
    /// 147.2 and g2 about -208.2, so hue is atan2(-208.2, 0) = -90, wrapped to 270; Brightness is
    /// 147 and Saturation (int)(208.2 * 100 / 147) = 141.
    /// </summary>
    public void SetColorPosition(int r, int g, int b)
    {
      if( r==g && g==b && r>128)
      {
        IsWhite = true;
      }
      else
      {
        IsWhite = false;
      }
      double g2, b2;
      rotateByGammaDash(g, b, out g2, out b2);
      double r2;
      rotateByBetaDash (r, g2,out r2, out g2);
      double t = Math.Atan2(g2, b2) / _Kdr;
      // Wraps the angle into the range 0 up to but not including 360.
      if( t >= 360)
      {
        t -= 360;
      }
      if( t < 0)
      {
        t += 360;
      }
      setAlpha(t);
      _Brightness = (int)r2;
      double l = Math.Sqrt((g2*g2) + (b2*b2));
      // Black or a colour whose brightness truncates to 0 gets saturation 0, as in RgbToBrSaAx2.
      _Saturation = _Brightness == 0 ? 0 : (int)((l * 100) / _Brightness);
    }

    /// <summary>
    /// Same two inverse rotations as SetColorPosition, but no field changes, so it can be called
    /// for many pixels after one SetColorPosition.
    /// </summary>
    public void GetColorDelta(int r, int g, int b, out double l, out double e)
    {
      double g2, b2;
      rotateByGammaDash(g, b, out g2, out b2);
      double r2;
      rotateByBetaDash (r, g2, out r2, out g2);
      l =  Math.Sqrt((g2*g2) + (b2*b2));
      e  = r2;
    }

    /// <summary>
    /// Also undoes Alpha, so dx runs along the reference hue and dy across it; a colour with the
    /// same hue as the last SetColorPosition gets dy near 0 and dx equal to its distance from the
    /// grey axis.
    /// </summary>
    public void GetColorDelta(int r, int g, int b, out double dy, out double dx, out double e)
    {
      double g2, b2;
      rotateByGammaDash(g, b, out g2, out b2);
      double r2;
      rotateByBetaDash (r, g2, out r2, out g2);
      rotateByAlphaDash(b2, g2, out b2, out g2);
      dy = g2;
      dx = b2;
      e  = r2;
    }


    /// <summary>
    /// GetColorDelta returns l, the distance from the white axis, and e, the brightness along it.
    /// Dividing by 7 gives table indices; both must stay in 0..127 or the lookup throws, and a
    /// negative l or e fails.
    /// </summary>
    public byte GetColorDeltaAngleSimple(int r, int g, int b)
    {
      double l, e;
      GetColorDelta(r, g, b, out l, out e);
      int dy = (int)(l /  7);
      int dx = (int)(e /  7);
      return _ArrAtan[dy][dx];
    }
    /// <summary>
    /// Same lookup in the doubled-degree table, giving 0..180, or 255 at the origin.
    /// </summary>
    public byte GetColorDeltaAngleSimpleX2(int r, int g, int b)
    {
      double l, e;
      GetColorDelta(r, g, b, out l, out e);
      int dy = (int)(l /  7);
      int dx = (int)(e /  7);
      return _ArrAtanX2[dy][dx];
    }
    /// <summary>
    /// ay and ax are the tilts of dy and dx against e in degrees; with e above 0 both lie between
    /// -90 and 90.
    /// </summary>
    public void GetColorDeltaAngle(int r, int g, int b, out double ay, out double ax, out double e)
    {
      double y, x;
      GetColorDelta(r, g, b, out y, out x, out e);
      ay =  Math.Atan2(y, e) / _Kdr;
      ax =  Math.Atan2(x, e) / _Kdr;
    }

    /// <summary>
    /// Centre offset: GetAtn2FX2 accepts y and x in -127..127, and the table is 255 by 255.
    /// </summary>
    private static int _ArrAtan2X2_OrgXy = 127;
    private static int[,] _ArrAtan2X2 = null;

    /// <summary>
    /// Fills the tables once per process. In the centred table angles are doubled degrees wrapped
    /// into 0..719; for example Y = 1, X = 0 gives 90 degrees, stored as 180, and Y = -1, X = 0
    /// gives -180, stored as 540.
    /// </summary>
    static ColorCoordInfo()
    {
      double Kv = 180.0 / Math.PI;

      _ArrAtan  = new byte[128][];
      _ArrAtanX2= new byte[128][];

      for(int y = 0; y < 128; y++)
      {
        _ArrAtan  [y]= new byte[128];
        _ArrAtanX2[y]= new byte[128];
        for (int x = 0; x < 128; x++)
        {
          if( y == 0 && x == 0)
          {
            _ArrAtan  [y][x] = 255;
            _ArrAtanX2[y][x] = 255;
          }
          else
          {
            _ArrAtan  [y][x] = (byte)(int)(Math.Atan2(y, x) * Kv);
            _ArrAtanX2[y][x] = (byte)(int)(Math.Atan2(y, x) * Kv * 2);
          }
        }
      }

      int org = _ArrAtan2X2_OrgXy;
      int len = (org * 2 + 1);
      _ArrAtan2X2 = new int[len, len];
      for(int y = 0; y < len; y++)
      {
        double Y = (y - org);
        for (int x = 0;  x < len; x++)
        {
          double X = (x - org);
          if( X == 0 && Y == 0)
          {
            _ArrAtan2X2[y,x] = 0;
          }
          else
          {
            _ArrAtan2X2[y,x] = (int)(Math.Atan2(Y, X) * 360.0 / Math.PI);
            if( _ArrAtan2X2[y,x] >= 360 * 2)
            {
              _ArrAtan2X2[y,x] -= (360 * 2);
            }
            if( _ArrAtan2X2[y,x] < 0)
            {
              _ArrAtan2X2[y,x] += (360 * 2);
            }
          }
        }
      }

      if( _Instance != null)
      {
        _Instance.SetColorPosition(255, 255, 255);
      }
    }
    public static int GetAtn2FX2(int y, int x)
    {
      return _ArrAtan2X2[y + _ArrAtan2X2_OrgXy, x + _ArrAtan2X2_OrgXy];
    }
    /// <summary>
    /// Here br is the largest channel, not the grey-axis coordinate, and sa scales l / rd by 180;
    /// for pure red that is 208.2 / 147.2 * 180, about 254. Hue comes from the centred table with
    /// both offsets divided by 4, so |gd| and |bd| must stay under 512; red gives GetAtn2FX2(-52,
    /// 0) = 540, twice the 270 of SetColorPosition.
    /// </summary>
    public void RgbToBrSaAx2(int r, int g, int b, out int br, out int sa, out int ax2)
    {
      double gd, bd;
      rotateByGammaDash(g, b, out gd, out bd);
      double rd;
      rotateByBetaDash (r, gd,out rd, out gd);

      br = Math.Max(r, Math.Max(g, b));
      double l;
      l   =  Math.Sqrt((gd*gd) + (bd*bd));
      if( rd==0)
      {
        sa  =  0; //黒の時には0が望ましい
      }
      else
      {
        sa   =  (int)((l / rd) * 180); //非線形だが元々式も線形ではない
      }
      ax2 = GetAtn2FX2((int)(gd/4),(int)(bd/4));
    }

  }

}
