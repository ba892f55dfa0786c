/*
 * Keeps one process-wide set of named cache components and refreshes them on a timer. GetCache
 * adds or returns a component by name in a concurrent dictionary. StartUpdateCacheTimer starts a
 * thread-pool timer, and on each tick it walks a snapshot of that dictionary and calls UpdateCache
 * on any component whose LastDT is older than its UpdateSecondTime. Components added before or
 * after the timer starts are picked up on the next tick.
 */
using System;
using System.Linq;
using System.Collections.Concurrent;
using System.Threading;
using Common.Cache.Interface;

namespace Common.Cache
{
    /// <summary>
    /// CacheComponent工厂
    /// 用于实例化和更新缓存组件，缓存更新时间为：1000ms
    /// </summary>
    public class CacheComponentFactory
    {
        private Timer timer;
        private ConcurrentDictionary<string, ICacheComponent> cacheComponentDict = new ConcurrentDictionary<string, ICacheComponent>();
        private static CacheComponentFactory cacheComponentFactory;
        public static CacheComponentFactory Instance
        {
            get
            {
                if (cacheComponentFactory == null)
                {
                    // Only the first factory stored is kept when two threads get here at once.
                    Interlocked.CompareExchange(ref cacheComponentFactory, new CacheComponentFactory(), null);
                }

                return cacheComponentFactory;
            }
        }

        private CacheComponentFactory()
        {
          
        }
        /// <summary>
        /// 缓存的名称
        /// </summary>
        /// <typeparam name="T">要求必须是ICache</typeparam>
        /// <param name="cacheName"></param>
        /// <returns></returns>
        public T GetCache<T>(string cacheName)
           where T : class, ICache
        {
            // The value argument is evaluated on every call, even when cacheName already exists.
            // GetOrAdd keeps and returns the first stored entry, and the as T cast yields null if
            // that entry isn't a T.
            return cacheComponentDict.GetOrAdd(cacheName, typeof(T).CreateInstance() as ICacheComponent) as T;
        }

        /// <summary>
        /// 启动缓存更新定时器
        /// </summary>
        public void StartUpdateCacheTimer()
        {
            if (timer == null)
            {
                timer = new Timer(UpdateCacheCallBack);
            }

            // First tick after 1000 ms, then every 1000 ms. Calling again restarts the schedule
            // without creating a second timer.
            timer.Change(1000, 1000);
        }

        /// <summary>
        /// 更新缓存定时器回调执行
        /// </summary>
        /// <param name="state"></param>
        private void UpdateCacheCallBack(object state)
        {
            // Iterates a snapshot, so components added during a tick are checked on the next one.
            foreach (var pair in cacheComponentDict.ToArray())
            {
                var cache = pair.Value;
                // 判断缓存是否已经是需要更新状态
                if ((DateTime.Now - cache.LastDT).TotalSeconds > cache.UpdateSecondTime)
                {
                    // Example: LastDT 5 s ago with UpdateSecondTime 3 triggers an update. The test
                    // is strict, so exactly 3 s does not.
                    pair.Value.UpdateCache();
                }
            }
        }
    }
}
