/*
 * Builds chains of reversible point transforms: translation, rotation about an origin, per-axis
 * scaling, and millimetre-to-pixel scaling. CoordinatesControl holds the converters in an ordered
 * list. Its Convert runs the enabled ones front to back, and its ConvertBack calls each
 * converter's inverse back to front, so ConvertBack undoes Convert. After the list or any Enabled
 * flag changes, SetEnabledConvertList must be called, because both directions read a snapshot of
 * the enabled entries. Scalar lengths follow a parallel path that only the scaling converters
 * alter. The two-argument overloads join two controls into one longer chain.
 */
using System;
using System.Collections.Generic;
using System.Text;

namespace CGDrawLibrary.Coordinates
{
    /// <summary>
    /// Lets converters be grouped and searched by GetByType. No constructor in this file sets it,
    /// so a converter stays at Non until its ConvertArea property is assigned.
    /// </summary>
    public enum CoorConvertArea { Non = 0, Private=1,Public=2,Draw=3,View=4}
    /// <summary>
    /// Each subclass here sets this in its constructor through the protected field. ConvertType has
    /// no setter, so code outside the class hierarchy cannot change it.
    /// </summary>
    public enum CoorConvertType { Non = 0, Move2D = 1, Move3D = 2, Rotate2D = 10, Rotate3D_Angle = 11, Rotate3D_Axis = 12, Magnify2D = 20, Magnify3D = 21, MmToPixcel = 30, Dimension = 40 };

    /// <summary>
    /// Identity converter: every virtual method returns its input unchanged, so a subclass
    /// overrides only what it alters. The move and rotate classes keep the scalar methods as
    /// identity, since translating or rotating does not change a length.
    /// </summary>
    public class BaseCoorConverter
    {
        #region field
        protected CoorConvertType myConvertType;
        protected CoorConvertArea myConvertArea;
        #endregion

        #region Property
        /// <summary>
        /// 変換の種類
        /// </summary>
        public CoorConvertType ConvertType { get { return myConvertType; } }
        /// <summary>
        /// 変換の区域
        /// </summary>
        public CoorConvertArea ConvertArea { get { return myConvertArea; } set { myConvertArea = value; } }

        /// <summary>
        /// 変換の名称
        /// </summary>
        public string Name = "";
        /// <summary>
        /// 変換を有効にするか
        /// </summary>
        public bool Enabled = true;

        #endregion

        /// <summary>
        /// P=(x,y,z) to P'=(x', y', z')
        /// </summary>
        /// <param name="p">P</param>
        /// <returns>P' = f(P)</returns>
        public virtual PointD3D Convert(PointD3D p) { return p; }

        /// <summary>
        /// P'=(x', y', z') to P=(x,y,z)
        /// </summary>
        /// <param name="pdash">P'</param>
        /// <returns>P=P' = f'(P')</returns>
        public virtual PointD3D ConvertBack(PointD3D pdash) { return pdash; }

        /// <summary>
        /// 実数値 to 拡大縮小後の実数値
        /// </summary>
        /// <param name="v">実数値</param>
        /// <returns>実数値 = f(実数値)</returns>
        public virtual double Convert_Scalar(double v) { return v; }

        /// <summary>
        /// 拡大縮小後の実数値 to 実数値
        /// </summary>
        /// <param name="vdash">拡大縮小後の実数値</param>
        /// <returns>実数値' = f'(実数値)</returns>
        public virtual double ConvertBack_Scalar(double vdash) { return vdash; }
        
    }

    public class CoordinatesControl
    {
        /// <summary>
        /// Full list that callers edit through ConvertList. The conversion methods never read it
        /// directly, only the snapshot below.
        /// </summary>
        private List<BaseCoorConverter> myConvertList = new List<BaseCoorConverter>();
        /// <summary>
        /// Snapshot of the Enabled entries, taken by SetEnabledConvertList. It starts empty, so
        /// every conversion returns its input until that method runs. Edits to ConvertList or to
        /// Enabled flags made later have no effect until it runs again.
        /// </summary>
        private List<BaseCoorConverter> myConvertList_Enabled = new List<BaseCoorConverter>();
        /// <summary>
        /// Returns the live list, not a copy. Adding, removing or reordering entries here changes
        /// the conversion order once the snapshot is rebuilt.
        /// </summary>
        public List<BaseCoorConverter> ConvertList { get { return myConvertList; } }

