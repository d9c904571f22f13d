/*
 * Represents one checked region inside a photo. The region's box (X座標, Y座標, 幅, 高さ), ratings and
 * flags are stored on the item itself. Location, photo size and file name are forwarded to the
 * parent PhotoInfoAI, so all items built with the same parent read and write the same values.
 * SetXYForAI derives the nullable X and Y from the stored box.
 */
using System;

namespace Teldalia.TrafficLane.AI
{
    public class CheckResultItemAI
    {
        public PhotoInfoAI Parent;
        public Boolean IsMatched;
        public Int32 Index;

        //全て親クラスへ転送。
        public Double? Latitude
        {
            get { return Parent.Latitude; }
            set { Parent.Latitude = value; }
        }
        public Double? Longitude
        {
            get { return Parent.Longitude; }
            set { Parent.Longitude = value; }
        }
        public Int32 PhotoWidth
        {
            get { return Parent.PhotoWidth; }
            set { Parent.PhotoWidth = value; }
        }
        public Int32 PhotoHeight
        {
            get { return Parent.PhotoHeight; }
            set { Parent.PhotoHeight = value; }
        }
        public String 画像ファイル名
        {
            get { return Parent.画像ファイル名; }
            set { Parent.画像ファイル名 = value; }
        }

        public Int32 X座標 { get; set; }
        public Int32 Y座標 { get; set; }
        public Int32 幅 { get; set; }
        public Int32 高さ { get; set; }
        public Double? 剥離率 { get; set; }
        public Int32? 評価 { get; set; }
        public String コメント { get; set; }
        /// <summary>
        /// 内、外
        /// </summary>
        public String 左右 { get; set; }
        /// <summary>
        /// 白、黄、白黄
        /// </summary>
        public String 色 { get; set; }
        public Boolean? チェック済 { get; set; }
        public Int32? AI評価 { get; set; }
        public Int32? X { get; set; }
        public Int32? Y { get; set; }

        public CheckResultItemAI(PhotoInfoAI pinfo) { Parent = pinfo; }
        /// <summary>
        /// Gives the item its own empty parent so the forwarded properties have somewhere to read
        /// and write; the item is not added to that parent's CheckItem list.
        /// </summary>
        public CheckResultItemAI() { Parent = new PhotoInfoAI(); }


        public void SetXYForAI()
        {
            var fullW = PhotoWidth;
            var fullH = PhotoHeight;
            var tgtW = 幅;
            var tgtH = 高さ;
            var cnsX = X座標;
            var cnsY = Y座標;

            Int32 clipSZ_W = 128;
            Int32 clipSZ_H = 128;

            Int32 half_W = tgtW / 2;
            Int32 half_H = tgtH / 2;

            Int32 clipX, clipY;

            clipX = cnsX - clipSZ_W + half_W;
            clipY = cnsY - clipSZ_H + half_H;

            // The 128 and half-size offsets cancel, so X ends up equal to X座標: with X座標 100 and 幅
            // 40, half_W is 20, clipX is -8 and X is -8 + 108 = 100; Y follows the same way.
            X = clipX + (clipSZ_W - half_W);
            Y = clipY + (clipSZ_H - half_H);
        }

    }
}
