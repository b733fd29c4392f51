/*
 * Shows the meta tree as a 3D scene whose node views are kept in _viewModel.Nodes, keyed by model
 * node, and shared by every step here. Init binds scene objects and subscribes to view-model and
 * overtip events, and OnACEnabled shows the tree root and prepares the virus object and the lines
 * container. Redraw syncs views with the tree: it drops views of removed nodes, creates views for
 * new ones, rebuilds links and lines, and lays rows out through ReArrangeObjects and GetPosition.
 * It then starts DrawNewRoot, which flies the camera to the root and plays its effects while
 * clicks are off. Update drifts nodes toward random offsets inside their cells; selecting a node
 * opens the overtip, and choosing from it raises NodeSelected.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using App.Controllers;
using App.Models;
using Unity.Components;
using Unity.Components.Events;
using Unity.Components.Scene;
using UnityEngine;
using UnityEngine.Serialization;
using Utils;
using SoundsManager = Unity.Components.SoundsManager;

namespace App.Views.Meta
{
	public class MetaTreeView : BasicView
	{
        public Material NodeActiveMaterial;
        public Material VirusMaterial;
        public Material EasyRoadMaterial;
        public Material MediumRoadMaterial;
        public Material HardRoadMaterial;
        public AnimationCurve SpeedDistribution;

        /// <summary>
        /// When set, OnNodeSelected raises NodeSelected directly instead of opening the overtip.
        /// </summary>
        [HideInInspector] [NonSerialized] public bool Debug;
        /// <summary>
        /// Per-row node counts used by the gizmos; ReArrangeObjects replaces it with the live
        /// counts.
        /// </summary>
        [HideInInspector][NonSerialized] public int[] DebugSizes = new[] { 1, 3, 5, 3, 4, 5, 4, 1 };
		[SceneBind("TRS")] public Transform Camera;
        /// <summary>
        /// Spacing between neighbouring nodes in a row, in GetPosition.
        /// </summary>
        public int ObjectsDistance = 20;
        /// <summary>
        /// Box a node drifts within; a zero vector turns drifting off in FillOffsets.
        /// </summary>
        public Vector3 ObjectCellSize = new Vector3(20,20,20);
		/// <summary>
		/// Margin taken twice from each cell axis for drifting; it also sets how far back the
		/// camera starts in PlayEndFlightToNode.
		/// </summary>
		public float ObjectRadius = 60f;
        /// <summary>
        /// Per row counted back from the last line: step along Root.forward, with
        /// LineHeightIncrease as the drop along Root.up.
        /// </summary>
        public int LinesDistance = 50;
        public int LineHeightIncrease = 3;
        public float Speed = 10f;
        public Vector3 CameraOffset = Vector3.zero;
        public Quaternion CameraRotation = Quaternion.identity;
        public WeakEvent<Node> NodeSelected = new WeakEvent<Node>();

        [SceneBind(false)] private MetaStatusView _statusView;

        Transform _linesRoot;
        Transform _root;
        Transform _finalRoadsPoint;
        Transform _finalObject;
	    public int ThirdLineHeight;
	    public int SecondLineHeight;
        public float DebugSize=10f;
        private MetaTree _tree;
	    /// <summary>
	    /// Node whose drifting is paused while its overtip is open.
	    /// </summary>
	    private NodeView _lastSelected;
        private GameObject _metaVirus;
        [SceneBind("OgranelleOvertip", true)] private MetaObjectOvertip _overtip;
        public bool DrawDebug;
        public bool DrawBB;

        /// <summary>
        /// Found by scene name on first use and cached; Unity's null test makes it search again if
        /// the cached object was destroyed, and it stays null when nothing is found.
        /// </summary>
        public Transform Root
        {
            get
            {
                if (!_root)
                {
                    var options = Scene.FindByName("MetaTreeRoot");
                    if (options != null)
                    {
                        _root = options.transform;
                    }
                }
                return _root;
            }
        }

        /// <summary>
        /// Looked up and cached the same way as Root, under its own scene name.
        /// </summary>
        public Transform FinalRoadsPoint
        {
            get
            {
                if (!_finalRoadsPoint)
                {
                    var options = Scene.FindByName("nucleusRoadsTarget");
                    if (options != null)
                    {
                        _finalRoadsPoint = options.transform;
                    }
                }
                return _finalRoadsPoint;
            }
        }

        /// <summary>
        /// Looked up and cached the same way as Root, under its own scene name.
        /// </summary>
        public Transform FinalObject
        {
            get
            {
                if (!_finalObject)
                {
                    var options = Scene.FindByName("nucleusTarget");
                    if (options != null)
                    {
                        _finalObject = options.transform;
                    }
                }
                return _finalObject;
            }
        }


        public void Init(MetaTree tree)
        {
            base.Init();
            // Binding comes first because _statusView and _overtip are set by it.
            SceneBindContainer.BindObjects(this);
            if (_statusView != null)
            {
                _statusView.Init();
                // Kept hidden until DrawNewRoot shows it.
                _statusView.Disable();
            }

            _tree = tree;

            _viewModel.RedrawFinalRoadsRequest.AddListener(OnFinalRoadsRedrawRequest);

            if (_overtip != null)
            {
                _overtip.Init();

                _overtip.Selected.AddListener(OnOvertipNodeSelected);
                _overtip.Hidden.AddListener(OnOvertipWasHidden);
            }

            _viewModel.FogCleared.AddListener(OnFogCleared);
		}

        private void OnOvertipWasHidden()
        {
            // Closing the overtip lets the last selected node drift again.
            if (_lastSelected!=null)
            {
                _lastSelected.MovementBlocked = false;
            }
        }

        private void OnOvertipNodeSelected(MetaObjectOvertip sender)
        {
            // Choosing from the overtip passes its node on and closes it.
            NodeSelected.Invoke(sender.Node);
            _overtip.Disable();
		}

        protected override void OnACDisabled()
        {
            if (Root != null)
            {
                Root.gameObject.SetActive(false);
            }
			if (_overtip!=null)
			{
				_overtip.Disable();
			}
			// The virus object is destroyed here, so the next enable builds a fresh one.
			if (_metaVirus)
			{
                Destroy(_metaVirus);
			    _metaVirus = null;
			}
            if (_statusView != null)
            {
                _statusView.Disable();
            }
            base.OnACDisabled();
        }

        protected override void OnACEnabled()
        {
            Root.gameObject.SetActive(true);
            if (_metaVirus == null)
            {
                _metaVirus = SceneFactory.Instantiate("MetaGame/metaVirus");
            }
            if (_linesRoot == null)
            {
                _linesRoot = new GameObject("LinesRoot").transform;
            }
			// Root goes under this view, and the lines container goes under Root at its origin.
			Root.transform.parent = transform;
            _linesRoot.transform.parent = Root.transform;

            _linesRoot.localPosition = Vector3.zero;
            Camera = Scene.FindByName("TRS").transform;
            base.OnACEnabled();
        }

        public void Redraw()
        {
            var oldCells = new List<NodeView>();
            // Removed nodes leave the dictionary and stop taking selection; their live views are
            // collected to slide away in PlayUnusedMovingOutEffect.
            foreach (var node in _tree.RecentlyRemoved)
            {
                NodeView nodesView;
                if (_viewModel.Nodes.TryGetValue(node, out nodesView))
                {
	                if (nodesView != null)
	                {
                        oldCells.Add(nodesView); 
		                nodesView.Selected.RemoveListener(OnNodeSelected);
                    }
                    _viewModel.Nodes.Remove(node);
                }
            }
            // Only rows from the root node's row onward get views.
            for (int i = _tree.RootNodeLineIndex; i < _tree.Rows.Count; i++)
            {
                var line = _tree.Rows[i];
                for (var j = 0; j < line.Count; j++)
                {
                    var node = line[j];

                    NodeView nodeView;
					var contains = _viewModel.Nodes.TryGetValue(node, out nodeView);
	                // An entry whose view was destroyed (Unity null) is dropped so it is rebuilt
	                // below.
	                if (contains && nodeView == null)
	                {
						_viewModel.Nodes.Remove(node);
		                contains = false;
	                }

                    if (!contains)
                    {
                        // The final node reuses the scene's nucleus objects as its view and is
                        // marked FixedNode, so drifting and layout leave it where it is.
                        if (Logic.IsFinal(node.MetaObject))
                        {
                            FinalObject.parent = Root;

                            FinalRoadsPoint.parent = Root;

                            FinalObject.GetComponent<SphereCollider>().enabled = true;

                            nodeView = NodeView.Create(node, _linesRoot, this, FinalObject, FinalRoadsPoint);
                            nodeView.FixedNode = true;
                        }
                        else
                        {
                            nodeView = NodeView.Create(node, _linesRoot, this);
                        }

                        nodeView.transform.parent = Root.transform;
                        _viewModel.Nodes.Add(node, nodeView);
                        nodeView.Selected.AddListener(OnNodeSelected);
                        FillOffsets(nodeView);
                    }

                    if (!Logic.IsFinal(node.MetaObject))
                    {
                        // Rows are counted from the root row: 0 loses its dome, 1 gets one default
                        // dome, 2 and on the other. Example: RootNodeLineIndex 3 and row 5 give 2,
                        // so the scale is 6.5.
                        var effectiveLineIndex = i - _tree.RootNodeLineIndex;
                        nodeView.transform.localScale = GetNodeScale(effectiveLineIndex);

                        if (effectiveLineIndex == 0)
                        {
                            nodeView.RemoveDome();
                        }
                        else
                        {
                            nodeView.SwitchDefaultDome(effectiveLineIndex > 1);
                        }
                    }

                    nodeView.name = string.Format("{0}_row{1}index{2}", nodeView.Node.MetaObject.Data.Type, i, j);
                    // Each redraw gives every node a fresh drift target, including ones created
                    // just above.
                    FillOffsets(nodeView);
                }
            }

            // When fewer than four rows remain from the root row to the end, all objects tagged
            // FarCameraObjects are destroyed.
            if (_tree.Data.TotalRows - _tree.RootNodeLineIndex < 4)
            {
                var others = GameObject.FindGameObjectsWithTag("FarCameraObjects");
                foreach (var other in others)
                {
                    Destroy(other);
                }
            }

            SceneData.MakeObjectPersistent(Root);

            // Links are rebuilt from scratch after all views exist; a destination without a view
            // would throw KeyNotFoundException here.
            foreach (var nodeViewPair in _viewModel.Nodes)
            {
                var nodeView = nodeViewPair.Value;
                nodeView.Next.Clear();
                foreach (var branch in nodeView.Node.Next)
                {
                    nodeView.Next.Add(_viewModel.Nodes[branch.Destination]);
                }
                nodeView.CreateLines();
            }

	        // The root's view is taken out of selection.
	        _viewModel.Nodes[_tree.RootNode].MakeNotClickable();

            PlayUnusedMovingOutEffect(oldCells);
            oldCells.Clear();
            // Layout runs after removal effects and links, and before DrawNewRoot aims the camera
            // at the root's placed position.
            ReArrangeObjects();

            StartCoroutine(DrawNewRoot());
        }

	    private IEnumerator DrawNewRoot()
	    {
	        // Decided before any wait: the status view is shown only outside the tutorial and once
	        // gameplay steps exist.
	        bool showStatusView = !Logic.IsTutorial(_model) && _model.GameplaySteps.Count > 0;
	        // Clicks stay off for the whole sequence and come back only at its end.
	        ClickableObject.IsActive = false;

            // Timeline: a 2-second flight, 1 s, a further 1 s if the root had fog, virus effects,
            // 2 s, then the status view if shown.
            PlayEndFlightToNode(_viewModel.Nodes[_tree.RootNode], 2);
	        yield return new WaitForSeconds(1f);
	        _viewModel.RootNodeEffectsPlayStart.Invoke();
	        _tree.RootNode.MetaObject.FireUpdated();
	        if (_tree.RootNode.MetaObject.WithFog || _tree.RootNode.MetaObject.WasWithFog)
	        {
		        SoundsManager.Sound.PlayUI(SoundConfig.FogDissapear);
		        yield return new WaitForSeconds(1f);
	        }
	        if (_tree.RootNode.MetaObject.WithVirus)
	        {
		        _viewModel.FeedbackRequest.Invoke(ScreenFeedback.Negative);
                _viewModel.Nodes[_tree.RootNode].ShowVirusExplosion();
		        SoundsManager.Sound.PlayUI(SoundConfig.ArrivingOnVirusOrgannelle);
	        }
            yield return new WaitForSeconds(2f);

	        if (_statusView != null && showStatusView)
	        {

		        _statusView.UpdateData(_tree.RootNodeLineIndex, _tree.Data.TotalRows);
		        _statusView.Enable();
		        yield return StartCoroutine(_statusView.Redraw());
		        _statusView.Disable();
            }
            ClickableObject.IsActive = true;

	        if (_viewModel != null)
	        {
	            _viewModel.NewRootDrawed.Invoke();
	        }

        }

	    private void OnFogCleared()
	    {
			SoundsManager.Sound.PlayUI(SoundConfig.FogDissapear);
        }

	    private Vector3 GetNodeScale(int effectiveLineIndex)
	    {
		    if (effectiveLineIndex == 2)
		    {
			    return Vector3.one*10*.65f;
		    }
		    return Vector3.one*10;
	    }

	    private void OnNodeSelected(NodeView s)
        {
            if (s!=null)
            {
	            if (!Debug)
	            {
		            // The previous selection resumes drifting, and the new one stops while its
		            // overtip is open.
		            if (_lastSelected != null)
		            {
			            _lastSelected.MovementBlocked = false;
		            }
		            s.MovementBlocked = true;
		            _lastSelected = s;
		            _overtip.UpdateData(s);
		            _overtip.Enable();
	            }
	            else
	            {
                    NodeSelected.Invoke(s.Node);
	            }
            }
	    }

        /// <summary>
        /// Counts the live views in each row, stores the count in DebugSizes and gives each
        /// non-fixed view a NodePosition and transform. Fixed views count toward the row size but
        /// take no index. Rows with no live views are skipped and do not advance lineIndex.
        /// </summary>
        private void ReArrangeObjects()
        {
            DebugSizes = new int[_tree.Data.TotalRows];
            var lineIndex = 0;
			for (var i = 0; i < _tree.Rows.Count; i++)
            {
                var size = 0;
                var filledNodes = 0;
                var line = _tree.Rows[i];
                for (var j = 0; j < line.Count; j++)
                {
                    var node = line[j];

                    var nodeView = _viewModel.Nodes[node];
                    if (nodeView == null)
                    {
                        continue;
                    }
                    filledNodes++;
                }
                if (filledNodes == 0)
                {
                    continue;
                }
                DebugSizes[i] = filledNodes;

                for (var j = 0; j < line.Count; j++)
                {
                    var node = line[j];

                    var nodeView = _viewModel.Nodes[node];
                    if (nodeView == null || nodeView.FixedNode)
                    {
                        continue;
                    }

                    FillOffsets(nodeView);

                    var lineInd = i;
                    // With the root on row 0 and a tree that isn't small, every row is placed one
                    // step on; for example, row 0 is placed as row 1.
                    if (_tree.RootNodeLineIndex == 0 && !Logic.IsSmallTree(_tree))
                    {
                        lineInd++;
                    }

                    var nodePosition = new NodePosition(lineInd, size, filledNodes, (_tree.Data.TotalRows-1),lineIndex);
                    nodeView.NodePosition = nodePosition;
                    UpdateTransformPosition(nodeView);

                    size++;

                }
                lineIndex++;
            }  
        }
		
        void OnFinalRoadsRedrawRequest()
        {
            // Rebuilds the lines of every node with a branch into the final node, as long as that
            // node has a view.
            var finalNode = Logic.GetFinalNode(_tree);
            NodeView finalNodeView;
            if (finalNode != null && _viewModel.Nodes.TryGetValue(finalNode,out finalNodeView))
            {
                foreach (var inBranch in finalNode.FromOthers)
                {
                    NodeView startNodeView;
                    if (_viewModel.Nodes.TryGetValue(inBranch.Start, out startNodeView))
                    {
                        startNodeView.DestroyLines();
                        startNodeView.CreateLines();
                    }
                }
            }
        }

	    private void Update()
        {
            if (!IsEnabled)
            {
                return;
            }
            foreach (var nodeViewPair in _viewModel.Nodes)
            {
                var nodeView = nodeViewPair.Value;
	            if (nodeView.MovementBlocked || nodeView.FixedNode)
	            {
                    continue;
	            }
                // The root line stays on its grid point.
                if (nodeView.NodePosition.EffectiveLineIndex <= 0)
                {
                    continue;
                }
                // Zero means no drift, and it also guards the division below.
                if (nodeView.OffsetDistance == 0)
                {
                    continue;
                }
                var distance = Vector3.Distance(nodeView.Offset, nodeView.TargetOffset);
                // Once within 0.01 of its target, a node gets a new target, and the old target
                // becomes its start.
                if (distance <= 0.01)
                {
                    FillOffsets(nodeView);
                }
                // The curve is sampled at the fraction of the path still left, from 1 at the start
                // to 0 at the target; SpeedK adds a per-node factor between 0.5 and 1.
                var k = SpeedDistribution.Evaluate(distance/nodeView.OffsetDistance);
                var newOffset = Vector3.MoveTowards(nodeView.Offset, nodeView.TargetOffset, UnityEngine.Time.smoothDeltaTime * Speed*nodeView.SpeedK*k);
                nodeView.Offset = newOffset;
                UpdateTransformPosition(nodeView);
            }
        }

        private void UpdateTransformPosition(NodeView nv)
        {
            // Grid position, plus the drift offset except on the root line.
            nv.transform.position = GetPosition(nv.NodePosition);
            if (nv.NodePosition.EffectiveLineIndex > 0)
            {
            	nv.transform.position += nv.Offset;
            }
        }

        /// <summary>
        /// Snaps Offset to the previous target, then draws a new target from GetRandomVector3 with
        /// the cell shrunk by 2*ObjectRadius on each axis; OffsetDistance keeps the path length for
        /// Update's curve.
        /// </summary>
        private void FillOffsets(NodeView nodeView)
        {
            if (ObjectCellSize != Vector3.zero)
            {
                var unMovableArea = new Vector3(ObjectRadius, ObjectRadius, ObjectRadius);
                var bbMin = unMovableArea * 2;
                nodeView.LastOffset = nodeView.TargetOffset;
                nodeView.Offset = nodeView.LastOffset;
                nodeView.TargetOffset = UnityUtils.GetRandomVector3(ObjectCellSize - bbMin);
                nodeView.SpeedK = UnityEngine.Random.value/2+0.5f;
                nodeView.OffsetDistance = Vector3.Distance(nodeView.LastOffset, nodeView.TargetOffset);
            }
        }

        public void PlayStartFlightToNode(Node node,float length)
        {
	        // Null nodes and nodes without a view are ignored.
	        if (node == null || !_viewModel.Nodes.ContainsKey(node))
	        {
		        return;
	        }

            SoundsManager.Sound.PlayUI(SoundConfig.MovingToOrgannelle);

            StartCoroutine(UnityUtils.MoveTransform(Camera, _viewModel.Nodes[node].RoadsAnchor.position, length));
        }

        private void PlayEndFlightToNode(NodeView node,float length)
        {
            // Rotation is set first, so the start point is taken along the final forward. Example:
            // ObjectRadius 60 puts the camera 120 units back from its target.
            Camera.rotation = CameraRotation;
            var position = GetCameraPosition(node);
            Camera.transform.position = position - 2*ObjectRadius*Camera.forward;
            StartCoroutine(UnityUtils.MoveTransform(Camera, position, length));
        }

        private void PlayUnusedMovingOutEffect(List<NodeView> nodes)
        {
            // Removed views lose their lines and slide 400 units down along Root.up over a length
            // of 1.
            var k = 400;
            foreach (var node in nodes)
            {                
                node.DestroyLines();
                var pos = node.transform.position - Root.up*k;
                StartCoroutine(UnityUtils.MoveTransform(node.transform,pos,1, true));
            }
        }

        private Vector3 GetCameraPosition(NodeView node)
        {
            if (node == null)
            {
                return Vector3.zero;
            }
            return node.transform.position + CameraOffset;
        }

	    Vector3 GetPosition(NodePosition nodePosition)
	    {
		    return GetPosition(nodePosition.LineIndex,
			    nodePosition.ObjectIndex,
			    nodePosition.LineSize,
			    nodePosition.LinesCount, nodePosition.EffectiveLineIndex);
	    }

	    public Vector3 GetPosition(int lineIndex, int objectIndex, int lineSize, int linesCount,int effectiveLineIndex)
        {
            // recoverLine counts back from the last line, which sits at Root. Example with the
            // defaults: 8 lines and lineIndex 5 give 2, so Root + forward*100 - up*6.
            var recoverLine = linesCount - 1 - lineIndex;
            var position = Root.position + Root.forward*(recoverLine*LinesDistance);
            position -= Root.up*recoverLine*LineHeightIncrease;
            if (effectiveLineIndex == 2)
            {
                position += Root.up*ThirdLineHeight;
            }
	        if (effectiveLineIndex == 1)
	        {
		        position += Root.up*SecondLineHeight;
	        }
            if (effectiveLineIndex <= 1)
            {
                var sOffset = (float)(lineSize - 1)*ObjectsDistance/2.0f;
                var distFromCam = 0;
                position += Root.right*(distFromCam+(objectIndex*ObjectsDistance - sOffset));
            }
            else
            {
				// lineSize/2 is integer division, so lineSize 5 gives centre 2 and offsets -2..2,
				// while lineSize 4 gives -2..1.
				var linearObjectIndex = Mathf.CeilToInt(lineSize/2);
				var shiftedObjectIndex = objectIndex-linearObjectIndex;//0 - is center, shifted for half screen
	            var shift = 0.0f;

                // Even effective lines, except the one equal to linesCount - 1, shift by half the
                // spacing (integer division, so 10 for spacing 20).
                if (effectiveLineIndex != linesCount - 1 && effectiveLineIndex%2==0)
	            {
		            shift=ObjectsDistance/2;
	            }

                position+= Root.right*(shiftedObjectIndex*ObjectsDistance+shift);
            }
            return position;

        }

        /// <summary>
        /// Editor preview of the layout: Root and its axes, three sample line positions, a yellow
        /// sphere for each slot in DebugSizes with the row index used as the effective line,
        /// optional cell boxes, and a wire sphere for row 0 of eight.
        /// </summary>
        private void OnDrawGizmos()
        {
            if (!DrawDebug || Root == null)
            {
                return;
            }
            Gizmos.color = Color.red;
            Gizmos.DrawWireSphere(Root.position, DebugSize*1.5f);
            Gizmos.DrawLine(Root.position, Root.position + Root.right*DebugSize*2);

            var pos = GetPosition(DebugSizes.Length - 1, 0, 1, DebugSizes.Length, 1);
            var pos2 = GetPosition(DebugSizes.Length - 2, 0, 1, DebugSizes.Length - 1, 1);
            var pos3 = GetPosition(DebugSizes.Length - 3, 0, 1, DebugSizes.Length - 2, 1);
            Gizmos.DrawSphere(pos, DebugSize*1.1f);
            Gizmos.DrawSphere(pos2, DebugSize * 1.1f);
            Gizmos.DrawSphere(pos3, DebugSize * 1.1f);

            Gizmos.color = Color.blue;
            Gizmos.DrawLine(Root.position, Root.position + Root.forward * DebugSize * 2);
            Gizmos.color = Color.green;
            for (var i = 0; i < DebugSizes.Length; i++)
            {
                var size = DebugSizes[i];
                for (var j = 0; j < size; j++)
                {
                    var pos4 = GetPosition(i, j, size, DebugSizes.Length, i);
                    Gizmos.color = Color.yellow;
                    Gizmos.DrawSphere(pos4, DebugSize);

	                if (DrawBB)
	                {
		                Gizmos.DrawWireCube(pos4, ObjectCellSize);
		                var unMovableArea = new Vector3(ObjectRadius, ObjectRadius, ObjectRadius) * 2;
      					Gizmos.color = Color.green;
		                Gizmos.DrawWireCube(pos4, ObjectCellSize - unMovableArea);
	                }


                }
            }

            Gizmos.color = Color.green;
            var pos5 = GetPosition(0, 0, 1, 8, 0);
            Gizmos.DrawWireSphere(pos5, DebugSize*1.1f);
        }
    }
}