        /// <summary>
        /// Rebuilds the snapshot in list order. A converter added twice appears twice and is
        /// applied twice.
        /// </summary>
        public void SetEnabledConvertList()
        {
            myConvertList_Enabled.Clear();
            foreach(BaseCoorConverter c in myConvertList) if(c.Enabled) myConvertList_Enabled.Add(c);
        }
        public PointD3D Convert(PointD3D p)
        {
            PointD3D newp = p;
            int count = myConvertList_Enabled.Count;
            // Applies converters front to back, each taking the previous result. Example with
            // Move2D(10,0) then Magnify2D((2,2)): the point (1,1) becomes (11,1) and then (22,2).
            for (int i = 0; i < count; i++) newp = myConvertList_Enabled[i].Convert(newp);
            return newp;
        }
        public PointD3D Convert(CoordinatesControl coor,PointD3D p)
        {
            // Runs coor's chain first and this chain second, so coor describes the earlier stage
            // of a combined transform.
            return Convert( coor.Convert(p));
        }
        public PointD3D ConvertBack(PointD3D pdash)
        {
            PointD3D newp = pdash;
            // Walks the snapshot back to front, calling each ConvertBack, which inverts Convert.
            // For the example above, (22,2) is first divided to (11,1) and then moved back to
            // (1,1); going front to back instead would give (6,1).
            for (int i = myConvertList_Enabled.Count-1; i >-1; i--) newp = myConvertList_Enabled[i].ConvertBack(newp);
            return newp;
        }
        public PointD3D ConvertBack(CoordinatesControl coor, PointD3D pdash)
        {
            // Mirror of the two-control Convert: this chain is undone first and coor's chain last.
            return coor.ConvertBack(ConvertBack(pdash));
        }

        
        public double Convert_Scalar(double v)
        {
            double d = v;
            int count = myConvertList_Enabled.Count;
            // Only converters that override Convert_Scalar change the value: the two magnifiers
            // and CoorMmToPixcel, each using its X factor alone.
            for (int i = 0; i < count; i++) d = myConvertList_Enabled[i].Convert_Scalar(d);
            return d;
        }
        public double Convert_Scalar(CoordinatesControl coor, double v)
        {
            return Convert_Scalar(coor.Convert_Scalar(v));
        }
        public double ConvertBack_Scalar(double vdash)
        {
            double d = vdash;
            // Reverse order mirrors ConvertBack, so a scalar sent through Convert_Scalar and then
            // this method comes back unchanged when no factor is zero.
            for (int i = myConvertList_Enabled.Count - 1; i > -1; i--) d = myConvertList_Enabled[i].ConvertBack_Scalar(d);
            return d;
        }
        public double ConvertBack_Scalar(CoordinatesControl coor, double vdash)
        {
            return coor.ConvertBack_Scalar(ConvertBack_Scalar(vdash));
        }


        /// <summary>
        /// Linear scan that returns the first converter whose type and area both match, or null. A
        /// later converter with the same pair is never returned. Since constructors leave the area
        /// at Non, searching with another area finds only converters whose area was assigned.
        /// </summary>
        public BaseCoorConverter GetByType(CoorConvertArea area, CoorConvertType type)
        {
            BaseCoorConverter returnvalue = null;
            foreach (BaseCoorConverter conv in myConvertList)
            {
                if (conv.ConvertType == type && conv.ConvertArea == area)
                {
                    returnvalue = conv;
                    break;
                }
            }
            return returnvalue;
        }
        /// <summary>
        /// Returns the first converter whose Name equals name by ordinary string equality, or null
        /// if none does.
        /// </summary>
        public BaseCoorConverter GetByName(string name)
        {
            BaseCoorConverter returnvalue = null;
            foreach (BaseCoorConverter conv in myConvertList)
            {
                if (conv.Name == name)
                {
                    returnvalue = conv;
                    break;
                }
            }
            return returnvalue;
        }
    }

