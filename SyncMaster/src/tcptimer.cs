/*
 * Puts a one-shot timeout on one FTP session, measured in milliseconds. Initialize must run first:
 * it creates the timer, stores it on the session's ftptimer and hooks the handler. start then
 * re-arms the timer with ftptmo, and Stop disarms it. When the timer expires, the handler flags
 * the session as timed out, sends quit or closes the command socket, and then reacts according to
 * the session id.
 */
using System.Threading;
using System.Net.Sockets;
using System.Net.NetworkInformation;
using System.Windows.Forms;

namespace SyncMaster
{
	public class tcptimer
	{
		public FtpSession curftp;
		public int ftptmo;
		public System.Timers.Timer timer;
		private System.Timers.Timer thistimer;

		public void Initialize(FtpSession thisftp, int ticks)
		{
			curftp = thisftp;
			thistimer = curftp.ftptimer.timer = new System.Timers.Timer();
			thistimer.Enabled = false;
			// One elapse a start(), so a timeout aborts the session once.
			thistimer.AutoReset = false;
			// Zero or negative ticks fall back to a default, so ticks=0 gives a 6000 ms timeout.
			ftptmo = (ticks <= 0) ? 6000 : ticks;
			thistimer.Elapsed += new System.Timers.ElapsedEventHandler(this.OnTimedEvent);
			BestFtp.log.LogDebug(2, "timer.init: tmo=" + ftptmo + ", fid=" + curftp.SessionId);
		}

		public void start()
		{
			thistimer = curftp.ftptimer.timer;
			// Disabling before setting Interval and enabling again restarts the countdown, so each
			// start gives a full ftptmo period.
			thistimer.Enabled = false;
			thistimer.Interval = ftptmo;
			thistimer.Enabled = true;
		}

		public void Stop()
		{
			curftp.ftptimer.timer.Enabled = false;
		}

		private void OnTimedEvent(object source, System.Timers.ElapsedEventArgs e)
		{
			curftp.timeout = true;

			try 
			{ 
				if (curftp.cmdsocket.Connected)
				{
					curftp.sendquit(curftp);
					BestFtp.log.LogError(2 ,"timeout: send quit, fid=" + curftp.SessionId);
				}
				else
				{
					// Closing also ends a connect that is still blocked.
					curftp.cmdsocket.Close();
					BestFtp.log.LogError(2 ,"timeout: disconnect cmdsocket, fid=" + curftp.SessionId);
				}
			} 
			catch 
			{
				// Failures from quit or close are only logged, so the per-session handling below
				// still runs.
				BestFtp.log.LogError(2 ,"timeout: exception, fid=" + curftp.SessionId);
			}

			if (curftp.SessionId == 1)
				MessageBox.Show("TCP/IP active ssession timed out !");
			else if (curftp.SessionId == 2)
			{
				try { BestFtp.fgti.bgsw.Close(); } catch {}
				MessageBox.Show("TCP/IP foreground profile transfer timed out !");
			}
			else
			{
				try { BestFtp.bgti.bgsw.Close(); } catch {}
				BestFtp.bgti.schedinit();
			}

			// Elapsed fires on a pool thread; the timer is left disabled until the next start().
			curftp.ftptimer.timer.Enabled = false;
		}
	}
}
