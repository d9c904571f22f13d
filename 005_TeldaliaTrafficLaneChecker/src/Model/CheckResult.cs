/*
 * Holds one check run: its start time, the template images it used and its source folder, keyed by
 * CheckResultId.
 */
using System;
using System.Collections.Generic;

namespace Teldalia.TrafficLane.Checker.Model
{
    public class CheckResult : IHasIntegerKey
    {
        public int CheckResultId { get; set; }
        public DateTime StartDateTime { get; set; }
        public IEnumerable<TemplateImage> TemplateImages { get; set; }
        public string SourceFolder { get; set; }


        #region ServiceStackルール
        /// <summary>
        /// IntegerKey reads and writes CheckResultId, so both names set the same id.
        /// </summary>
        public int IntegerKey { get { return this.CheckResultId; } set { this.CheckResultId = value; } }
        #endregion
    }
}
