using Common.Cache.Interface;
using Common.Cache.Model;
using System;
using System.Collections.Generic;
using System.ComponentModel.Composition;
using System.Linq;
using System.Management;

namespace Common.Cache
{
    /// <summary>
    /// 基于内存的缓存
    /// </summary>
    [Export("BaseInfoCache",typeof(ICacheComponent))]
    public class BaseInfoCache : ICacheComponent, IBaseInfoCache, ICache
    {
        static BaseInfoCache()
        {
            // The instance constructor runs LoadData here, so the first access to this type
            // queries the database.
            baseInfoCache = new BaseInfoCache();
            baseInfoCache.DicSet = new Dictionary<string, Dictionary<string, string>>();

        }

        private BaseInfoCache()
        {
            this.LoadData();
           
        }

        public static BaseInfoCache Instance
        {
            get
            {
                return baseInfoCache;
            }
        }

        static readonly BaseInfoCache baseInfoCache;

        private Dictionary<string, Dictionary<string, string>> dicset = new Dictionary<string, Dictionary<string, string>>();

        public Dictionary<string, Dictionary<string, string>> DicSet
        {
            get
            {
                return dicset;
            }
            set
            {
                dicset = value;
            }
        }

        BaseInfo _baseinfo;

        /// <summary>
        /// 最后加载时间
        /// </summary>
        public DateTime LastDT { get; private set; }

        /// <summary>
        /// 更新间隔（秒）
        /// </summary>
        public int UpdateSecondTime { get; set; } = 60;

        /// <summary>
        /// 重新加载数据
        /// </summary>
        public void UpdateCache()
        {
            this.LoadData();
        }

        /// <summary>
        /// 获取磁盘ID
        /// </summary>
        /// <returns>磁盘ID</returns>
        public string GetDiskId()
        {
            // Uses the first disk WMI enumerates. It returns null when there is none or when that
            // disk reports no serial.
            ManagementClass disks = new ManagementClass("Win32_DiskDrive");
            foreach (ManagementObject disk in disks.GetInstances())
            {
                return disk["SerialNumber"]?.ToString().Trim();
            };
            return null;
        }

        /// <summary>
        /// 加载数据
        /// </summary>
        public void LoadData()
        {
            // Doubling single quotes keeps the serial inside the SQL string literal. A null disk
            // id compares against an empty string.
            _baseinfo = Env.SQLiteWrapper.First<BaseInfo>($"select * from t_b_baseinfo where diakserial = '{this.GetDiskId()?.Replace("'", "''")}'");
            this.LastDT = DateTime.Now;
        }
        /// <summary>
        /// 加载数据
        /// </summary>
        public void LoadDataIfNull(string companyId=null)
        {
            if (_baseinfo == null)
            {
                this.LoadData();
            };
            // Without a row for this machine there is nothing to build an entry from.
            if (_baseinfo == null)
            {
                return;
            };
            if (companyId==null)
            {
                // Without an explicit companyId, the company of the row loaded for this machine is
                // used.
                companyId = _baseinfo.CompanyId.ToString();
            };
            if(DicSet==null)
            {
                return;

            };

            // An existing entry is kept as is and never rebuilt.
            if(DicSet.TryGetValue(companyId,out var dic))
            {
                return;

            }  
            
            // The entry is built from this machine's loaded row, so only its own company gets one.
            if (companyId != _baseinfo.CompanyId.ToString())
            {
                return;
            };
            this.DicSet.Add(companyId, Env.CacheBasicMethod.BasicToDictionary(this._baseinfo.CurrentLoan, this._baseinfo.OriginalLoanAmount, this._baseinfo.LoanPeriod));
        }
    }
}
