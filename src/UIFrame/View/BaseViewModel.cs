#region << 文 件 说 明 >>

/*----------------------------------------------------------------
// 文件名称：BaseViewModel
// 功能描述：基础实体类
// 创建时间：2020-11-21
//----------------------------------------------------------------*/

#endregion

using Common.ApiCore;
using Common.UIFrame.Rule;
using LangRD.Language;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Linq.Expressions;
using System.Windows.Input;

namespace Common.UIFrame.View
{
    using GalaSoft.MvvmLight;
    using System;
    using System.Windows;

    /// <summary>
    /// A view model base that keeps named sets of validation rules and reports their failures
    /// through INotifyDataErrorInfo. Rules are added with RuleFor and grouped with RuleSet. They
    /// run either on each property change once initialization ends, or for a whole set through
    /// Validate. For each property, the first failing rule supplies its one error message.
    /// </summary>
    public class BaseViewModel : ViewModelBase, INotifyDataErrorInfo, IViewViewModel, IPageDefinition, IValidationTrigger
    {
        /// <summary>
        /// Rules added by RuleFor outside RuleSet go under this set name. RuleSet swaps this name
        /// only while its action runs.
        /// </summary>
        protected string defaultRuleSetName = "";

        /// <summary>
        /// Maps a rule set name to its rules in the order they were added. One property may have
        /// several rules in a set and may appear in several sets.
        /// </summary>
        private Dictionary<string, List<IValidationRule>> ruleSetDict = new Dictionary<string, List<IValidationRule>>();

        // 验证错误字典核心成员
        private Dictionary<string, string> validataionErrorDict = new Dictionary<string, string>();

        /// <summary>
        /// While true, property changes are not checked. It starts true and is cleared by
        /// ViewLoaded, by SafeLoadOperation, or by a FlowType notification while FlowType is None.
        /// </summary>
        [NonSerialized]
        private bool _isInitializing = true;

        public BaseViewModel()
        {
            // Subscribing to its own event lets every raised change, including those from
            // PropertyChangedEx, run that property's rules.
            PropertyChanged += BaseViewMode_PropertyChanged;
        }

        protected bool IsIntializing
        {
            get { return _isInitializing; }
            set { _isInitializing = value; }
        }

        [System.NonSerialized]
        private Flow.FlowType _flowType = Flow.FlowType.None;

        /// <summary>
        /// 用于判断页面现在的操做状态,目前基本上所有的页面（列表除外）都有用到这个
        /// </summary>
        public Flow.FlowType FlowType
        {
            get
            {
                return _flowType;
            }
            set
            {
                _flowType = value;
            }
        }

        [System.NonSerialized]
        private string _subFlowType;

        public string SubFlowType
        {
            get { return _subFlowType; }
            set { _subFlowType = value; }
        }

        [System.NonSerialized]
        private bool isBusy;

        /// <summary>
        /// 用于判断列表页面是否数据处于加载状态
        /// </summary>
        public bool IsBusy
        {
            get
            {
                return isBusy;
            }
            set
            {
                isBusy = value;
            }
        }

        [System.NonSerialized]
        private string title;

        public string Title
        {
            get
            {
                return title;
            }
            set
            {
                // The title is stored first so that TitleChange overrides see the new value. No
                // PropertyChanged is raised here.
                title = value;
                TitleChange();
            }
        }

        [System.NonSerialized]
        private int _currentPageSize = 25;

        /// <summary>
        /// 每页25条
        /// </summary>
        public int CurrentPageSize
        {
            get
            {
                return _currentPageSize;
            }
            set
            {
                _currentPageSize = value;
            }
        }

        [System.NonSerialized]
        private int _totalPageCount = 0;

        /// <summary>
        /// 分页，总页数
        /// </summary>
        public int TotalPageCount
        {
            get
            {
                return _totalPageCount;
            }
            set
            {
                _totalPageCount = value;
            }
        }

        [System.NonSerialized]
        private bool _isNoDate = false;    // 为true,表示有数据,为false,表示没有数据

        /// <summary>
        /// 返回双类型数据，表示有无数据
        /// </summary>
        public bool IsNoData
        {
            get
            {
                return _isNoDate;
            }
            set
            {
                _isNoDate = value;
            }
        }

        [System.NonSerialized]
        private System.Windows.Window _win = null;

        /// <summary>
        /// 绑定窗体页面句柄,框架底层会自动赋值，不用做任操做
        /// </summary>
        public System.Windows.Window Window
        {
            get
            {
                return _win;
            }
            set
            {
                _win = value;
            }
        }

        [NonSerialized]
        private Action _closePopupWinAction = null;

        /// <summary>
        /// 页面关闭时触发的事件,这是一个自动注入的委托。
        /// 1.如果在viewmodel里面做了手动执行，就会导致这个委托丢失，就不会执行后面的页面刷新操做
        /// 2.如果在servicebase层任何继承自ipopupwin接口的viewmodel，必须调用this.closepopupwinaction?.invoke()
        /// </summary>
        public Action ClosePopupWinAction
        {
            get
            {
                return _closePopupWinAction;
            }
            set
            {
                _closePopupWinAction = value;
            }
        }

