using System;
using System.Collections.Generic;

namespace Common.Cache.Interface
{
    /// <summary>
    /// 缓存组件，由 CacheComponentFactory 定时更新
    /// </summary>
    public interface ICacheComponent
    {
        /// <summary>
        /// 最后更新时间
        /// </summary>
        DateTime LastDT { get; }

        /// <summary>
        /// 更新间隔（秒）
        /// </summary>
        int UpdateSecondTime { get; }

        /// <summary>
        /// 更新缓存
        /// </summary>
        void UpdateCache();
    }

    /// <summary>
    /// 缓存
    /// </summary>
    public interface ICache
    {
    }

    /// <summary>
    /// 基础信息缓存
    /// </summary>
    public interface IBaseInfoCache
    {
        Dictionary<string, Dictionary<string, string>> DicSet { get; }

        void LoadDataIfNull(string companyId = null);
    }
}