    /// <summary>
    /// Scales X and Y by separate factors and leaves Z unchanged. Scalars use only the X factor:
    /// with magnification (2,3) a length of 5 becomes 10, not 15.
    /// </summary>
    public class CoorMagnify2D :BaseCoorConverter
    {
        private PointD myMag;
        public PointD Magnification { get { return myMag; } set { myMag = value; } }

        public CoorMagnify2D(PointD mag)
        {
            myConvertType = CoorConvertType.Magnify2D;
            myMag = mag;
        }
        public override PointD3D Convert(PointD3D p)
        {
            return new PointD3D(p.X * myMag.X, p.Y * myMag.Y, p.Z);
        }
        public override PointD3D ConvertBack(PointD3D pdash)
        {
            // Divides by the same factors, so this inverts Convert whenever both factors are
            // non-zero.
            return new PointD3D(pdash.X / myMag.X, pdash.Y / myMag.Y, pdash.Z);
        }
        public override double Convert_Scalar(double v)
        {
            return v * myMag.X;
        }
        public override double ConvertBack_Scalar(double vdash)
        {
            return vdash / myMag.X;
        }
    }
    /// <summary>
    /// Like CoorMagnify2D, but Z is scaled as well. The scalar methods still use the X factor only.
    /// </summary>
    public class CoorMagnify3D : BaseCoorConverter
    {
        private PointD3D myMag;
        public PointD3D Magnification { get { return myMag; } set { myMag = value; } }
        public CoorMagnify3D(PointD3D mag)
        {
            myConvertType = CoorConvertType.Magnify3D;
            myMag = mag;
        }
        public override PointD3D Convert(PointD3D p)
        {
            return new PointD3D(p.X * myMag.X, p.Y * myMag.Y, p.Z * myMag.Z);
        }
        public override PointD3D ConvertBack(PointD3D pdash)
        {
            return new PointD3D(pdash.X / myMag.X, pdash.Y / myMag.Y, pdash.Z / myMag.Z);
        }
        public override double Convert_Scalar(double v)
        {
            return v * myMag.X;
        }
        public override double ConvertBack_Scalar(double vdash)
        {
            return vdash / myMag.X;
        }
    }

    public class CoorMmToPixcel :BaseCoorConverter
    {
        private PointD3D myDPI;
        private PointD3D myDPMM;
        /// <summary>
        /// Setting DPI also derives dots per millimetre by dividing by 25.4 mm per inch. For
        /// example, 254 dpi gives 10, so 3 mm becomes 30 pixels. Both constructors go through this
        /// setter, which keeps the two fields consistent.
        /// </summary>
        public PointD3D DPI { get { return myDPI; } set { myDPI = value; myDPMM = new PointD3D(value.X / 25.4, value.Y / 25.4, value.Z / 25.4); } }

        public CoorMmToPixcel(PointD3D dpi)
        {
            myConvertType = CoorConvertType.MmToPixcel;
            DPI = dpi;
        }
        public CoorMmToPixcel(double dpix,double dpiy,double dpiz)
        {
            myConvertType = CoorConvertType.MmToPixcel;
            DPI = new PointD3D(dpix,dpiy,dpiz);
        }
        public override PointD3D Convert(PointD3D p)
        {
            return new PointD3D(p.X * myDPMM.X, p.Y * myDPMM.Y, p.Z * myDPMM.Z); 
        }
        public override PointD3D ConvertBack(PointD3D pdash)
        {
            return new PointD3D(pdash.X / myDPMM.X, pdash.Y / myDPMM.Y, pdash.Z / myDPMM.Z); 
        }
        public override double Convert_Scalar(double v)
        {
            // Scalar lengths use the X density only, even if Y and Z densities differ.
            return v * myDPMM.X ;
        }
        public override double ConvertBack_Scalar(double vdash)
        {
            return vdash / myDPMM.X;
        }
    }

    /// <summary>
    /// Adds DeltaPoint to X and Y and leaves Z alone. ConvertBack subtracts the same offset, and
    /// scalars pass through unchanged.
    /// </summary>
    public class CoorMove2D : BaseCoorConverter
    {
        private PointD myP;
        public PointD DeltaPoint { get { return myP; } set { myP = value; } }