        [NonSerialized]
        private ICommand currentPageCommand;

        /// <summary>
        /// 分页请求服务器数据时,触发的委托
        /// </summary>
        public virtual ICommand CourrentPageCommand
        {
            get
            {
                // The command is created on first read and cached, so every binding gets the same
                // instance. Its page number goes to OnCourrentPageAction, which subclasses
                // override.
                if (currentPageCommand == null)
                {
                    currentPageCommand = RelayCommand<int>.Create(OnCourrentPageAction);
                }
                return currentPageCommand;
            }
        }

        /// <summary>
        /// 分页请求服务器数据时,触发的委托
        /// </summary>
        /// <param name="currentPage"></param>
        protected virtual void OnCourrentPageAction(int currentPage)
        {

        }

        /// <summary>
        /// 界面加载完成后触发的事件，写入数据的初始化
        /// </summary>
        public virtual void ViewLoaded()
        {
            // Hands this model's paging handler to a framework-wide setting. As a result, the view
            // model loaded most recently is the one that setting calls.
            UIFrame.UIFrameCore.ControlFreamSetting.GridViewHeaderFilter.Action = OnCourrentPageAction;
            // From here on, a changed property is checked against its rules.
            IsIntializing = false;
        }

        /// <summary>
        /// 界面关闭时触发的事件，主动引发lost focus
        /// </summary>
        public virtual void ViewUnLoaded()
        { }

        private void BaseViewMode_PropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            // FlowType None turns checking on, and any other flow type turns it off. The FlowType
            // setter raises nothing itself, so this runs only when a "FlowType" notification is
            // raised some other way, such as through PropertyChangedEx.
            if (e.PropertyName == "FlowType")
            {
                if (FlowType == Flow.FlowType.None)
                    IsIntializing = false;
                else
                    IsIntializing = true;
            }

            if (IsIntializing) return;

            // The changed property is checked in each rule set that has rules for it, until one
            // fails.
            foreach (string ruleSetName in ruleSetDict.Where(p => p.Value.Any(r => r.PropertyName == e.PropertyName)).Select(p => p.Key).ToList())
            {
                // Stopping at the first failure keeps its message, because a later set that passes
                // would clear the property's single entry in the error dictionary. Example: sets
                // "Add" and "Edit" both have rules for Name; if "Add" fails, "Edit" is not run and
                // Name keeps the "Add" message.
                if (!Check(ruleSetName, e.PropertyName))
                    break;
            }
        }

        public virtual void SetValidtionRule()
        { }

        /// <summary>
        /// 数据重新设置前必须先清除规则,可以用于重新设置验证规则
        /// </summary>
        public void ValidionRuleClear()
        {
            // Only the rule sets are replaced. Messages already recorded and HasErrors stay until
            // that property is checked again under rules added later.
            ruleSetDict = new Dictionary<string, List<IValidationRule>>();
        }

        /// <summary>
        /// 页面操做里面的方法加上这个方法，防止IsInitializing变量没有被清除，导致部分验证失效
        /// 假设接口里没有回调或者回调没有执行ViewLoaded方法，就可能发生视图看似初始化了，但是底层没真正执行
        /// SetValid方法，整个页面数据验证的时候没验证出来问题
        /// </summary>
        /// <param name="action"></param>
        protected void SafeLoadOperation(Action action)
        {
            // Clearing the flag before the action runs means property changes made inside the
            // action are checked against their rules.
            if (IsIntializing == true)
                IsIntializing = false;
            if (action != null)
                action();
        }

        /// <summary>
        /// CustomProperty,内部触发通知PropertyChanged，供外围调用，通知VM层某值改变
        /// </summary>
        /// <param name="name"></param>
        protected virtual void PropertyChangedEx(string name)
        {
            // Subscribers include this model's own handler, so this can check the property's rules.
            PropertyChangedHandler?.Invoke(this, new PropertyChangedEventArgs(name));
        }

        protected virtual void TitleChange()
        { }

        public Flow.FlowType flowType { get; set; }

        protected bool IsUserIntialized { get; set; }

        public event EventHandler<DataErrorsChangedEventArgs> ErrorsChanged;

        public bool HasErrors { get; set; }

        /// <summary>
        /// Returns a new list on each call holding at most one message. The list is empty for a
        /// null or unrecorded property name.
        /// </summary>
        public IEnumerable GetErrors(string propertyName)
        {
            return GetError(propertyName);
        }

        /// <summary>
        /// 按规则集验证全部属性
        /// </summary>
        /// <param name="ruleSetName"></param>
        public bool Validate(string ruleSetName)
        {
            // The collected messages are dropped, but per-property errors and ErrorsChanged are
            // still updated.
            Dictionary<string, string> errorsDict = new Dictionary<string, string>();
            return Validate(ruleSetName, ref errorsDict);
        }

