using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Windows.Forms;
using System.Drawing;

namespace MidiPlayer.Forms.Controls {
    /// <summary>
    /// Tree of ITreeSelectionItem with a column of buttons beside it. Children load only when a
    /// node is first expanded. Nodes and items are matched by Name, so names must be unique among
    /// all loaded items.
    /// </summary>
    public class TreeSelectionPanel : UserControl {
        private readonly AnchorStyles ButtonAnchor;
        private readonly Size ButtonSize;

        /// <summary>
        /// Should only be used whilst initializing, don't care about threads :P
        /// </summary>
        private Point NextButtonLocation;

        /// <summary>
        /// A list of all added buttons, as a reference only.
        /// </summary>
        public IList<Button> ButtonCollection => Buttons.AsReadOnly();
        private readonly List<Button> Buttons = new List<Button>();
        private readonly ToolTip ButtonToolTip = new ToolTip();

        /// <summary>
        /// A placeholder child that makes a node show its expand mark before its children are
        /// loaded. BeforeExpand replaces it with the real children.
        /// </summary>
        const string FAKE_NODE_NAME = "/!\\ LoadItems /!\\";
        /// <summary>
        /// Marks a loaded node that has no children. BeforeExpand cancels expansion when this is
        /// the first child.
        /// </summary>
        const string EMPTY_NODE_NAME = "/!\\ NoItems /!\\";

        static TreeNode CreateLazyLoadNode() =>
            new TreeNode() {
                Name = FAKE_NODE_NAME
            };

        static TreeNode CreateEmptyNode() =>
            new TreeNode() {
                Name = EMPTY_NODE_NAME
            };

        private readonly List<ITreeSelectionItem> AllItems = new List<ITreeSelectionItem>();
        public ITreeSelectionItem SelectedItem { get; private set; }

        TreeNode CreateNode(ITreeSelectionItem item) {
            var node = item.CreateNode();

            // Name is the key used to find the item again in AllItems, so it always overrides
            // whatever the item set.
            node.Name = item.Name;
            if(string.IsNullOrEmpty(node.Text))
                node.Text = item.Text;

            var contextItems = new List<MenuItem>();
            var copyPath = new MenuItem("Copy Path");
            copyPath.Click += (s, e) => {
                if(!string.IsNullOrEmpty(item.ClipboardString))
                    Clipboard.SetText(item.ClipboardString);
            };
            contextItems.Add(copyPath);
            // Refresh asks the item for its children again and replaces the ones loaded before.
            if(item.HasChildren) {
                var reload = new MenuItem("Refresh");
                reload.Click += (s, e) => ReloadNode(node);
                contextItems.Add(reload);
            }

            node.ContextMenu = new ContextMenu(contextItems.ToArray());

            // The placeholder is added only when the item supplied no child nodes of its own.
            if(item.HasChildren && node.Nodes.Count < 1) {
                node.Nodes.Add(CreateLazyLoadNode());
            }

            return node;
        }

        public Func<IEnumerable<ITreeSelectionItem>> GetRootItems { get; set; }

        /// <summary>
        /// Generates a new panel.
        /// </summary>
        /// <param name="rootItemSource">The source that is to be used when refreshing the tree.</param>
        public TreeSelectionPanel(Func<IEnumerable<ITreeSelectionItem>> rootItemSource) {
            GetRootItems = rootItemSource;
            InitializeComponent();
            // Read the template's layout before it is removed, so added buttons line up where the
            // designer put it.
            ButtonAnchor = PlaceholderButton.Anchor;
            ButtonSize = PlaceholderButton.Size;
            NextButtonLocation = PlaceholderButton.Location;
            // This button is only needed by the designer as a template for the added buttons.
            Controls.Remove(PlaceholderButton);
            // Runs after InitializeComponent because Refresh needs TreeSelection to exist.
            Refresh();
        }

        public override void Refresh() {// Clear out resources.
            AllItems.Clear();
            // Fill resources.
            if(GetRootItems != null) {
                // With no source the list stays empty, and the tree is disabled below.
                AllItems.AddRange(GetRootItems());
            }

            // Update the ui.
            TreeSelection.BeginUpdate();
            // Nodes are rebuilt from scratch, so expanded and loaded state is lost on every
            // Refresh.
            TreeSelection.Nodes.Clear();
            AllItems.ForEach(i => TreeSelection.Nodes.Add(CreateNode(i)));
            TreeSelection.EndUpdate();

            // Disable the selector if there is no valid data.
            TreeSelection.Enabled = TreeSelection.Nodes.Count > 0;

            // The actual refreshing the form.
            base.Refresh();
        }

        /// <summary>
        /// Appends a button to the button container.
        /// </summary>
        /// <param name="name">A unique name that will be used to identify this button.</param>
        /// <param name="title">The tooltip text</param>
        /// <param name="image">The clip art that will be put in the frame.</param>
        /// <param name="onClick">The functionality that will be ran once the button is pressed.</param>
        /// <param name="isMain">Defines wether or not this is the leading button (it also doubles as the double-click event</param>
        public void AddButton(string name, string title, Image image, Action<TreeSelectionPanel> onClick, bool isMain = false) {
            // The first button always becomes main, even when isMain is false. A later button with
            // isMain true takes over.
            if(Buttons.Count < 1)
                isMain = true;

            var button = new Button {
                Name = name,
                Image = image,
                Anchor = ButtonAnchor,
                Size = ButtonSize,
                Location = NextButtonLocation
            };

            button.Click += (s, e) => onClick(this);

            button.MouseEnter += (s, e) => ButtonToolTip.Show(title, button);
            button.MouseLeave += (s, e) => ButtonToolTip.Hide(button);

            // Buttons stack downward one ButtonSize.Height apart. With the 30x30 template at Y=3
            // they sit at Y=3, 33, 63 and so on.
            NextButtonLocation = new Point(NextButtonLocation.X, NextButtonLocation.Y + ButtonSize.Height);

            if(isMain)
                MainButton = button;

            Buttons.Add(button);
            Controls.Add(button);
        }

