using System.Collections.Generic;
using System.Windows.Forms;

namespace MidiPlayer {
    /// <summary>
    /// Items form a tree through Parent and Children. Name must be unique, while Text is only for
    /// display. HasChildren can be true while Children yields nothing, so callers must handle an
    /// empty sequence.
    /// </summary>
    public interface ITreeSelectionItem {
        /// <summary>
        /// The unique name (usually the path)
        /// </summary>
        string Name { get; }

        /// <summary>
        /// The friendly name (usually only the name of a file)
        /// </summary>
        string Text { get; }

        /// <summary>
        /// A reference to the parent, whether it's supposed to contain or nto is dependent on the definition.
        /// </summary>
        ITreeSelectionItem Parent { get; }

        /// <summary>
        /// Returns true if it contains children.
        /// Note: A node with children can still contain no children, but it's a sign that it should not exist in the tree.
        /// </summary>
        bool HasChildren { get; }

        /// <summary>
        /// When HasChildren is set to true;
        /// </summary>
        IEnumerable<ITreeSelectionItem> Children { get; }

        /// <summary>
        /// Specifies the string that has to be copied to the clipboard with Ctrl C or in the context menu.
        /// </summary>
        string ClipboardString { get; }

        /// <summary>
        /// Called when constructing the node, set the properties of the treenode that has to be displayed by the item.
        /// </summary>
        /// <returns></returns>
        TreeNode CreateNode();
    }
}