        public CoorMove2D(double dx, double dy)
        {
            myConvertType = CoorConvertType.Move2D;
            myP = new PointD(dx, dy);
        }

        public override PointD3D Convert(PointD3D p)
        {
            return new PointD3D(p.X + myP.X, p.Y + myP.Y, p.Z);
        }
        public override PointD3D ConvertBack(PointD3D pdash)
        {
            return new PointD3D(pdash.X - myP.X, pdash.Y - myP.Y, pdash.Z);
        }
    }

    /// <summary>
    /// Adds DeltaPoint to all three coordinates, and ConvertBack subtracts it. Both constructors
    /// set the same offset field.
    /// </summary>
    public class CoorMove3D : BaseCoorConverter
    {
        private PointD3D myP;
        public PointD3D DeltaPoint { get { return myP; } set { myP = value; } }

        public CoorMove3D(double dx, double dy, double dz)
        {
            myConvertType = CoorConvertType.Move3D;
            myP = new PointD3D(dx, dy, dz);
        }
        public CoorMove3D(PointD3D delta)
        {
            myConvertType = CoorConvertType.Move3D;
            myP = delta;
        }
        public override PointD3D Convert(PointD3D p)
        {
            return new PointD3D(p.X + myP.X, p.Y + myP.Y, p.Z + myP.Z);
        }
        public override PointD3D ConvertBack(PointD3D pdash)
        {
            return new PointD3D(pdash.X - myP.X, pdash.Y - myP.Y, pdash.Z - myP.Z);
        }
    }
    /// <summary>
    /// Turns X and Y about Origin by Angle degrees and keeps Z. The Origin and Angle setters
    /// recompute the cached sines and cosines, so they stay consistent with the current settings.
    /// </summary>
    public class CoorRotate2D : BaseCoorConverter
    {
        private PointD myO;
        private double myAngle;
        private double mySin, myCos;
        private double mySinDash, myCosDash;
        public PointD Origin { get { return myO; } set { myO = value; setProperty(); } }
        public double Angle { get { return myAngle; } set { myAngle = value; setProperty(); } }

        public CoorRotate2D(double ox,double oy,double angle)
        {
            myConvertType = CoorConvertType.Rotate2D;
            myO = new PointD(ox, oy);
            myAngle = angle;
            setProperty();
        }

        private void setProperty()
        {
            // Converts degrees to radians, then caches the sine and cosine of both the angle and
            // its negative. ConvertBack uses the negated pair to turn by the opposite amount.
            double r = myAngle * Math.PI / 180;
            myCos = Math.Cos(r);
            mySin = Math.Sin(r);

            //平面上だと負方向と立体の角度での座標とでは受けて方向のsinが変わってしまう。（立体より）
            myCosDash = Math.Cos(-r);
            mySinDash = Math.Sin(-r);
        }

