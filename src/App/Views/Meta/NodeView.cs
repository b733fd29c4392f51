namespace App.Views.Meta
{
	using App.Controllers;
	using System.Collections.Generic;
	using Unity.Components;
	using Unity.Components.Scene;
	using UnityEngine;
	using App.Models;
	using Unity.Components.Events;

	public class NodeView : ActiveComponent
	{

        /// <summary>
        /// Carries this view to listeners when its ClickableObject is clicked or its TargetedUI
        /// activates.
        /// </summary>
        public WeakEvent<NodeView> Selected = new WeakEvent<NodeView>();
		public Transform RoadsAnchor;
		public MeshRenderer MeshRenderer;

		/// <summary>
		/// CreateLines draws one line to each entry and expects each entry's Node to be the
		/// Destination of a branch in this Node.Next.
		/// </summary>
		public List<NodeView> Next = new List<NodeView>();

		
		public bool MovementBlocked;
		public bool FixedNode;
		public Vector3 Offset = Vector3.zero;
		public Vector3 LastOffset = Vector3.zero;
		public Vector3 TargetOffset = Vector3.zero;
		public float OffsetDistance = 0f;

		
		public float SpeedK = 0f;

		private List<ScaledLineOr> _lines = new List<ScaledLineOr>();
		private Transform _linesRoot;
		private MetaTreeView _treeView;
		private ClickableObject _co;
		private TargetedUI _tu;

		public Node Node;
		public NodePosition NodePosition;
		public GameObject Fog;
		public GameObject Object;

		private MeshRenderer _currentDefaultDome;
		private MeshRenderer _domeNormal;
		private MeshRenderer _domeActive;
		private MeshRenderer _domePassive;


		/// <summary>
		/// The order matters: InitDomes needs the dome children to exist, and _treeView must be set
		/// before MakeClickable reads Debug and Redraw reads materials. Node must also be assigned
		/// before Redraw reads MetaObject.
		/// </summary>
		public void Init(Node node, Transform LinesRoot, MetaTreeView treeView, Transform roadsAnchor){
			base.OnInit();
			_linesRoot = LinesRoot;
			_treeView = treeView;

			InitDomes ();

			RoadsAnchor = roadsAnchor;
			// With no anchor given, the lines start and end at the view's own transform.
			if (RoadsAnchor == null) {
				RoadsAnchor = transform;
			}

			Node = node;
			Node.MetaObject.Updated.AddListener (OnDataUpdated);

			if (_viewModel != null)
			{
				_viewModel.RedrawMetaObjectRequest.AddListener(Redraw);
			}
			
			MakeClickable();
			Redraw ();
		}

		/// <summary>
		/// Unsubscribes from events on the data object and the view model, which can outlive this
		/// view, and destroys the lines this view created.
		/// </summary>
		void OnDestroy(){
			if (_co != null) {
				_co.OnClick.RemoveListener (OnClick);
			}

			Node.MetaObject.Updated.RemoveListener(OnDataUpdated);
			if (_viewModel != null)
			{
				_viewModel.RedrawMetaObjectRequest.RemoveListener(Redraw);
			}
			DestroyLines ();
		}

		public static NodeView Create(Node node, Transform lineBase, MetaTreeView treeView){
			return Create (node, lineBase, treeView, null, null);
		}

		/// <summary>
		/// With no obj, a dome prefab is instantiated, and an object prefab chosen by the node's
		/// data Type is placed at the dome's centre. With fog, the object is hidden and a fog child
		/// is added. With obj given, that object is used as is, and Fog and Object stay null.
		/// </summary>
		public static NodeView Create(Node node, Transform lineBase, MetaTreeView treeView, Transform obj, Transform roadsAnchor){
			GameObject targetGo;
			GameObject fog = null;
            GameObject objGO = null;

			if (obj == null) {

				var domeGo = SceneFactory.Instantiate("MetaGame/dome");

				var objectGO = SceneFactory.InstantiateOrPrimitive("MetaGame/" + node.MetaObject.Data.Type);
				objectGO.transform.parent = domeGo.transform;
				objectGO.transform.localPosition = Vector3.zero;
				objectGO.transform.localRotation = Quaternion.identity;
                objGO = objectGO.gameObject;

				// Copies the dome's rotation randomisation to the inner object so both turn the
				// same way.
				var domeRandomer = Scene.GetOrCreate<Rotater>(domeGo);
				if (domeRandomer != null) {
                    var objRandomer = Scene.GetOrCreate<Rotater>(objGO);
					objRandomer.RandomBase = domeRandomer.RandomBase;
					objRandomer.Random = domeRandomer.Random;
					objRandomer.direction = domeRandomer.direction;
				}

				if (node.MetaObject.WithFog) {
                    objGO.SetActive (false);
					fog = SceneFactory.Instantiate ("MetaGame/fog");
					fog.transform.parent = domeGo.transform;
					fog.transform.localPosition = Vector3.zero;
					fog.transform.localRotation = Quaternion.identity;
				}

				targetGo = domeGo;
			} else {
				targetGo = obj.gameObject;
			}

			var view = Scene.GetOrCreate<NodeView> (targetGo);
			// The renderer named "dots" is the one Redraw recolours; without it Redraw does
			// nothing.
			view.MeshRenderer = Scene.FindInChildren<MeshRenderer> (targetGo.transform, "dots");
			view.Fog = fog;
            view.Object = objGO;
			view.Init (node, lineBase, treeView, roadsAnchor);
			
			return view;
		}

		void OnDataUpdated (MetaObject sender)
		{
			Redraw ();
		}

		/// <summary>
		/// Starts from the active material. A fogged node keeps it. An unfogged node switches to
		/// the virus material when WithVirus is set, and its fog is removed.
		/// </summary>
		void Redraw ()
		{
			if (MeshRenderer != null) {
				var mat = _treeView.NodeActiveMaterial;
				if (!Node.MetaObject.WithFog)
				{
					if (Node.MetaObject.WithVirus)
					{
						mat = _treeView.VirusMaterial;
					}
					RemoveFog();
				}
				MeshRenderer.material =  mat ;
			}
		}

		/// <summary>
		/// Shows the hidden object, plays the fog's disappear animation and destroys the fog after
		/// one second. Clearing Fog makes repeated calls do nothing.
		/// </summary>
		public void RemoveFog () {
			if (Fog != null) {
                Object.SetActive (true);

				var anim = Fog.GetComponent<Animator> ();
				anim.enabled = true;
				anim.Play ("FogDissapear");
				DestroyObject (Fog, 1f);
				Fog = null;
			}
		}

		/// <summary>
		/// Spawns a one-second explosion at the node's position with a random rotation.
		/// </summary>
		public void ShowVirusExplosion () {
            
            GameObject explosion = SceneFactory.Instantiate ("MetaGame/explosion");
			explosion.transform.position = transform.position;
			explosion.transform.rotation = UnityEngine.Random.rotation;
			Animator anim = explosion.GetComponent<Animator> ();
			anim.Play ("explosion");
			DestroyObject (explosion, 1f);
		}

		private void OnTriggerActivated(TargetedUI s){
			Selected.Invoke (this);
		}

		private void OnClick(ClickableObject s)
		{
			Selected.Invoke (this);
		}

		/// <summary>
		/// Removes the click component, the aim trigger and the collider, so this node can no
		/// longer raise Selected.
		/// </summary>
		public void MakeNotClickable(){
			if (_co != null) {
				_co.OnClick.RemoveListener (OnClick);
				DestroyObject (_co);
			}

			if (_tu != null) {
				_tu.OnActivated.RemoveListener (OnTriggerActivated);
				DestroyObject (_tu);
			}


			var col = GetComponent<Collider> ();
			if (col != null){
				DestroyObject (col);
			}
		}

		/// <summary>
		/// A ClickableObject is always attached, while a TargetedUI is attached only outside debug
		/// mode and when the view model presents an aim. The null checks keep listeners from being
		/// added twice.
		/// </summary>
		private void MakeClickable()
		{
			if (_co == null)
			{
				// clickable
				_co = Scene.GetOrCreate<ClickableObject>(transform.gameObject);
				_co.OnClick.AddListener(OnClick);
				_co.OnEnter.AddListener(o => OnFocusEnter());
				_co.OnExit.AddListener(o => OnFocusExit());
			}

			if (!_treeView.Debug && _viewModel.IsAimPresented && _tu == null)
			{
				_tu = Scene.GetOrCreate<TargetedUI>(transform.gameObject);
				_tu.TryToInit();
				_tu.OnActivated.AddListener(OnTriggerActivated);
				_tu.Target.AimTrigger.OnEnter.AddListener(o => OnFocusEnter());
				_tu.Target.AimTrigger.OnExit.AddListener(o => OnFocusExit());
			}
		}

		/// <summary>
		/// Picks the road material by difficulty: a value below PATH_MEDIUM gets the easy material,
		/// one below PATH_HARD gets the medium material, and anything else gets the hard material.
		/// </summary>
		private Material GetBranchMaterial(int p1)
		{
			if (p1 < Data.TreeGenerationParams.PATH_MEDIUM)
			{
				return _treeView.EasyRoadMaterial;
			}
			
			if (p1 < Data.TreeGenerationParams.PATH_HARD)
			{
				return _treeView.MediumRoadMaterial;	
			}
			
			return _treeView.HardRoadMaterial;
		}

		/// <summary>
		/// Returns the first branch of fromN's node that leads to toN's node, or null if none does.
		/// </summary>
		private Branch GetBranch(NodeView fromN, NodeView toN)
		{
			Node from = fromN.Node;
			Node to = toN.Node;

			foreach(var b in from.Next){
				if (b.Destination == to)
				{
					return b;
				}
			}
			return null;
		}

		public void DestroyLines(){
			// Entries already destroyed elsewhere compare equal to null in Unity and are skipped.
			foreach (var line in _lines) {
				if (line != null) {
					DestroyObject (line.gameObject);
				}
			}

			_lines.Clear ();
		}

		/// <summary>
		/// Does nothing if lines already exist, so to rebuild them call DestroyLines first.
		/// </summary>
		public void CreateLines(){
			if (_lines.Count > 0) {
				return;
			}

			foreach (var toN in Next) {
				var branch = GetBranch (this, toN);


				var lineGo = SceneFactory.Instantiate("MetaGame/line");
				var line = lineGo.GetComponent<ScaledLineOr> ();

				line.S = RoadsAnchor;
				line.E = toN.RoadsAnchor;

				// Shortens each line by the object radius, using both anchors as its ends.
				line.Offset = _treeView.ObjectRadius;

				line.transform.parent = _linesRoot.transform;

				var mat = GetBranchMaterial (branch.Data.P1);
				line.SetMaterial (mat);
				var lineName = name + " -> " + toN.name;

				line.name = lineName;
				line.transform.parent = _linesRoot.transform;

				_lines.Add (line);
			}
		}

		/// <summary>
		/// Finds the three dome renderers by child name and starts in the passive state.
		/// ActivateDome then expects all three to have been found.
		/// </summary>
		private void InitDomes(){
			_domeNormal = Scene.FindInChildren<MeshRenderer> (transform, "normal");
			_domePassive = Scene.FindInChildren<MeshRenderer> (transform, "disabled");
			_domeActive = Scene.FindInChildren<MeshRenderer> (transform, "active");
			_currentDefaultDome = _domeNormal;

			SwitchDefaultDome (true);
			UpdateDome (false);
		}

		/// <summary>
		/// Sets which dome is shown when the node is not hovered, and shows it right away.
		/// </summary>
		public void SwitchDefaultDome(bool isPassive){
			if (isPassive) {
				_currentDefaultDome = _domePassive;
			} else {
				_currentDefaultDome = _domeNormal;
			}
			UpdateDome (false);
		}

		public void RemoveDome(){
			ActivateDome (null);
		}

		/// <summary>
		/// On hover, shows the active dome and plays the hover sound if that dome exists. On exit,
		/// it returns to the current default dome.
		/// </summary>
		private void UpdateDome(bool active){
			if (active) {
				if (_domeActive != null) {
					Unity.Components.SoundsManager.Sound.PlayUI (SoundConfig.OrganelleHover);
				}
				ActivateDome (_domeActive);
			} else {
				ActivateDome (_currentDefaultDome);
			}
		}

		/// <summary>
		/// Enables the given dome and disables the other two. With null, all three are hidden,
		/// which is what RemoveDome uses.
		/// </summary>
		private void ActivateDome(MeshRenderer dome){
			if (dome != null) {
				dome.enabled = true;
			}
			if (dome != _domeActive) {
				_domeActive.enabled = false;
			}
			if (dome != _domeNormal) {
				_domeNormal.enabled = false;
			}
			if (dome != _domePassive) {
				_domePassive.enabled = false;
			}
		}

		void OnFocusEnter(){
			UpdateDome (true);
		}

		void OnFocusExit(){
            UpdateDome (false);
		}
	}
}
