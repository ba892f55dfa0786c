using System.Collections.Generic;

namespace Common.Model
{
    /// <summary>
    /// A tree node; Item holds its child nodes.
    /// </summary>
    public class Node
    {
        public IEnumerable<Node> Item { get; set; }
    }
}
