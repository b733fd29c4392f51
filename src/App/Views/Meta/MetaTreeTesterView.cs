/*
 * Lays a MetaTree out on a flat test grid. Each node in a row becomes a NodeView placed by its row
 * and index, and each edge becomes a copy of a LineRenderer coloured by branch difficulty. A click
 * on a node accessible from the root makes it the current node. Init must run first: it clears the
 * view list, draws every row through Redraw and selects the root node. Later Redraw calls add only
 * the rows created since the previous call, tracked by _rowToDrawNext. _m2v maps model nodes to
 * views and serves link wiring, clicks and the per-frame highlight drawing in Update. WaitForClick
 * lets a coroutine pause until OnClick accepts a node.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using App.Controllers;
using App.Models;
using Unity.Components.Events;
using Unity.Components.Scene;
using UnityEngine;
using Unity.Components.UI;

namespace App.Views.Meta
{
	public class MetaTreeTesterView : ActiveComponent
	{
        public LineRenderer Line;
        public List<NodeView> Nodes = new List<NodeView>();
		public Vector2 Offset = new Vector2(200, 300);
		/// <summary>
		/// Maps each model node to its view; filled in AddView and read by GetNode, link wiring and
		/// Update.
		/// </summary>
		private Dictionary<Node,NodeView> _m2v = new Dictionary<Node, NodeView>(); 
        private MetaTree _tree;
        public GameObject Root;
        private GLDrawer _drawer;
	    /// <summary>
	    /// First row not drawn yet; Redraw draws from here to the last row, then moves this past
	    /// the end.
	    /// </summary>
	    private int _rowToDrawNext;
	    private NodeView _clickedNode;
	    /// <summary>
	    /// Set by OnClick only for accepted nodes, and reset when WaitForClick starts.
	    /// </summary>
	    private bool _click;
        /// <summary>
        /// Edge keys ("from -&gt; to" view names) that already have a line object, so CreateLines
        /// never builds one twice.
        /// </summary>
        private List<string> _lines = new List<string>();
	    private GameObject _linesBase;

        public UnityEngine.UI.Text FlowText;
	    public WorldInScreenDrawer WorldInScreenDrawer;
	    public Node ClickedNode { get { return _clickedNode.Node; } }
	    public Transform ClickedTransform { get { return _clickedNode.transform; } }

	    public NodeView GetNode(Node node)
	    {
	        // Throws KeyNotFoundException when the node has no view yet.
	        return _m2v[node];
	    }

	    /// <summary>
	    /// Scans fromN's outgoing branches for the one ending at toN's node; returns null when
	    /// there is none.
	    /// </summary>
	    private Branch GetBranch(NodeView fromN,NodeView toN)
	    {
	        var from = fromN.Node;
	        var to = toN.Node;

	        foreach (var branch in from.Next)
	        {
	            if (branch.Destination == to)
	            {
	                return branch;
	            }
	        }
            return null;
	    }

        public void Init(MetaTree tree)
        {
            base.Init();
            // The GL drawer sits on the main camera and draws the markers in Update.
            _drawer = Scene.GetOrCreate<GLDrawer>(Camera.main.gameObject);
            if (Root == null)
                Root = gameObject;
            _tree = tree;
            Nodes.Clear();
            // Must come before SetCurrentNode, since GetNode needs the root's view to be in _m2v.
            Redraw();
	        SetCurrentNode(_tree.RootNode);
        }

	    private void SetCurrentNode(Node node)
	    {
	        _clickedNode = GetNode(node);
	    }


	    public void Redraw()
	    {
	        // Example: with _rowToDrawNext 3 and 5 rows, rows 3 and 4 are drawn and the next call
	        // starts at 5; if no rows were added, the range is empty.
	        AddToExistingView(_rowToDrawNext, _tree.Rows.Count-1);
            _rowToDrawNext = _tree.Rows.Count;

        }

	    public void AddToExistingView(int startRow,int endRow)
	    {
	        Nodes.AddRange(AddView(startRow, endRow));
	        // Wiring walks all views, not only the new ones, so older nodes gain links to newly
	        // drawn destinations; on repeated passes existing links come up again, hence TryAdd.
	        foreach (var nodeView in Nodes)
	        {
	            foreach (var n in nodeView.Node.Next)
	            {
	                // Destinations without a view are skipped here; a later Redraw links them once
	                // they are drawn.
	                if (_m2v.ContainsKey(n.Destination))
	                {
	                    nodeView.Next.TryAdd(_m2v[n.Destination]);
	                }
	            }
	        }
	        CreateLines();
	        MakeClickable();
	    }
        

	    private void MakeClickable()
	    {
	        foreach (var nodeView in Nodes)
	        {
	            var click = Scene.GetOrCreate<ClickableObject>(nodeView.gameObject);
	            // Removing before adding keeps views handled on several passes from stacking the
	            // same handler.
	            click.OnClick.RemoveListener(OnClick);
	            click.OnClick.AddListener(OnClick);
	        }
	    }

	    private void OnClick(ClickableObject s)
	    {
	        var node = s.GetComponent<NodeView>();
	        // Clicks on nodes outside AccessibleFromRoot are ignored; they neither change the
	        // current node nor end WaitForClick.
	        if (_tree.AccessibleFromRoot.Contains(node.Node))
	        {
                _clickedNode = node;
	            _click = true;
	        }
	    }
         
	    /// <summary>
	    /// Coroutine that yields one frame at a time until a node is accepted; the chosen node is
	    /// then read through ClickedNode.
	    /// </summary>
	    public IEnumerator WaitForClick()
	    {
            // Reset first, so a click made before the wait does not end it at once.
            _click = false;
	        do
	        {
	            yield return null;
	        } while (!_click);
	    }
        private List<NodeView> AddView(int startRow,int endRow)
		{
            var result = new List<NodeView>();

	        for (var rowIndex = startRow; rowIndex <= endRow; rowIndex++)
	        {
	            var row = _tree.Rows[rowIndex];
	            for (var nodeIndex = 0; nodeIndex < row.Count; nodeIndex++)
	            {
	                var node = row[nodeIndex];
	                var view = Create(node);
	                view.transform.parent = Root.transform;
	                view.transform.localPosition = GetPosition(rowIndex, nodeIndex);
	                // This name is also the source of the edge keys built in CreateLines.
	                view.name = string.Format("row{0}node{1}_{2}_id={3}", rowIndex, nodeIndex, node.MetaObject.Data.Type,node.Id);
	                // Fogged or infected nodes get a label; a node with both reads " FOG  VIRUS ".
	                if (node.MetaObject.WithFog || node.MetaObject.WithVirus)
	                {
	                    var textView = CreateText(view.gameObject);
                        textView.text = string.Format("{0}{1}", node.MetaObject.WithFog ? " FOG " : string.Empty, node.MetaObject.WithVirus ? " VIRUS " : string.Empty);
                    }
	                result.Add(view);
	                 UnityTypeExtensions.TryAdd(_m2v, node, view);
	            }
	        }                                                         
	        return result;
        }

        void CreateLines()
        {
            // Without a line template, no edges are drawn.
            if (Line == null)
            {
                return;
            }
            if (_linesBase == null)
            {
                _linesBase = new GameObject("__LinesBase__");
            }
            foreach (var nodeView in Nodes)
            {
                foreach (var node in nodeView.Next)
                {
                    var name = nodeView.name + " -> " + node.name;

                    if (_lines.Contains(name))
                    {
                        continue;
                    }

                    // Branch is looked up only to colour and label the line by its P1 value.
                    var branch = GetBranch(nodeView,node);

                    var go = Object.Instantiate(Line.gameObject);
                    go.transform.parent = _linesBase.transform;
                    var line = go.GetComponent<LineRenderer>();
                    // Endpoints are world positions taken at creation time, not tracked
                    // afterwards.
                    line.SetPosition(0, nodeView.transform.position);
                    line.SetPosition(1, node.transform.position);
                    var color = GetBranchColor(branch.Data.P1);
                    line.SetColors(color,color);
                    go.name = name;

                    _lines.Add(go.name);

	                var text = new GameObject("text");
	                // The P1 label sits at the edge's midpoint and is parented to the line object.
	                text.transform.position = (nodeView.transform.position + node.transform.position)/2f;
                    text.transform.parent=go.transform;

	                var textComponent = CreateText(text);
                    textComponent.text = branch.Data.P1.ToString();
                }
            }
        }

        /// <summary>
        /// P1 below PATH_MEDIUM is green, below PATH_HARD yellow, anything else red.
        /// </summary>
        private Color GetBranchColor(int p1)
        {
            if (p1<Data.TreeGenerationParams.PATH_MEDIUM)
            {
                return Color.green;
            }               
            if (p1 < Data.TreeGenerationParams.PATH_HARD)
            {
                return Color.yellow;
            }
	        return Color.red;
        }


	    private Vector3 GetPosition(int row, int node)
        {
            // Example: with the default Offset (200, 300), row 2 node 1 sits at local (200, 600,
            // 0).
            return new Vector3(Offset.x * node, Offset.y * row, 0);
        }

        NodeView Create(Node node)
        {
	        // The prefab path is built from the node's data type.
	        var go = SceneFactory.InstantiateOrPrimitive("MetaGame/"+node.MetaObject.Data.Type);
	        var nodeView = Scene.GetOrCreate<NodeView>(go);
            nodeView.Node = node;            
            return nodeView;
        }

		private UnityEngine.UI.Text CreateText(GameObject obj)
		{
			// Each label is an enabled clone of the FlowText template, registered with
			// WorldInScreenDrawer to follow the given transform.
			var flowObject = UnityUtils.CloneUIElement(FlowText.gameObject);
			var text = flowObject.GetComponent<UnityEngine.UI.Text>();
			text.enabled = true;

			WorldInScreenDrawer.Add(obj.transform,text);

			return text;
		}

	    void Update()
	    {
	        if (_clickedNode == null)
	        {
	            return;
	        }

	        // Each frame: green markers on the current node's direct destinations, larger yellow
	        // ones on every node reachable from the root, and a cross on the current node.
	        foreach (var branch in _clickedNode.Node.Next)
	        {
	            var view = GetNode(branch.Destination);
	            _drawer.Draw(view.transform.position, 65, Color.green);
	        }

            foreach (var node in _tree.AccessibleFromRoot)
	        {
	            var view = GetNode(node);
	            _drawer.Draw(view.transform.position, 85, Color.yellow);
	        }

            _drawer.DrawCross(_clickedNode.transform.position,50,Color.green);
	    }


	}
}
