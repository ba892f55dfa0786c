/*
 * An exception that carries an EnumCode alongside the usual message, so callers can branch on the
 * code; Code is virtual, so a subclass can supply its own.
 */
using System;
using Common.Model;

namespace Common.CodeException
{
    public class CodeException : System.Exception,ICodeException
    {
        private EnumCode _code;

        virtual public EnumCode Code
        {
            get
            {
                return this._code;
            }
            set
            {
                this._code = value;
            }
        }

        public CodeException(EnumCode code) : base()
        {
            this.Code = code;
        }

        /// <summary>
        /// Code is never assigned here, so it keeps the default EnumCode value.
        /// </summary>
        public CodeException(string message) : base(message)
        {

        }

        public CodeException(EnumCode code, string message) : base(message)
        {
            this.Code = code;
        }

        /// <summary>
        /// The message is read from exception before the base call runs, so a null exception throws
        /// NullReferenceException.
        /// </summary>
        public CodeException(EnumCode code, System.Exception exception) : base(exception.Message, exception)
        {
            this.Code = code;
        }

        public CodeException(IResult result) : base()
        {
            this.Code = result.Code;
        }
    }
}
