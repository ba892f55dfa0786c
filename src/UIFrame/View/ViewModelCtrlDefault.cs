/*
 * A lighter view model base for user controls. It holds the control, its parent window, a
 * dependency object passed to Initialize, and a description. Like BaseViewModel, it keeps an
 * initializing flag that ViewLoaded or SafeLoadOperation clears, but it runs no validation, and
 * its change handler does nothing either way. It also offers a check for whether a node has items.
 */
namespace Common.UIFrame.View
{
    using GalaSoft.MvvmLight;
    using System;
    using System.Linq;
    using System.Windows;
    using System.Windows.Controls;
    using Common.Model;

    public abstract class ViewModelCtrlDefault : ViewModelBase
    {


        string _title = "";

        string _descript = "";

        /// <summary>
        /// Starts true and is cleared by ViewLoaded or SafeLoadOperation. Within this class, only
        /// the change handler reads it.
        /// </summary>
        bool _isInitializing = true;

        protected bool IsIntializing
        {
            get { return _isInitializing; }
            set { _isInitializing = value; }
        }

        UserControl _userControl = null;

        /// <summary>
        /// ViewModelBase实例对应的窗体句柄
        /// </summary>
        public UserControl UserControl
        {
            get
            {
                return _userControl;
            }
            set
            {
                _userControl = value;
            }
        }


        /// <summary>
        /// 父容器
        /// </summary>
        private Window _parentWin = null;

        public Window ParentWin
        {
            get
            {
                return _parentWin;
            }
            set
            {
                _parentWin = value;
            }
        }



        public ViewModelCtrlDefault()
        {
            this.PropertyChanged += BaseViewMode_PropertyChanged;
        }

        DependencyObject _current;
        protected DependencyObject Current
        {
            get { return _current; }
            // The setter is private, so within this class only Initialize sets it.
            private set { _current = value; }
        }


        public string Descript
        {
            get
            {
                return _descript;
            }
            set
            {
                _descript = value;
            }
        }





        public virtual void Initialize(DependencyObject current)
        {
            this.Current = current;
        }

        public virtual void ViewLoaded()
        {
            IsIntializing = false;
        }
        public virtual void ViewUnLoaded()
        {
        }

        /// <summary>
        /// Returns early while initializing and otherwise also does nothing. Being private, it
        /// cannot be extended by subclasses.
        /// </summary>
        private void BaseViewMode_PropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            if (IsIntializing) return;
        }

        protected void SafeLoadOperation(Action action)
        {
            // The flag is cleared before the action runs, so the action sees the model as loaded.
            if (IsIntializing == true)
                IsIntializing = false;
            if (action != null)
                action();
        }

        /// <summary>
        /// Empty here, unlike in BaseViewModel, so no notification is raised unless a subclass
        /// overrides it.
        /// </summary>
        protected virtual void PropertyChangedEx(string propertyName)
        { }

        public bool IsItemHasValue(Node node)
        {
            // Returns false for a null or empty Item. Count() walks the whole sequence to decide.
            if (node.Item == null || node.Item.Count() == 0)
                return false;
            else
                return true;
        }
    }
}