        private void TreeSelection_BeforeExpand(object sender, TreeViewCancelEventArgs e) {
            // After a reload, FirstNode is a real child or the empty marker. The second check then
            // stops an empty folder from expanding.
            if(e.Node.FirstNode.Name == FAKE_NODE_NAME)
                ReloadNode(e.Node);

            if(e.Node.FirstNode.Name == EMPTY_NODE_NAME)
                e.Cancel = true;
        }

        /// <summary>
        /// Clears a node and reloads all its children as dictated by the item managing it.
        /// </summary>
        /// <param name="node">The node that is to be managed.</param>
        private void ReloadNode(TreeNode node) {
            node.Nodes.Clear();
            // Children is read before the old child items are dropped. The new ones are added so
            // later lookups by name find them.
            var children = AllItems.Find(i => i.Name == node.Name).Children;
            AllItems.RemoveAll(i => i.Parent?.Name == node.Name);
            AllItems.AddRange(children);
            foreach(var child in children) {
                node.Nodes.Add(CreateNode(child));
            }

            // The empty marker keeps the expand mark, and BeforeExpand then refuses to open the
            // node.
            if(node.Nodes.Count < 1)
                node.Nodes.Add(CreateEmptyNode());
        }

        Button MainButton = null;
        private void TreeSelection_NodeMouseDoubleClick(object sender, TreeNodeMouseClickEventArgs e) {
            var node = AllItems.Find(i => i.Name == e.Node.Name);

            // Double-clicking a folder is left to the tree's own expand toggle. Only leaf items
            // run the main button.
            var skip = node == null; // return early if no item belongs to the node.
            if(!skip)
                skip = node.HasChildren;
            if(skip)
                return; 

            // Invoke the main button.
            MainButton?.PerformClick();
        }

        private void TreeSelection_AfterSelect(object sender, TreeViewEventArgs e) {
            SelectedItem = AllItems.Find(i => i.Name == e.Node.Name);
        }

        private void TreeSelection_KeyDown(object sender, KeyEventArgs e) {

            // Copy the path of the current node.
            if(SelectedItem != null && !string.IsNullOrEmpty(SelectedItem.ClipboardString) && e.KeyCode == Keys.C && e.Modifiers == Keys.Control) {
                Clipboard.SetText(SelectedItem.ClipboardString);
                // SuppressKeyPress keeps the tree from handling the key as well.
                e.Handled = e.SuppressKeyPress = true;
            }

            // Perform the main action to the selected node.
            if(e.KeyCode == Keys.Return && e.Modifiers == Keys.None) {
                // Enter toggles folders. It runs the main button for leaves, and also when nothing
                // is selected.
                if(SelectedItem?.HasChildren == true) {
                    if(TreeSelection.SelectedNode.IsExpanded)
                        TreeSelection.SelectedNode.Collapse();
                    else TreeSelection.SelectedNode.Expand();
                } else
                    // Invoke the main button.
                    MainButton?.PerformClick();

                e.Handled = e.SuppressKeyPress = true;
            }
        }

        private IContainer components = null;
        private TreeView TreeSelection;
        private Button PlaceholderButton;

        protected override void Dispose(bool disposing) {
            if(disposing && components != null)
                components.Dispose();
            // The tooltip is not held in components, so it is disposed here separately.
            if(disposing)
                ButtonToolTip.Dispose();
            base.Dispose(disposing);
        }

        private void InitializeComponent() {
            TreeSelection = new TreeView();
            PlaceholderButton = new Button();
            SuspendLayout();
            // 
            // TreeSelection
            // 
            TreeSelection.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
            TreeSelection.Location = new Point(3, 3);
            TreeSelection.Name = "TreeSelection";
            TreeSelection.Size = new Size(209, 294);
            TreeSelection.TabIndex = 0;
            TreeSelection.BeforeExpand += TreeSelection_BeforeExpand;
            TreeSelection.AfterSelect += TreeSelection_AfterSelect;
            TreeSelection.NodeMouseDoubleClick += TreeSelection_NodeMouseDoubleClick;
            TreeSelection.KeyDown += TreeSelection_KeyDown;
            // 
            // PlaceholderButton
            // 
            PlaceholderButton.Anchor = AnchorStyles.Top | AnchorStyles.Right;
            PlaceholderButton.Location = new Point(213, 3);
            PlaceholderButton.Name = "PlaceholderButton";
            PlaceholderButton.Size = new Size(30, 30);
            PlaceholderButton.TabIndex = 1;
            PlaceholderButton.UseVisualStyleBackColor = true;
            // 
            // TreeSelectionPanel
            // 
            AutoScaleDimensions = new SizeF(6F, 13F);
            AutoScaleMode = AutoScaleMode.Font;
            Controls.Add(PlaceholderButton);
            Controls.Add(TreeSelection);
            Name = "TreeSelectionPanel";
            Size = new Size(246, 300);
            ResumeLayout(false);
        }
    }
}
