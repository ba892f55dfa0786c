/*
 * Holds observable view-model data for module entries, with a car-specific subclass adding
 * vehicle, brand, series, part and display fields. ModuleItemEx derives from MvvmLight's
 * ObservableObject, and most setters store the new value and then call RaisePropertyChanged with
 * the property's name so bound views refresh. String fields start as empty strings and numbers as
 * 0, so a new item reads no null until a caller assigns one.
 */
using GalaSoft.MvvmLight;

namespace Common.UIFrame.Flow
{
    /// <summary>
    /// This inherits ModuleName, Desc, IsMain, ModuleId and Extra, with their notifications, from
    /// ModuleItemEx. The car fields here are additions, not overrides.
    /// </summary>
    public class ModuleItemCarInfoEx : ModuleItemEx
    {
        string carname = "";
        string cartitle = "";
        string categoryid = "";
        string categoryname = "";
        string brandid = "";
        string brandname = "";
        int yeartype = 0;
        string serie = "";
        string modeid = "";
        string modename = "";
        string serieId = "";
        string serieName = "";
        string partName = "";
        string partCode = "";
        string descEx = "";
        int viewType = 0;

        public string CarName
        {
            get { return this.carname; }
            // There is no equality check, so every assignment raises PropertyChanged even with an
            // unchanged value. Listeners may run more often than the data actually changes.
            set { this.carname = value; RaisePropertyChanged(nameof(CarName)); }

        }

        public string CarTitle
        {
            get { return this.cartitle; }
            set { this.cartitle = value; RaisePropertyChanged(nameof(CarTitle)); }
        }

        public string CategoryId
        {
            get { return this.categoryid; }
            set { this.categoryid = value; RaisePropertyChanged(nameof(CategoryId)); }

        }

        public string CategoryName
        {
            get { return this.categoryname; }
            set { this.categoryname = value; RaisePropertyChanged(nameof(CategoryName)); }

        }

        public string BrandId
        {
            get { return this.brandid; }
            set { this.brandid = value; RaisePropertyChanged(nameof(BrandId)); }

        }

        public string BrandName
        {
            get { return this.brandname; }
            set { this.brandname = value; RaisePropertyChanged(nameof(BrandName)); }

        }

        /// <summary>
        /// The names passed to RaisePropertyChanged come from nameof, so the lower-case yearType,
        /// partname and partcode are the exact names bindings must use.
        /// </summary>
        public int yearType
        {
            get { return this.yeartype; }
            set { this.yeartype = value; RaisePropertyChanged(nameof(yearType)); }

        }

        public string Serie
        {
            get { return this.serie; }
            set { this.serie = value; RaisePropertyChanged(nameof(Serie)); }

        }

        public string modeId
        {
            get { return this.modeid; }
            // The modeId and modeName setters raise no notification, so a view bound to them does
            // not refresh when they change after binding.
            set { this.modeid = value; }
        }

        public string modeName
        {
            get { return this.modename; }
            set { this.modename = value; }
        }

        public string SerieId
        {
            get { return this.serieId; }
            set { this.serieId = value; RaisePropertyChanged(nameof(SerieId)); }
        }

        public string SerieName
        {
            get { return this.serieName; }
            set { this.serieName = value; RaisePropertyChanged(nameof(SerieName)); }
        }

        public string partname
        {
            get { return this.partName; }
            set { this.partName = value; RaisePropertyChanged(nameof(partname)); }
        }

        public string partcode
        {
            get { return this.partCode; }
            set { this.partCode = value; RaisePropertyChanged(nameof(partcode)); }
        }

        /// <summary>
        /// DescEx has only a getter. Bindings can read it but not write it, and nothing in these
        /// classes raises a change notification for it.
        /// </summary>
        public string DescEx
        {
            get { return this.descEx; }
        }

        public int ViewType
        {
            get { return this.viewType; }
            set { this.viewType = value; RaisePropertyChanged(nameof(ViewType)); }
        }
    }

    /// <summary>
    /// This is the base type for module entries. ObservableObject supplies INotifyPropertyChanged
    /// and the RaisePropertyChanged used by every setter here.
    /// </summary>
    public class ModuleItemEx : ObservableObject
    {
        string modulename = "";
        string desc = "";
        bool ismain = false;
        string moduleid = "";
        string extra = "";
        public string ModuleName
        {
            get { return this.modulename; }
            set { this.modulename = value; RaisePropertyChanged(nameof(ModuleName)); }
        }

        public string Desc
        {
            get { return this.desc; }
            set { this.desc = value; RaisePropertyChanged(nameof(Desc)); }
        }

        public bool IsMain
        {
            get { return this.ismain; }
            // IsMain starts false, so an entry counts as not main until set.
            set { this.ismain = value; RaisePropertyChanged(nameof(IsMain)); }
        }

        public string ModuleId
        {
            get { return this.moduleid; }
            set { this.moduleid = value; RaisePropertyChanged(nameof(ModuleId)); }
        }

        public string Extra
        {
            get { return this.extra; }
            set { this.extra = value; RaisePropertyChanged(nameof(Extra)); }
        }

    }
}
