/*
 * Connects the tree model, its view and MetaDataGenerator. On enable, the tree parameters are
 * applied once. The tree is then pruned to what the root candidate can reach, a new row is
 * appended and filled, and the root is moved. On a root update, a virus costs resources and fog is
 * lifted. Selecting a node records it as candidate, plays the flight animation and fires the
 * candidate update a second later.
 */
using App.Controllers.Meta;
using App.Data;
using App.Models;
using System.Collections;
using UnityEngine;
using App.Controllers;

namespace App.Views.Meta
{
    public class MetaTreeController : ActiveComponent
    {
        [SceneBind(true)]
        MetaTreeView _view;

        [SceneBind(true)]
        MetaDataGenerator _metaGen;

        MetaTree _tree;

        TreeGenerationParams _p;

        protected override void OnInit()
        {
            base.OnInit();
            SceneBindContainer.BindObjects(this);

            _tree = _model.MetaModel.Tree;
            _tree.OnRootUpdated.AddListener(OnRootUpdated);
            _view.Init(_tree);
            _view.NodeSelected.AddListener(NodeSelected);
        }

        /// <summary>
        /// Only the first parameter set is applied, so the generator is initialised once per
        /// controller.
        /// </summary>
        void TryApplyTreeParams(TreeGenerationParams param)
        {
            if (_p != null) return;

            _p = param;
            _metaGen.Init(_tree, _p);
        }

        protected override void OnACEnabled()
        {
            TryApplyTreeParams(_model.ComplexitySet.TreeParams);

            var root = _model.MetaModel.RootCandidate;
            if (root == null)
                root = _tree.RootNode;

            UpdateRootAndBuildNextStep(root);

            _view.Enable();
            _view.Redraw();
        }

        protected override void OnACDisabled()
        {
            _view.Disable();
            base.OnACDisabled();
        }

        void UpdateRootAndBuildNextStep(Node root)
        {
            // Nodes that the new root can't reach are removed before the next row is sized and
            // added.
            MetaTreeGenerator.ClearUnreachableNodes(_tree, root);

            var rowSize = Logic.GetRowSize(_model, _tree, _tree.Rows.Count);
            if (rowSize > 0)
            {
                MetaTreeGenerator.AddRow(_tree, rowSize);
                // Fills only the newly appended last row, and may recompute path values.
                _metaGen.FillMetaData(_tree.Rows.Count - 1);
            }

            MetaTreeGenerator.UpdateRootNode(_tree, root);

            _tree.FireRootUpdated();
        }

        void OnRootUpdated()
        {
            var newRoot = _tree.RootNode;
            if (newRoot.MetaObject.WithVirus)
            {
                // The virus penalty is passed to Withdraw as a negative amount.
                float t = -1 * _p.OutrunTimeDecreaseOnVirusObject;
                Logic.Withdraw(_model.Resources, 0, t, "meta object with virus");
            }

            if (newRoot.MetaObject.WithFog)
            {
                // Fog is lifted once the node becomes root, and WasWithFog records that it had
                // fog.
                newRoot.MetaObject.WithFog = false;
                newRoot.MetaObject.WasWithFog = true;
            }
        }

        void NodeSelected(Node selected)
        {
            // Cleared first so that it stays null when the selected node is not a direct successor
            // of the root.
            _model.MetaModel.BranchToCandidate = null;
            foreach (var branch in _tree.RootNode.Next)
            {
                if (branch.Destination == selected)
                {
                    _model.MetaModel.BranchToCandidate = branch;
                    break;
                }
            }

            _model.MetaModel.RootCandidate = selected;

            StartCoroutine(DrawAndFireEvent());
        }

        IEnumerator DrawAndFireEvent()
        {
            _viewModel.FlightToNewNodeStarted.Invoke();
            _view.PlayStartFlightToNode(_model.MetaModel.RootCandidate, 3);
            // The candidate update fires one second after the flight animation starts.
            yield return new WaitForSeconds(1);
            _model.MetaModel.FireRootCandidateUpdate();
        }
    }
}
