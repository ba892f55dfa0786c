/*
 * Runs a countdown on a thread-pool task and returns at once, calling action with the remaining
 * seconds before each sleep.
 */
using System;
using System.Threading.Tasks;

namespace Common.Feature
{
    /// <summary>
    /// 线程帮助
    /// </summary>
    public static class ThreadHelper
    {
        /// <summary>
        /// 倒计时
        /// </summary>
        /// <param name="action">倒计时委托</param>
        /// <param name="total">总时间</param>
        /// <param name="interval">间隔时间</param>
        public static void Countdown(Action<double> action, double total = 6000, double interval = 1000)
        {
            _ = Task.Factory.StartNew(() =>
            {
                // With the defaults, action gets 6, 5, 4, 3, 2 and 1; it is never called with 0.
                while (total > 0)
                {
                    action((total / 1000));
                    System.Threading.Thread.Sleep((int)interval);
                    total -= interval;

                };
                return Task.CompletedTask;
            });
        }
    }
}
