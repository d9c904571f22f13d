/*
 * Mutable progress and status state for a long-running task, shared through public fields and
 * reset with Init.
 */
using System;
using System.Windows.Forms;
using System.Drawing;

using System.Diagnostics;



namespace Teldalia.TrafficLane.AI
{
    public class ProgressInfo
    {
        public String StepMessage = "";
        public Int32 Step1000 = 0;
        public Boolean IsStarting = false;

        public Boolean IsWorking = false;
        public Boolean IsCancelled = false;

        public Boolean IsSuccess = false;
        public Int32 Count_Success = 0;
        public Int32 Count_Error = 0;


        public String Message = "";
        public String SubData = "";

        public Stopwatch StWatch = new Stopwatch();

        public Point FormPosition = new Point(-1, -1);

        public void Init() { Init(false); }
        /// <summary>
        /// Step text, Step1000 and the cancel flag are cleared only when isClearStep is true, so
        /// Init() keeps them; StWatch and FormPosition are never touched by either overload.
        /// </summary>
        public void Init(Boolean isClearStep)
        {
            if (isClearStep)
            {
                StepMessage = "";
                Step1000 = 0;
                IsCancelled = false;
            }
            Message = "";
            SubData = "";
            IsStarting = false;
            IsWorking = false;
            IsSuccess = false;

            Count_Success = 0;
            Count_Error = 0;
        }

    }
}