        public override PointD3D Convert(PointD3D p)
        {
            PointD rel = new PointD(p.X - myO.X, p.Y - myO.Y);
            // Example with origin (0,0) and Angle 90: sin is 1 and cos is 0, so (1,0) maps to
            // (0,-1). ConvertBack, using the -90 values, maps (0,-1) back to (1,0).
            return new PointD3D(rel.Y * mySin + rel.X * myCos + myO.X, rel.Y * myCos - rel.X * mySin + myO.Y, p.Z);
        }
        public override PointD3D ConvertBack(PointD3D pdash)
        {
            PointD rel = new PointD(pdash.X - myO.X, pdash.Y - myO.Y);
            return new PointD3D(rel.Y * mySinDash + rel.X * myCosDash + myO.X, rel.Y * myCosDash - rel.X * mySinDash + myO.Y, pdash.Z);
        }
    }
    /// <summary>
    /// Turns a point about Origin through three successive planar turns, using the angles A, B and
    /// G in degrees. The Origin and Angle setters refresh the cached trigonometry.
    /// </summary>
    public class CoorRotate3D_Angle : BaseCoorConverter
    {
        private PointD3D myO;
        private AngleD3D myAngle;
        private double mySinA, myCosA;
        private double mySinADash, myCosADash;
        private double mySinB, myCosB;
        private double mySinBDash, myCosBDash;
        private double mySinG, myCosG;
        private double mySinGDash, myCosGDash;
        public PointD3D Origin { get { return myO; } set { myO = value; setProperty(); } }
        public AngleD3D Angle { get { return myAngle; } set { myAngle = value; setProperty(); } }
        public CoorRotate3D_Angle(double ox, double oy,double oz, double a,double b,double g)
        {
            myConvertType = CoorConvertType.Rotate3D_Angle;
            myO = new PointD3D(ox, oy,oz);
            myAngle = new AngleD3D(a,b,g);
            setProperty();
        }
        private void setProperty() 
        { 
            // Converts the three degree angles to radians, then caches sine and cosine for each
            // angle and for its negative. The negated set serves ConvertBack.
            double d = Math.PI / 180;
            double ra = myAngle.A * d;//x
            double rb = myAngle.B * d;//y
            double rg = myAngle.G * d;//z
            myCosA = Math.Cos(ra);
            mySinA = Math.Sin(ra);
            myCosADash = Math.Cos(-ra);
            mySinADash = Math.Sin(-ra);
            myCosB = Math.Cos(rb);
            mySinB = Math.Sin(rb);
            myCosBDash = Math.Cos(-rb);
            mySinBDash = Math.Sin(-rb);
            myCosG = Math.Cos(rg);
            mySinG = Math.Sin(rg);
            myCosGDash = Math.Cos(-rg);
            mySinGDash = Math.Sin(-rg);
        }

        
        public override PointD3D Convert(PointD3D p)
        {
            //平行移動
            PointD3D rel = new PointD3D(p.X - myO.X, p.Y - myO.Y, p.Z - myO.Z);
            // Each step turns one pair of coordinates relative to the origin. The G step mixes X
            // with Z, the B step Y with Z, and the A step X with Y, in that order.
            double v=0;
            //z軸回転
            v = rel.X; //一時抹消していないとダメ
            rel.X = rel.Z * mySinG + v * myCosG;
            // Takes the earlier X from v. Reading rel.X here would feed the already-turned X into
            // the new Z, and the pair would no longer be rotated.
            rel.Z = rel.Z * myCosG - v * mySinG;
            //y軸回転
            v = rel.Y; //一時抹消していないとダメ
            rel.Y = rel.Z * mySinB + v * myCosB;
            rel.Z = rel.Z * myCosB - v * mySinB;
            //x軸回転
            v = rel.X; //一時抹消していないとダメ
            rel.X = rel.Y * mySinA + v * myCosA;
            rel.Y = rel.Y * myCosA - v * mySinA;
            //逐次平行移動
            return new PointD3D(rel.X + myO.X, rel.Y + myO.Y, rel.Z + myO.Z);
        }
        /// <summary>
        /// Undoes Convert by running the A, B and G steps in reverse order with negated angles.
        /// Each step inverts its Convert counterpart, and the order matters because successive
        /// steps share coordinates.
        /// </summary>
        public override PointD3D ConvertBack(PointD3D pdash)
        {
            //平行移動
            PointD3D rel = new PointD3D(pdash.X - myO.X, pdash.Y - myO.Y, pdash.Z - myO.Z);
            double v=0;
            //x軸回転
            v = rel.X; //一時抹消していないとダメ
            rel.X = rel.Y * mySinADash + v * myCosADash;
            rel.Y = rel.Y * myCosADash - v * mySinADash;

            //y軸回転
            v = rel.Y; //一時抹消していないとダメ
            rel.Y = rel.Z * mySinBDash + v * myCosBDash;
            rel.Z = rel.Z * myCosBDash - v * mySinBDash;

            //z軸回転
            v = rel.X; //一時抹消していないとダメ
            rel.X = rel.Z * mySinGDash + v * myCosGDash;
            rel.Z = rel.Z * myCosGDash - v * mySinGDash;

            //逐次平行移動
            return new PointD3D(rel.X + myO.X, rel.Y + myO.Y,rel.Z+myO.Z);
        }
    }

}
