/*
 * Keeps the runtime state of a game session: the meta tree of nodes and branches, resources,
 * items, gameplay steps, scenario state and persisted progress. Views subscribe to WeakEvent
 * fields. Most setters, and Changable.Update, raise those events right after storing the value, so
 * handlers see the new value. Model groups session data with InstanceModel and PersistentModel.
 * GameSteps sit on the GameplaySteps stack, each pairing a node and branch with its racing
 * parameters and result.
 */
using System.Collections.Generic;
using App.Data;
using Unity.Components.Events;
using Unity.Components.Logs;
using UnityEngine;

namespace App.Models { ////////////////////////////// break namespace


/// <summary>
/// Runtime state of one placed object: Data is its static description, and the flags record fog and
/// virus. FireUpdated raises Updated, separately from Changable.Changed.
/// </summary>
public class MetaObject : Changable
{
	public MetaObjectData Data;
	public WeakEvent<MetaObject> Updated = new WeakEvent<MetaObject>();
	public bool WasWithFog;
	public bool WithFog;
	public bool WithVirus;
	public int K1;
	public void FireUpdated() { Updated.Invoke(this); }
}


/////////////// tree


public class MetaModel : Changable
{
	public MetaTree Tree;
	public List<MetaObjectPoolItem> MetaObjectsRollPoolIndecies = new List<MetaObjectPoolItem>();
	public List<Item> AvailableItems = new List<Item>();

	public Node RootCandidate { get; set; }
	public WeakEvent RootCandidateUpdated = new WeakEvent();
	public Branch BranchToCandidate;
	public void FireRootCandidateUpdate() { RootCandidateUpdated.Invoke(); }
}


public class Branch
{
	public Node Start;
	public Node Destination;
	public BranchData Data = new BranchData();
	public Branch (Node start, Node dest) {
		Start = start; Destination = dest;
	}
}

public class Node
{
	public MetaObject MetaObject;

	public int Id;
	public List<Branch> Next = new List<Branch>();
	public List<Branch> FromOthers = new List<Branch>();

	/// <summary>
	/// Static counter shared by all nodes. Each new Node takes the current value and then
	/// increments it, so ids start at 1 and stay unique until GlobalID is reassigned.
	/// </summary>
	public static int GlobalID = 1;
	public Node() { Id = GlobalID; GlobalID++; }
}


public class MetaTree
{
	public MetaTreeData Data = new MetaTreeData();
	public WeakEvent OnRootUpdated = new WeakEvent();

	public List<List<Node>> Rows = new List<List<Node>>();
	public Node RootNode;
	public int RootNodeLineIndex;
	public List<Node> AccessibleFromRoot = new List<Node>();
	public List<Node> NextFromRootNodes = new List<Node>();
	public List<Node> RecentlyRemoved = new List<Node>();

	public List<List<int>> LastDistribution;
	public List<BranchLimit> LastLimits;

	public void FireRootUpdated() { OnRootUpdated.Invoke(); }
}


public class PathStats
{
	public float K1_1;
	public int K2_1;
	public int K3_1;

	public float K1_2;
	public int K2_2;
	public int K3_2;
	public int C1 = 10; // множители не перехваченного вируса на ветке; зафиксированы в ТЗ
	public int C2 = 10; // мн. перехв. вируса

	public int P1;
	public int P2;
	public int W;
	public int RND;
	public float Y1;
	public float Y2;
	public float X;
}

public class BranchData
{
	public int P1;
}

public class MetaTreeData
{
	public List<int> RowsWithDoubleFog = new List<int>();
	public List<int> RowsWithDoubleVirus = new List<int>();
	public int TotalRows;

	[Tooltip("Индекс этапа(строки) на котором будут выставлены спец. объекты.")]
	[HideInInspector]
	public Dictionary<int, MetaObjectType> SpecialObjects = new Dictionary<int, MetaObjectType>();
}

}


/////////////// models


namespace App.Models { ////////////////////////////// break namespace


public class Changable
{
	public WeakEvent Changed = new WeakEvent();
	/// <summary>
	/// Update is the common way to raise Changed; Resources calls it from every setter.
	/// </summary>
	public void Update() { Changed.Invoke(); }
}


public class Model : Changable
{
	/////////////// controllers resources

	public MetaModel MetaModel = new MetaModel();


	/////////////// runtime resources

	int _scoreValue;
	public int ScoreValue {
		get { return _scoreValue; }
		// Raises ScoreValueChanged on every assignment, even when the value is unchanged;
		// PlayerTime behaves the same way.
		set { _scoreValue = value; ScoreValueChanged.Invoke(); }
	}
	float _playerTime;
	public float PlayerTime {
		get { return _playerTime; }
		set { _playerTime = value; PlayerTimeChanged.Invoke(); }
	}

	public Resources Resources = new Resources();
	public List<Item> Items = new List<Item>();
	public Dictionary<ItemType, int> ItemsCount = new Dictionary<ItemType, int>();
	public WeakEvent<Item> ItemAddedEvent = new WeakEvent<Item>();
	public Stack<GameStep> GameplaySteps = new Stack<GameStep>();
	public int FinishedGameplayStepsCount;

