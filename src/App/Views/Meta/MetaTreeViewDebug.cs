/*
 * Sets up a standalone debug run of the meta tree view, but only in the scene whose lowercased
 * name is "metagame". On Start it binds its scene fields, loads static data and sets up the shared
 * components with a fresh Model and ViewModel. It then generates a tree, takes the tree parameters
 * for the chosen Complexity and initialises the generator and view. From then on, each node the
 * view reports as selected becomes the new root, which extends the tree by at most one row and
 * redraws it.
 */
namespace App.Views.Meta
{
	using App.Controllers;
	using UnityEngine;
	using Unity.Components.Scene;
	using App.Controllers.Meta;
	using Unity.Components.Events;
	using App.Data;
	using App.Models;

    public class MetaTreeViewDebug : ActiveComponent
    {
		[SceneBind(true)]
		private MetaTreeView _view;

		
		[SceneBind(true)]
		private MetaDataGenerator _metaGen;

	    public Complexity Complexity = Complexity.Extreme;

		private MetaTree _tree;
			
		private TreeGenerationParams _p;

		/// <summary>
		/// Runs before Start, so in any other scene the component removes itself before any binding
		/// or generation happens.
		/// </summary>
		private void Awake()
		{
			if (Application.loadedLevelName.ToLower() != "metagame")
			{
				UnityEngine.Object.Destroy(this);
				return;
			}
		}

		private void Start()
		{
			SceneBindContainer.BindObjects(this);

			var staticData = Program.LoadStaticData();

			InitGeneralComponents (new Model(), null, null, new App.Models.ViewModel(), staticData);

			_tree = MetaTreeGenerator.Generate ();
			_model.MetaModel.Tree = _tree;

			_p = staticData.GetSet (Complexity).TreeParams;

			_view.Debug = true;

			_metaGen.Init (_tree, _p);

			// Builds the first row beyond the root before the view is initialised, so the first
			// draw already shows it.
			UpdateRootAndBuildNextStep (_tree.RootNode);

			_view.Init (_tree);
			_view.Disable ();
			_view.Enable ();
			_view.Redraw ();
			_view.NodeSelected.AddListener (NodeSelected);
		}

		/// <summary>
		/// The order matters: unreachable nodes are pruned first, so the row size is computed from
		/// the pruned tree. A new row gets its metadata at index Rows.Count - 1. A row size of zero
		/// or less adds nothing, but the root is still moved and the event still fires.
		/// </summary>
		private void UpdateRootAndBuildNextStep(Node root)
		{
			MetaTreeGenerator.ClearUnreachableNodes (_tree, root);

			int rowSize = Logic.GetRowSize (_model, _tree, _tree.Rows.Count);
			if (rowSize > 0) {
				MetaTreeGenerator.AddRow (_tree, rowSize);
				_metaGen.FillMetaData(_tree.Rows.Count - 1);
			}

			MetaTreeGenerator.UpdateRootNode (_tree, root);
			_tree.FireRootUpdated ();
		}

		void NodeSelected (Node selected)
		{
			UpdateRootAndBuildNextStep (selected);
			_view.Redraw ();
		}
	}
}
