/*
 * Adds its own id and a deletion flag to CheckResultItem, and is marked Serializable.
 */
using System;

namespace Teldalia.TrafficLane.Checker.Model
{
    [Serializable]
    public class CheckResultItemHist : CheckResultItem
    {
        public int CheckResultItemHistId { get; set; }

        public bool IsDeleted { get; set; }


        /// <summary>
        /// Overrides the inherited key so that IntegerKey maps to CheckResultItemHistId.
        /// </summary>
        public override int IntegerKey
        {
            get { return this.CheckResultItemHistId; }
            set { this.CheckResultItemHistId = value; }
        }
    }
}
