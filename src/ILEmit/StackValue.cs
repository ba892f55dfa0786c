namespace ILEmit
{
    /// <summary>
    /// A value on the evaluation stack.
    /// </summary>
    public abstract class StackValue : BoxedValue
    {
        /// <summary>
        /// A stack value is already on the stack, so it is its own stack holder.
        /// </summary>
        public override StackValue ToStack()
        {
            return this;
        }
    }
}
