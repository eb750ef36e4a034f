/*
 * Handles the replay controls. The resume button restarts the replay timer. The speedup track bar
 * sets a speedup factor, and on mouse-up that factor also sets the timer interval. The time track
 * bar sets the start time of day on the selected date and shows it as text.
 */
using System;

using System.Windows.Forms;


using ZedGraph;


using TradingRelated;



using System.Net.Sockets;



namespace DorvoTec
{
    public partial class frmTimeSeriesAnalysis : Form
    {

        private void btnReplayContinue_Click(object sender, EventArgs e)
        {
            btnReplayStop.BackColor = Control.DefaultBackColor;

            if (replayDataTimer != null)
            {
                replayDataTimer.Start();

                // The stopwatch is restarted only for intraday replay with forced time
                // synchronization; otherwise only the timer resumes.
                if (m_replay_force_time_synchronization && m_replay_period_type == ReplayPeriodType.PERIOD_INTRADAY)
                {
                    replayStopWatch.Start();

                }
            }


        }

        private void btnReplayMoveOneStep_Click(object sender, EventArgs e)
        {
            if (m_replay_data_initialized)
            {
            }
        }


        private void trackBarReplaySpeedup_MouseUp(object sender, MouseEventArgs e)
        {
            // The factor scales linearly with the track bar position and is rounded to one
            // decimal, e.g. max factor 10, Value 5, Maximum 10 gives 5.0, so the interval becomes
            // 1000 / 5 = 200 ms.
            double dSpeedupFactor = Math.Round((m_replay_max_speedup_factor * (double)trackBarReplaySpeedup.Value) / (double)trackBarReplaySpeedup.Maximum, 1);

            tBoxReplaySpeedUpValue.Text = Convert.ToString(dSpeedupFactor);

            if (replayDataTimer != null)
            {
                // A position that rounds to 0 would divide by zero, so the factor is floored at
                // 0.1, capping the interval at 10000 ms; the text box still shows the unclamped
                // value.
                if (dSpeedupFactor < 0.1)
                    dSpeedupFactor = 0.1;

                replayDataTimer.Interval = (int)Math.Round((1000.0 / dSpeedupFactor), 0);
            }
        }

        private void trackBarReplaySpeedup_Scroll(object sender, EventArgs e)
        {
            double dSpeedupFactor = Math.Round((m_replay_max_speedup_factor * (double)trackBarReplaySpeedup.Value) / (double)trackBarReplaySpeedup.Maximum, 1);
            tBoxReplaySpeedUpValue.Text = Convert.ToString(dSpeedupFactor);

        }

        private void trackBarReplayTime_MouseUp(object sender, MouseEventArgs e)
        {

            try
            {

                // The track bar value counts minutes after midnight of the selected date, e.g. 570
                // gives 09:30:00.000; any exception is ignored, leaving the earlier start time.
                m_replay_start_time = m_date_selected.Date.AddMinutes(trackBarReplayTime.Value);

                tBoxReplayStartTime.Text = m_replay_start_time.ToString("HH:mm:ss.fff");
            }
            catch
            {
            }
        }

        private void trackBarReplayTime_Scroll(object sender, EventArgs e)
        {
            try
            {

                m_replay_start_time = m_date_selected.Date.AddMinutes(trackBarReplayTime.Value);
                tBoxReplayStartTime.Text = m_replay_start_time.ToString("HH:mm:ss.fff");
            }
            catch
            {
            }


        }
    }
}
