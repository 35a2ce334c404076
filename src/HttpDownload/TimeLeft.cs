using System;


namespace HttpDownload
{
    /// <summary>
    /// Class for calculating bytes pr. secound speed, and class for calulating timeleft
    /// </summary>
    class TimeLeft
    {
        /// <summary>
        /// An average is recomputed only once more than this many seconds have passed since the
        /// last clear. Until then GetBytesPrSec returns the previous average.
        /// </summary>
        private const int g_MinSampleTime = 5;
        private long g_LastBytesPrSec;

        private SampleInfo g_StartSample;
        private SampleInfo g_EndSample;
        private DateTime g_LastAvrCalculationTime;
        private DateTime g_LastTimeLeftGotten;
        private int g_LastSecoundsSample;

        private bool g_UpdateTimeLeft;

        private struct SampleInfo
        {
            public long Sample;
            public DateTime SampleTime;
            public bool SampleAdded;
        }

        /// <summary>
        /// Constuctor
        /// </summary>
        public TimeLeft()
        {
            g_StartSample = new SampleInfo();
            g_EndSample = new SampleInfo();
            g_LastSecoundsSample = 0;

            g_StartSample.SampleAdded = false;
            g_EndSample.SampleAdded = false;
            ClearSampleList();
        }

        /// <summary>
        /// Add a new byte pr. second sample
        /// </summary>
        /// <param name=“NewSample”>New bytes pr. second sample.</param>
        public void AddSample(long NewSample)
        {
            // The first sample after a clear becomes the start. Every later sample overwrites the
            // end, so only the first and the latest are kept.
            if (!g_StartSample.SampleAdded)
            {
                g_StartSample.Sample = NewSample;
                g_StartSample.SampleTime = DateTime.Now;
                g_StartSample.SampleAdded = true;
                return;
            }

            g_EndSample.Sample = NewSample;
            g_EndSample.SampleTime = DateTime.Now;
            g_EndSample.SampleAdded = true;
        }

        /// <summary>
        /// Clear the sample list
        /// </summary>
        public void ClearSampleList()
        {
            // Resetting the calculation time here also restarts the minimum sample window.
            g_EndSample.Sample = long.MinValue;
            g_LastAvrCalculationTime = DateTime.Now;
            g_StartSample.SampleAdded = false;
            g_EndSample.SampleAdded = false;
        }

        /// <summary>
        /// Get the average bytes pr. seond sample
        /// </summary>
        public long GetBytesPrSec()
        {
            if (g_EndSample.SampleAdded && g_StartSample.SampleAdded)
            {
                TimeSpan tCheckMinSampleTime = DateTime.Now - g_LastAvrCalculationTime;
                if (tCheckMinSampleTime.TotalSeconds <= g_MinSampleTime)
                {
                    return g_LastBytesPrSec;
                }
            }
            else
            {
                return g_LastBytesPrSec;
            }

            TimeSpan tSampleTime = g_EndSample.SampleTime - g_StartSample.SampleTime;
            // The span is cut to whole seconds. Samples less than a second apart give 0, and the
            // previous average is returned.
            int tSampleSeconds = (int)tSampleTime.TotalSeconds;

            // A start sample of zero bytes is kept, as at the start of a download.
            if ((g_EndSample.Sample == 0) || (tSampleSeconds == 0))
            {
                return g_LastBytesPrSec;
            }

            // The two samples are treated as running totals. 1000 and 61000 taken 12 s apart give
            // (61000 - 1000) / 12 = 5000. Integer division drops any remainder.
            long tNyBytesPrSec = (g_EndSample.Sample - g_StartSample.Sample) / tSampleSeconds;
            // Clearing here means the next average is built only from samples added after this
            // one.
            ClearSampleList();

            g_LastBytesPrSec = tNyBytesPrSec;
            g_UpdateTimeLeft = true;
            return g_LastBytesPrSec;
        }

        /// <summary>
        /// Gets the estemited time left for a download.
        /// </summary>
        /// <param name=“BytesLeft”>Bytes left of the download</param>
        /// <returns>Estemited time left</returns>
        public TimeSpan GetTimeLeft(long BytesLeft)
        {
            long tBytesPsec = GetBytesPrSec();
            // A zero rate returns zero time, which also keeps the division below from dividing by
            // zero.
            if (tBytesPsec == 0)
            {
                return new TimeSpan(0, 0, 0);
            }

            TimeSpan tReturnTime;

            if (g_UpdateTimeLeft)
            {
                // Convert.ToInt32 throws OverflowException if the quotient exceeds the int range.
                int tSeconds = Convert.ToInt32(BytesLeft / tBytesPsec);
                if (tSeconds == 0)
                {

                    return new TimeSpan(0, 0, 0);
                }

                // The estimate is smoothed as 4/5 old plus 1/5 new. With an old value of 100 s and
                // a new one of 50 s, (400 + 50) / 5 gives 90 s.
                if (g_LastSecoundsSample != 0)
                {
                    g_LastSecoundsSample *= 4;
                    g_LastSecoundsSample += tSeconds;
                    g_LastSecoundsSample /= 5;
                }
                else
                {
                    g_LastSecoundsSample = tSeconds;
                }

                tReturnTime = new TimeSpan(0, 0, g_LastSecoundsSample);
                g_LastTimeLeftGotten = DateTime.Now;
            }
            else
            {
                // Only the whole seconds counted down are taken off the time it was gotten, so
                // calls less than a second apart still count down.
                tReturnTime = DateTime.Now - g_LastTimeLeftGotten;
                g_LastSecoundsSample -= (int)tReturnTime.TotalSeconds;
                g_LastTimeLeftGotten = g_LastTimeLeftGotten.AddSeconds((int)tReturnTime.TotalSeconds);

                tReturnTime = new TimeSpan(0, 0, g_LastSecoundsSample);
            }

            // Until a new average arrives, later calls count the last estimate down instead of
            // recomputing it.
            g_UpdateTimeLeft = false;

            return tReturnTime;
        }
    }
}