        /// <summary>
        /// 按规则集验证全部属性，并返回错误信息
        /// </summary>
        /// <param name="ruleSetName"></param>
        /// <param name="errorsDict"></param>
        public bool Validate(string ruleSetName, ref Dictionary<string, string> errorsDict)
        {
            // A null dictionary is replaced so the caller always gets one back. Entries already in
            // a passed-in dictionary are kept or overwritten, never removed.
            if (errorsDict == null)
                errorsDict = new Dictionary<string, string>();
            // A null or unknown set name passes and leaves recorded errors untouched.
            if (ruleSetName == null || !ruleSetDict.ContainsKey(ruleSetName))
                return true;

            bool result = true;
            // Each property is checked once even if it has several rules. Example: a set with two
            // Name rules and one Age rule checks Name, then Age. If Name's second rule fails,
            // errorsDict["Name"] gets its message and the result is false.
            foreach (string name in ruleSetDict[ruleSetName].Select(p => p.PropertyName).Distinct().ToList())
            {
                string errorMessage = string.Empty;
                if (!Check(ruleSetName, name, ref errorMessage))
                {
                    errorsDict[name] = errorMessage;
                    result = false;
                }
                // Runs for passing properties too, with an empty message, which removes any
                // earlier error they had.
                AddOrUpdateError(name, errorMessage);
            }
            return result;
        }

        /// <summary>
        /// 在指定规则集下设置验证规则
        /// </summary>
        /// <param name="ruleSetName"></param>
        /// <param name="actions"></param>
        public void RuleSet(string ruleSetName, Action actions)
        {
            // Swaps the default set so that every RuleFor inside actions lands in ruleSetName,
            // then restores the previous name. This lets RuleSet calls nest.
            string oldRuleSetName = defaultRuleSetName;
            defaultRuleSetName = ruleSetName;
            if (actions != null)
                actions();
            defaultRuleSetName = oldRuleSetName;
        }

        public IVatlidationRuleOption RuleFor<TProperty>(Expression<Func<TProperty>> propertyName)
        {
            return RuleFor(defaultRuleSetName, propertyName);
        }

        private List<string> GetError(string peropertyName)
        {
            List<string> errors = new List<string>();
            string error;
            if (peropertyName != null && validataionErrorDict.TryGetValue(peropertyName, out error) && !string.IsNullOrEmpty(error))
                errors.Add(error);
            return errors;
        }

        private bool Check(string ruleSetName, string propertyName)
        {
            // Starting with an empty message means a passing check removes the property's recorded
            // error.
            string errorMessage = string.Empty;
            bool result = Check(ruleSetName, propertyName, ref errorMessage);
            AddOrUpdateError(propertyName, errorMessage);
            return result;
        }

        private bool Check(string ruleSetName, string propertyName, ref string errorMessage)
        {
            List<IValidationRule> rules;
            // A missing set counts as passing.
            if (ruleSetName == null || !ruleSetDict.TryGetValue(ruleSetName, out rules))
                return true;

            // Rules run in the order they were added, and the first one that fails decides. If all
            // pass, errorMessage is left as the caller set it.
            foreach (IValidationRule rule in rules.Where(a => a.PropertyName == propertyName))
            {
                if (!rule.Validate())
                {
                    errorMessage = rule.ErrorMessage;
                    return false;
                }
            }
            return true;
        }

        private void AddOrUpdateError(string propertyName, string error)
        {
            if (propertyName == null)
                return;
            // An empty message removes the entry, so a property that passed and one never checked
            // look the same.
            if (string.IsNullOrEmpty(error))
                validataionErrorDict.Remove(propertyName);
            else
                validataionErrorDict[propertyName] = error;
            // HasErrors reflects every property, not just this one. ErrorsChanged is raised on
            // every call, even when the entry did not change.
            HasErrors = validataionErrorDict.Count > 0;
            if (ErrorsChanged != null)
                ErrorsChanged(this, new DataErrorsChangedEventArgs(propertyName));
        }

        private IVatlidationRuleOption RuleFor<TProperty>(string ruleSetName, Expression<Func<TProperty>> propertyName)
        {
            // Only a member-access body yields a name: () => Name gives "Name". Any other body
            // gives an empty name, which a change notification for a named property never matches.
            MemberExpression memberExpression = propertyName.Body as MemberExpression;
            string name = memberExpression == null ? string.Empty : memberExpression.Member.Name;
            ValidationRule<TProperty> validationRule = new ValidationRule<TProperty>(name, propertyName.Compile());
            AddRuleSet(ruleSetName, validationRule);
            return validationRule;
        }

        private void AddRuleSet(string ruleSetName, IValidationRule validationRule)
        {
            // A null set name is stored under the empty string. Check and Validate treat null as
            // an unknown set, so such rules are reached only through that empty key.
            string key = ruleSetName ?? string.Empty;
            List<IValidationRule> rules;
            if (!ruleSetDict.TryGetValue(key, out rules))
            {
                rules = new List<IValidationRule>();
                ruleSetDict.Add(key, rules);
            }
            rules.Add(validationRule);
        }
    }
}
