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
        public static readonly DependencyProperty PwdCharProperty = DependencyProperty.Register("PasswordChar", typeof(string), typeof(PasswordBoxEx), new PropertyMetadata("*", OnPwdCharChanged));

        [MethodImpl(MethodImplOptions.NoInlining)]
protected override void OnTextInput(TextCompositionEventArgs e)
        {
            // Control characters (Enter, Escape) are left to the TextBox, which drops them.
            if (e.Text.Length == 0 || char.IsControl(e.Text, 0))
            {
                base.OnTextInput(e);
                return;
            }
            // Typed text goes into Password at the caret (OnPwdTextChanged masks it), the caret
            // after it.
            e.Handled = true;
            int caret = base.SelectionStart + e.Text.Length;
            this.Password = SetPwdString(e.Text);
            this.SelectionStart = caret;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
protected override void OnPreviewKeyDown(KeyEventArgs e)
        {
            // The TextBox deletes on the Backspace key itself, so it never reaches OnTextInput:
            // it removes the character of Password before the caret.
            if (e.Key == Key.Back)
            {
                e.Handled = true;
                int caret = base.SelectionStart > 0 ? base.SelectionStart - 1 : 0;
                this.Password = SetPwdString("\b");
                this.SelectionStart = caret;
            }
            base.OnPreviewKeyDown(e);
        }

         [MethodImpl(MethodImplOptions.NoInlining)]
private static void OnPwdTextChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            PasswordBoxEx passwordbox = (PasswordBoxEx)d;

            // One PasswordChar per character of Password, however Password was set. Setting Text
            // moves the caret to the end (OnTextChanged), so it is put back where it was.
            int caret = passwordbox.SelectionStart;
            passwordbox.Text = new string(passwordbox.PasswordChar[0], (passwordbox.Password ?? string.Empty).Length);
            passwordbox.SelectionStart = caret;
        }

private static void OnPwdCharChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            OnPwdTextChanged(d, e);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
private string SetPwdString(string value)
        {
            string ResultStr = this.Password ?? string.Empty;
            // Inside a character class, \b means backspace (U+0008), not a word boundary.
            if (!Regex.Match(value, "[\b]", RegexOptions.Singleline).Success)
            {
                ResultStr = ResultStr.Insert(base.SelectionStart, value);
            }
            else
            {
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
