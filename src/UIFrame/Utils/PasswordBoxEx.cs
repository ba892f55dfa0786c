using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Diagnostics.CodeAnalysis;
using System.Resources;
using System.Text.RegularExpressions;
using System.Runtime.CompilerServices;


namespace Common.UIFrame.Utils
{
    public class PasswordBoxEx : TextBox
    {
        /// <summary>
        /// The registered names must stay equal to the Password and PasswordChar wrapper names, or
        /// XAML bindings will not reach them.
        /// </summary>
        public static readonly DependencyProperty PwdTextProperty = DependencyProperty.Register( "Password", typeof(string), typeof(PasswordBoxEx), new PropertyMetadata(OnPwdTextChanged));
        public static readonly DependencyProperty PwdCharProperty = DependencyProperty.Register("PasswordChar", typeof(string), typeof(PasswordBoxEx), new PropertyMetadata(OnPwdCharChanged));

        private bool ChangeToPwd = false;

        [MethodImpl(MethodImplOptions.NoInlining)]
protected override void OnTextInput(TextCompositionEventArgs e)
        {
            // The flag is set before the base call so OnPwdTextChanged knows the change came from
            // typing; that handler clears it.
            this.ChangeToPwd = true;
            base.OnTextInput(e);

            if (this.Text.Length > 0)
            {
                // After the base call, Text holds the typed character, so this branch runs for any
                // non-empty input and stops further routing.
                e.Handled = true;

                this.Text = SetPwdString(e.Text);
                this.SelectionStart = base.Text.Length;
            }
        }

         [MethodImpl(MethodImplOptions.NoInlining)]
private static void OnPwdTextChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            PasswordBoxEx passwordbox = (PasswordBoxEx)d;

            if (passwordbox.ChangeToPwd == true)
            {
                passwordbox.ChangeToPwd = false;
                passwordbox.Text = e.NewValue.ToString();
            }
        }

private static void OnPwdCharChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
private string SetPwdString(string value)
        {
            string ResultStr = this.Password;
            // Inside a character class, \b means backspace (U+0008), not a word boundary.
            if (!Regex.Match(value, "[\b]", RegexOptions.Singleline).Success)
            {
                // Password must be non-null here, since Insert and Remove are called on it.
                ResultStr = ResultStr.Insert(base.SelectionStart, value);
            }
            else
            {
                this.ChangeToPwd = false;
                // A backspace with the caret at position 0 removes nothing.
                if(base.SelectionStart > 0)
                    ResultStr = ResultStr.Remove(base.SelectionStart - 1, 1);
            }

            return ResultStr;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
protected override void OnTextChanged(TextChangedEventArgs e)
        {
            // Quite Import . Let SelectionStart Text.Length
            base.SelectionStart = base.Text.Length;
            base.OnTextChanged(e);
        }

        public string Password
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
get{ return (string)GetValue(PwdTextProperty); }
            [MethodImpl(MethodImplOptions.NoInlining)]
set{ SetValue(PwdTextProperty, value); }
        }

        public string PasswordChar
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
get { return (string)GetValue(PwdCharProperty); }
            [MethodImpl(MethodImplOptions.NoInlining)]
set { SetValue(PwdCharProperty, value); }
        }

    }
}
