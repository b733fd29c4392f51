/*
 * Stand-alone harness for tree generation. It loads static data into a fresh Model, builds a tree
 * from the TreeGenerationParams at ParamsIndex, and fills its meta data. It then loops on clicks
 * in the tester view. Each click moves the camera to the clicked node's height, makes that node
 * the root, and grows the tree by a row until MaxRows is reached. The loop ends once the chosen
 * root has no children.
 */
using System.Collections;
using App.Controllers;
using App.Controllers.Meta;
using App.Data;
using App.Models;
using Unity.Components;
using Unity.Components.Logs;
using UnityEngine;

namespace App.Views.Meta
{
    public class MetaTreeTester : ActiveComponent
    {
        public MetaTree Tree;
        private Node _currentNode;
        public int ParamsIndex;
        public TreeGenerationParams Params;

        [SceneBind(true)]
        private MetaTreeTesterView _testerView;

        [SceneBind(true)]
        private MetaDataGenerator _metaGen;

        private void Start()
        {
            // Initializes itself on Start instead of waiting for another component to call Init.
            Init();
        }

        protected override void OnInit()
        {
            base.OnInit();
            SceneBindContainer.BindObjects(this);

            var sd = Program.LoadStaticData();

            InitGeneralComponents(new Model(), null, null, null, sd);

            _metaGen.Init();

            TreeGenerationParams tgp = _staticData.TreeParams[ParamsIndex];
            Params = tgp;
            Log.Debug("starting with params {0}", tgp.Name);
            Tree = MetaTreeGenerator.Generate();
            _model.MetaModel.Tree = Tree;
            // A small limit adds a single one-node row, giving three rows, and writes MaxRows back
            // as 2, so Play never adds rows. Otherwise rows of 2-3 and 4-5 nodes are added, since
            // the integer Random.Range excludes its upper bound.
            if (tgp.MaxRows < 4)
            {
                MetaTreeGenerator.AddRow(Tree, 1);
                tgp.MaxRows = 2;
            }
            else
            {
                MetaTreeGenerator.AddRow(Tree, Random.Range(2, 4));
                MetaTreeGenerator.AddRow(Tree, Random.Range(4, 6));
            }
            // Sets RootNodeLineIndex and AccessibleFromRoot, which the Play loop's exit test
            // reads.
            MetaTreeGenerator.UpdateRootNode(Tree, Tree.RootNode);
            _metaGen.FillMetaData(Tree, tgp);
            _currentNode = Tree.RootNode;

            _testerView.Init(Tree);
            StartCoroutine(MoveCamera(false));

            StartCoroutine(Play());
        }

        private IEnumerator Play()
        {
            while (Tree.AccessibleFromRoot.Count > 0)
            {
                yield return StartCoroutine(_testerView.WaitForClick());
                _currentNode = _testerView.ClickedNode;

                yield return StartCoroutine(MoveCamera(false));
                MetaTreeGenerator.UpdateRootNode(Tree, _currentNode);
                // Grows the tree toward MaxRows. With MaxRows 6 the tree starts at 4 rows. The
                // first click adds 3-5 nodes, making 5 rows. The second adds the one-node last
                // row, making 6. Later clicks add nothing.
                if (Tree.Rows.Count < Params.MaxRows - 1)
                    MetaTreeGenerator.AddRow(Tree, Random.Range(3, 6));
                else if (Tree.Rows.Count == Params.MaxRows - 1)
                    MetaTreeGenerator.AddRow(Tree, 1);

                _metaGen.FillMetaData(Tree.Rows.Count - 1);
                // Called again so AccessibleFromRoot and NextFromRootNodes include the row just
                // added.
                MetaTreeGenerator.UpdateRootNode(Tree, _currentNode);
                _testerView.Redraw();
            }

            Log.Debug("game over");
        }

        private IEnumerator MoveCamera(bool jump)
        {
            Vector3 v3 = _testerView.ClickedTransform.position;
            Transform t = Camera.main.transform;
            Vector3 or = t.position;
            // Only the camera's height changes, to the clicked node's y.
            Vector3 tar = new Vector3(or.x, v3.y, or.z);
            yield return StartCoroutine(DrawVisual(jump, t, tar));
        }

        private IEnumerator DrawVisual(bool jump, Transform o, Vector3 t)
        {
            const float eps = 0.00001f;
            const float seconds = 0.5f;
            var target = t;
            // Speed is set from the starting distance, so the move takes about half a second
            // whatever the distance. Within eps, nothing moves.
            float delta = Vector3.Distance(o.position, target);
            if (delta > eps)
            {
                if (jump)
                    o.position = target;
                else while (Vector3.Distance(o.position, target) > eps)
                {
                    o.position = Vector3.MoveTowards(
                        o.position,
                        target,
                        delta / seconds * Time.deltaTime);
                    yield return new WaitForEndOfFrame();
                }
            }
            yield return null;
        }
    }
}