	public WeakEvent<ScenarioState, ScenarioState> StateChanged = new WeakEvent<ScenarioState, ScenarioState>();
	public ScenarioState State { get; private set; }
	/// <summary>
	/// Does nothing when the state is already current. Otherwise it logs the change, raises
	/// StateChanged with (old, new), then raises Changed, in that order.
	/// </summary>
	public void UpdateState(ScenarioState state) {
		if ( State != state ) {
			Log.Debug("model: state {0}->{1}", State, state);
			var oldState = State;
			State = state;
			StateChanged.Invoke(oldState, state);
			this.Update();
		}
	}


	/////////////// runtime / persistent

	public ComplexitySet ComplexitySet;
	public WeakEvent ComplexitySelectedEvent = new WeakEvent();
	public WeakEvent<GameResults> GameResultsCalculated = new WeakEvent<GameResults>();
	public WeakEvent ScoreValueChanged = new WeakEvent(), PlayerTimeChanged = new WeakEvent();

	/// <summary>
	/// True only while PersistentModel.LaunchNumber is exactly 1.
	/// </summary>
	public bool IsFirstLaunch { get { return PersistentModel.LaunchNumber == 1; } }


	/////////////// instance resources

	public InstanceModel InstanceModel = new InstanceModel();


	/////////////// persistent resources

	public PersistentModel PersistentModel = new PersistentModel();
	public WeakEvent SubtitlesIsOnChanged = new WeakEvent();
	bool _subtitlesIsOn = true;
	public bool SubtitlesIsOn {
		get { return _subtitlesIsOn; }
		set { _subtitlesIsOn = value; SubtitlesIsOnChanged.Invoke(); }
	}
	public WeakEvent DialogsIsOnChanged = new WeakEvent();
	bool _dialogsIsOn = true;
	public bool DialogsIsOn
	{
		get { return _dialogsIsOn; }
		set { _dialogsIsOn = value; DialogsIsOnChanged.Invoke(); }
	}
}


public class Resources : Changable
{
	public Resources() {}


	float _points;
	public float Points { get { return _points; } set { _points = value; Update(); } }
	float _time;
	public float Time { get { return _time; } set { _time = value; Update(); } }


	/// <summary>
	/// Writes the fields directly, so Changed fires once instead of once per setter plus once more.
	/// </summary>
	public void Clear() { _points = 0.0f; _time = 0.0f; Update(); }
	public void Add(Resources other, string reason) { Add(other.Points, other.Time, reason); }
	/// <summary>
	/// Clamps each total at zero: Points 5 with points -8 gives 0. The two setters and the final
	/// Update raise Changed three times per call.
	/// </summary>
	public void Add(float points, float time, string reason) { var oldPoints = Points; var oldTime = Time; Points = Mathf.Max(Points + points, 0); Time = Mathf.Max(Time + time, 0); Log.Debug("resources change: Points={0}->{1} Time={2}->{3} reason='{4}'", oldPoints, Points, oldTime, Time, reason); Update(); }
	public override string ToString() { return string.Format("points={0} time={1}", Points, Time); }
}


public class Item
{
	public ItemData Data;
	public bool WasApplied;
}


public class GameStep
{
	public Node Node;
	public Branch Branch;
	public bool NodeWithVirus;
	public bool NodeWithFog;
	public RacingParams RacingParams;
	public RacingResult RacingResult;
}

public class RacingResult : Changable
{
	public bool WasApplied;
	public MetaObject MetaObject;
	public Resources Resources;
	public bool CriticalZoneTouched;
	public float StartOutrunTime;
	public float StartPoints;
	public float EndOutrunTime;
	public float EndPoints;
	public int Score;
	public int ObstacleHitCount;
	public int SpeedMissCount;
	public int FailsCount;
	public float Realtime;
	public int BonusesGathered;
	public int TotalBonuses;
	public ItemType[] Items;
}

}



namespace App.Models { ////////////////////////////// break namespace

[System.Serializable]
public class PersistentModel
{
	public PersistentModel() {
		// Seeds StarsHistory with 0 for every Complexity value, so lookups by any complexity find
		// a key.
		System.Array vals = System.Enum.GetValues(typeof(Complexity));
		foreach ( Complexity c in vals ) StarsHistory.Add(c, 0);
	}
	public int LaunchNumber;
	public bool IsViewControlEnabled = true;
	public Dictionary<Complexity, int> StarsHistory = new Dictionary<Complexity, int>();
	public List<AssistantEvent> PlayedAssistantEvents = new List<AssistantEvent>();
}


public class InstanceModel
{
	public List<GameResults> Results = new List<GameResults>();
	public int LaunchNumber;
}

[System.Serializable]
public class GameResults
{
	public Complexity Complexity;
	public bool IsWin;
	public int Score;
}

}


namespace App.Models { ////////////////////////////// break namespace


[System.Serializable]
public class RacingObject
{
	public RacingObjectType Type;
	public int SegmentsToDelete;
	public float T;
	public float RotationSpeed;
	public float Angle;
	public float LinearAngleRange;
	public override string ToString() {
		return string.Format("{0}:{1}", Type, T);
	}
}

[System.Serializable]
public class RacingParams
{
	public int PathComplexity; // среднее время гонки, изменяется в зависимости от сложности
	// для очков не учитывающихся в инстансе, например тута
	public int StepNumber;
	public bool IsFinal;
	public bool LastRacingWasCritical;
}

}
