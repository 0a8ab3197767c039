/*
 * Kills every local process named SyncMaster, waiting for each to exit before the next.
 */
using System.Diagnostics;

namespace ConsoleApplication1
{
    class Program
    {
        static void Main(string[] args)
        {
            string name = "SyncMaster";
            // Matches names without extension; if none run, the array is empty and nothing
            // happens.
            Process[] processes = Process.GetProcessesByName(name);
            foreach (Process proc in processes)
            {
                proc.Kill();
                proc.WaitForExit();
            }
        }
    }
}
