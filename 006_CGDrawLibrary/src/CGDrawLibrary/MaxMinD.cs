namespace CGDrawLibrary
{
    /// <summary>
    /// 最大、最小を格納する
    /// </summary>
    public struct MaxMinD {
        /// <summary>
        /// 最大値
        /// </summary>
        public double Max;
        /// <summary>
        /// 最小値
        /// </summary>
        public double Min;
        /// <summary>
        /// コンストラクタ
        /// </summary>
        public MaxMinD(double max, double min) {
            // The arguments come in max-then-min order, the opposite of the field order people
            // often expect.
            this.Max = max;
            this.Min = min;
        }
        /// <summary>
        /// 値を登録
        /// </summary>
        public void InitValue(double value) {
            // Call this with the first sample before SetValue. Otherwise the default 0/0 would be
            // kept as a bound whenever all samples are on one side of zero.
            this.Max = value;
            this.Min = value;
        }
        /// <summary>
        /// 値を最大、最小に登録
        /// </summary>
        public void SetValue(double value) {
            // This is a mutable struct, so calling it on a copy, such as a property's return
            // value, loses the update.
            if (this.Max < value) {
                this.Max = value;
            }
            if (this.Min > value) {
                this.Min = value;
            }
        }
    }
}
