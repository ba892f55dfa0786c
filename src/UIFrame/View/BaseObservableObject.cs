/*
 * An MvvmLight ObservableObject that also implements INotifyDataErrorInfo but reports no errors:
 * HasErrors is always false, GetErrors returns null, and this class never raises ErrorsChanged.
 */
using GalaSoft.MvvmLight;
using System;
using System.Collections;
using System.ComponentModel;

namespace Common.UIFrame.View
{
    public class BaseObservableObject : ObservableObject, INotifyDataErrorInfo
    {
        protected string defaultRuleSetName;

        public bool HasErrors
        {
            get { return false; }
        }

        public IEnumerable GetErrors(string propertyName)
        {
            return null;
        }

        public event EventHandler<DataErrorsChangedEventArgs> ErrorsChanged;
    }
}
