using System;
using System.Collections.Generic;
using System.Windows.Forms;

namespace Solveto.Net.Packets.UI.WinForms
{
	/// <summary>
	/// Tree of the segments of the selected packets, nested by segment path. A node's check shows
	/// or hides that segment in every packet's label.
	/// </summary>
	public class PacketPropertyControl : UserControl
	{
		private readonly TreeView _TreeView;
		private bool _IsFilling;

		public PacketPropertyControl() {
			_TreeView = new TreeView();
			_TreeView.CheckBoxes = true;
			_TreeView.Dock = DockStyle.Fill;
			_TreeView.HideSelection = false;
			_TreeView.AfterCheck += OnAfterCheck;
			Controls.Add(_TreeView);
		}

		/// <summary>
		/// The selected node's segment, or null when no node is selected.
		/// </summary>
		public PacketUISegment CurrentUISegment {
			get {
				TreeNode node = _TreeView.SelectedNode;
				return node != null ? node.Tag as PacketUISegment : null;
			}
		}

		public void SetPackets(PacketDocument doc, IEnumerable<Packet> packets) {
			_IsFilling = true;
			_TreeView.BeginUpdate();
			try {
				_TreeView.Nodes.Clear();
				// Parents come before their children, so "ip" is there when "ip/ip.src" is added.
				var nodes = new Dictionary<string, TreeNode>();
				foreach (PacketUISegment segment in doc.GetUISegments(packets)) {
					TreeNode node = new TreeNode(segment.Text);
					node.Tag = segment;
					node.Checked = segment.Visible;
					string path = segment.Name;
					TreeNode parent;
					int i = path.LastIndexOf('/');
					if (i > 0 && nodes.TryGetValue(path.Substring(0, i), out parent)) {
						parent.Nodes.Add(node);
					}
					else {
						_TreeView.Nodes.Add(node);
					}
					nodes[path] = node;
				}
			}
			finally {
				_TreeView.EndUpdate();
				_IsFilling = false;
			}
		}

		private void OnAfterCheck(object sender, TreeViewEventArgs e) {
			PacketUISegment segment = e.Node.Tag as PacketUISegment;
			if (_IsFilling || segment == null) {
				return;
			}
			segment.Visible = e.Node.Checked;
			segment.Apply();
		}
	}
}
