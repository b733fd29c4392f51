/*
 * Holds the game's static configuration: lists filled from the config and from scene holder
 * components, and lookup dictionaries built from those lists. LoadDataFromScene appends
 * scene-defined racing, tree and distribution parameters. UpdateDataFormat then indexes the lists
 * by name or type, resolves the names in each ComplexitySet to objects, and links meta objects to
 * their items. The typed getters read those dictionaries, so they need UpdateDataFormat to have
 * run. Texts and dialogs are indexed lazily on first lookup with lowercased keys, so lookups
 * ignore case and later edits to Texts or Dialogs are not seen. The rest of the file declares the
 * plain data classes these lists hold.
 */
using System;
using System.Xml.Serialization;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using UnityEngine;
using Unity.Components.Logs;
using Unity.Components.Scene;

namespace App.Data { ////////////////////////////// break namespace

public class StaticData
{
	// данные из конфига
	public Config Config; public List<Text> Texts; public Settings Settings;
	// данные
	public List<MetaObjectPoolItem> MetaObjectsRollPool;
	public List<AssistantAction> Assistant;
	public List<CarouselItem> Carousel;
	public List<Dialog> Dialogs;
	public List<ScoreItem> RacingScores;
	public List<ComplexitySet> ComplexitySets;
	public List<MetaObjectData> MetaObjects;
	public List<ItemData> Items;
	public List<RacingGenerationParams> RacingParams;
	public List<TreeGenerationParams> TreeParams;
	public List<RacingObjectDistribution> RacingDistributions;
	// кэширухи
	bool _textsInited;
	/// <summary>
	/// Lowercased key to text value, filled once by TryInitTexts.
	/// </summary>
	Dictionary<string, string> _texts;
	/// <summary>
	/// Maps a star digit to the lowercased text keys containing "star&lt;digit&gt;_". The lists
	/// hold keys, not the text values.
	/// </summary>
	Dictionary<int, List<string>> _starsTexts = new Dictionary<int, List<string>>(5);
	Dictionary<MetaObjectType, MetaObjectData> _metaObjects;
	Dictionary<ItemType, ItemData> _items;
	Dictionary<AssistantEvent, AssistantAction> _assitantData;
	Dictionary<CarouselType, CarouselItem> _carouselItems;
	Dictionary<string, Dialog> _dialogs;


	public StaticData() {
		Texts = new List<Text>();
		Items = new List<ItemData>();
		MetaObjectsRollPool = new List<MetaObjectPoolItem>(); Assistant = new List<AssistantAction>(); Carousel = new List<CarouselItem>(); Dialogs = new List<Dialog>();
		RacingScores = new List<ScoreItem>(); ComplexitySets = new List<ComplexitySet>(); MetaObjects = new List<MetaObjectData>();
		RacingParams = new List<RacingGenerationParams>(); TreeParams = new List<TreeGenerationParams>(); RacingDistributions = new List<RacingObjectDistribution>();
	}


	/// <summary>
	/// Captures a single digit between "star" and an underscore. The key "level_star2_a" gives 2.
	/// "star12_" does not match, because the one digit must be followed directly by "_".
	/// </summary>
	static Regex STAR_TEXT_PATTERN = new Regex(@"star(\d)_");
	/// <summary>
	/// Returns one of the stored keys for that star index, not its text value. An index with no
	/// matching keys gives an empty string.
	/// </summary>
	public string GetRandomStarText(int starIndex) {
		TryInitTexts();
		List<string> texts;
		if (_starsTexts.TryGetValue(starIndex, out texts)) return texts.GetRandomItem();
		return string.Empty;
	}


	/// <summary>
	/// Call after the config lists are loaded and after LoadDataFromScene, so scene entries are
	/// included. It must run before any getter that reads the dictionaries built here, or that
	/// getter meets a null dictionary.
	/// </summary>
	public void UpdateDataFormat() {

		// рейсинг
		var toSets = new Dictionary<string, TreeGenerationParams>();
		var racingParamsDict = new Dictionary<string, RacingGenerationParams>();
		var racingDistrDict = new Dictionary<string, RacingObjectDistribution>();

		// When two entries share a Name, the later one wins and a debug line is logged. An entry
		// appended by LoadDataFromScene therefore replaces an earlier one with the same Name. The
		// two loops below follow the same rule.
		foreach ( var r in RacingParams ) { // перетаскиваем все параметры в словарь
			if ( racingParamsDict.ContainsKey(r.Name) ) {
				racingParamsDict[r.Name] = r; Log.Debug("static data: overwrtiting RacingParams {0}", r.Name);
			} else {
				racingParamsDict.Add(r.Name, r);
			}
		}
		foreach ( var r in TreeParams ) {
			if ( toSets.ContainsKey(r.Name) ) {
				toSets[r.Name] = r; Log.Debug("static data: overwrtiting TreeParams {0}", r.Name);
			} else {
				toSets.Add(r.Name, r);
			}
		}
		foreach ( var r in RacingDistributions ) {
			if ( racingDistrDict.ContainsKey(r.Name) ) {
				racingDistrDict[r.Name] = r; Log.Debug("static data: overwrtiting RacingDistributions {0}", r.Name);
			} else {
				racingDistrDict.Add(r.Name, r);
			}
			// Fill runs for every entry, including ones later replaced by a same-named entry,
			// turning its percentage fields into Values.
			r.Fill();
		}

		foreach ( var set in ComplexitySets ) { // в сетах по именам подставляем обратившиеся ссылки на параметры, им неоткуда больше взяться
			// If no entry has the name, TryGetValue writes null into the reference. A null name
			// makes TryGetValue throw ArgumentNullException.
			toSets.TryGetValue( set.TreeParamsName, out set.TreeParams );
			racingParamsDict.TryGetValue( set.RacingParamsName, out set.RacingParams );
			racingDistrDict.TryGetValue( set.RacingObjectDistributionName, out set.RacingObjectDistribution );
		}

		// Built before the meta objects because FillItems looks items up here. A repeated ItemType
		// throws in Add, and repeated keys throw in the other dictionaries below too.
		_items = new Dictionary<ItemType, ItemData>();
		foreach ( var item in Items ) _items.Add( item.Type, item );
		_metaObjects = new Dictionary<MetaObjectType, MetaObjectData>();
		foreach ( var mo in MetaObjects ) {
			_metaObjects.Add(mo.Type, mo);
			FillItems(mo);
		}
		_assitantData = new Dictionary<AssistantEvent, AssistantAction>();
		foreach ( var ad in Assistant ) _assitantData.Add(ad.Event, ad);
		_carouselItems = new Dictionary<CarouselType, CarouselItem>();
		foreach ( var ci in Carousel ) _carouselItems.Add(ci.Type, ci);
	}

	public CarouselItem GetCarouselItem(CarouselType t) {
		CarouselItem item = null;
		_carouselItems.TryGetValue(t, out item);
		return item;
	}


	void FillItems(MetaObjectData m) {
		// ItemTypes is a comma-separated list of ItemType names, and empty segments are dropped,
		// so "" gives an empty Items list. Enum.Parse throws for a segment that is neither a
		// member name nor a number. A number outside the enum passes Parse but fails IsDefined and
		// is skipped, as is a type with no ItemData.
		var itemTypes = m.ItemTypes.Split(new char[]{','}, StringSplitOptions.RemoveEmptyEntries);
		m.Items = new List<ItemData>();
		foreach ( var tstr in itemTypes ) {
			ItemType it = (ItemType)Enum.Parse(typeof(ItemType), tstr);
			ItemData item;
			if ( Enum.IsDefined(typeof(ItemType), it) && _items.TryGetValue(it, out item) ) m.Items.Add(item);
		}
	}


	/// <summary>
	/// Appends to the existing lists rather than replacing them. Run it before UpdateDataFormat so
	/// these entries get indexed.
	/// </summary>
	public void LoadDataFromScene()
	{
		var worldMapParamsHolders = Scene.FindAll<RacingGenerationParamsHolder>();
		foreach ( var wm in worldMapParamsHolders ) RacingParams.Add(wm.Params);
		var treeParamsHolder = Scene.FindAll<TreeGenerationParamsHolder>();
		foreach ( var t in treeParamsHolder ) TreeParams.Add(t.Params);
		var distrHolders = Scene.FindAll<RacingObjectDistributionHolder>();
		foreach ( var d in distrHolders ) RacingDistributions.Add(d.Params);
	}

	/// <summary>
	/// Returns null for a type with no entry. This and GetMetaObjectData rely on UpdateDataFormat
	/// having built the dictionaries.
	/// </summary>
	public ItemData GetItemData(ItemType t) {
		ItemData item;
		_items.TryGetValue(t, out item);
		return item;
	}

	public MetaObjectData GetMetaObjectData(MetaObjectType t) {
		MetaObjectData moData;
		_metaObjects.TryGetValue(t, out moData);
		return moData;
	}

	public ComplexitySet GetSet(Complexity c) {
		// Linear scan that returns the first set with this Complexity, or null if none has it.
		foreach ( var set in ComplexitySets ) if ( set.Complexity == c ) return set;
		return null;
	}



	void TryInitTexts() {
		// The flag is set before filling, so this body runs only once per instance.
		if ( _textsInited ) return;
		_textsInited = true;
		_texts = new Dictionary<string, string>();
		foreach ( var t in Texts ) {
			// Keys are lowercased, and the first of any case-insensitive duplicate wins; only that
			// one is scanned for star digits. "Star1_a" and "star1_A" both become "star1_a", so
			// only the first value is kept.
			var newKey = t.Key.ToLowerInvariant();
			if ( !_texts.ContainsKey(newKey) ) {
				_texts.Add(newKey, t.Value);
				// for star texts
				var ms = STAR_TEXT_PATTERN.Matches(newKey);
				foreach ( Match m in ms ) {
					if ( m.Groups.Count > 1 ) {
						// Group 1 is exactly one digit, so int.Parse succeeds and val is 0 to 9.
						int val = int.Parse( m.Groups[1].Value );
						if ( !_starsTexts.ContainsKey(val) ) _starsTexts.Add(val, new List<string>());
						_starsTexts[val].Add(newKey);
					}
				}
			}
		}
	}
	/// <summary>
	/// Case-insensitive lookup. On a miss a warning is logged, and value ends as null, because
	/// TryGetValue writes the default over the empty string.
	/// </summary>
	public bool TryGetText(string key, out string value) {
		TryInitTexts();
		value = string.Empty; if ( Texts == null ) return false;
		var newKey = key.ToLowerInvariant();
		bool found = _texts.TryGetValue(newKey, out value);
		if ( !found ) Log.Warning("text '{0}' not found", newKey);
		return found;
	}
	/// <summary>
	/// Builds the lowercased dialog index on the first call. For ids that are equal ignoring case,
	/// the first dialog wins. A null id throws.
	/// </summary>
	public bool TryGetDialog(string id, out Dialog dialog) {
		if ( _dialogs == null ) {
			_dialogs = new Dictionary<string, Dialog>();
			foreach ( var d in Dialogs ) {
				var newKey = d.Id.ToLowerInvariant();
				if ( !_dialogs.ContainsKey(newKey) ) {
					_dialogs.Add(newKey, d);
				}
			}
		}
		return _dialogs.TryGetValue(id.ToLowerInvariant(), out dialog);
	}
	public AssistantAction GetAssistantAction(AssistantEvent ev) {
		AssistantAction act;
		// Returns null for an event with no entry. It needs UpdateDataFormat to have filled
		// _assitantData.
		if (_assitantData.TryGetValue(ev, out act)) return act;
		return null;
	}
}

}


////////////// метаобъекты


namespace App.Data { ////////////////////////////// break namespace

public class MetaObjectPoolItem
{
	public MetaObjectType Type;
}

public class MetaObjectData
{
	public MetaObjectType Type;
	public string Name;
	public string Description;
	public int Cost;
	public int K1;
	public string ItemTypes;
	public List<ItemData> Items;
}

}


////////////// вещи


namespace App.Data { ////////////////////////////// break namespace

public class ItemData
{
	public ItemType Type;
	public string Name;
	public string DescriptionGame;
	public string DescriptionFiction;
	public float Value1;
	public float Value2;
	public float Value3;
	public int PointsCost;
	public int TimeCost;
}

}


////////////// карусели


namespace App.Data { ////////////////////////////// break namespace

public class CarouselItem
{
	public CarouselType Type;
	public string Slides;
	public bool IsCycled;
	public bool ShowPageNumber;
	public string ButtonText;
}

}


////////////// текст, настройки, очки, наследственность, позиции и вес


namespace App.Data { ////////////////////////////// break namespace

public class ScoreItem
{
	public int Score;
	public float Value;
}

}


namespace App.Data { ////////////////////////////// break namespace

[Serializable]
public class RacingObjectDistribution
{
	public string Name;
	/// <summary>
	/// Percent weights whose defaults sum to 100. Fill divides by 100, so SpeedBonus 35 becomes
	/// 0.35 in Values.
	/// </summary>
	public float SpeedBonus = 35, LinearBonus = 15, RadialBonus = 15, VirusGates = 20, EmptySpace = 15;

	/// <summary>
	/// Kept out of serialization; Fill rebuilds it from the public fields.
	/// </summary>
	[NonSerialized]
	Dictionary<RacingObjectType, float> _values = new Dictionary<RacingObjectType, float>();
	public Dictionary<RacingObjectType, float> Values {
		get { return _values; }
	}

	/// <summary>
	/// Uses reflection over the public fields. Each field whose name parses, case-insensitively, as
	/// a RacingObjectType becomes a key; any other field, such as one failing the parse, is
	/// skipped. Clearing first lets repeated calls rebuild the map instead of throwing on duplicate
	/// keys.
	/// </summary>
	public void Fill() {
		Values.Clear();
		var fs = typeof(RacingObjectDistribution).GetFields();
		foreach ( var f in fs ) {
			RacingObjectType ot = RacingObjectType.None;
			bool isFail = false;
			try {
				ot = (RacingObjectType)Enum.Parse(typeof(RacingObjectType), f.Name, true);
			} catch {
				isFail = true;
			}
			// The field value is unboxed as float, so any field whose name matches an enum member
			// must be a float.
			if ( !isFail ) Values.Add( ot, (float)f.GetValue(this) / 100f );
		}
	}
}

}


namespace App.Data { ////////////////////////////// break namespace

public class ComplexitySet
{
	public int StartPointsValue;
	public int StartOutrunTimeValue;
	public Complexity Complexity;
	/// <summary>
	/// StaticData.UpdateDataFormat resolves these names into the three references below; an
	/// unmatched name leaves its reference null.
	/// </summary>
	public string TreeParamsName, RacingParamsName, RacingObjectDistributionName;
	public TreeGenerationParams TreeParams; // after fill from scene
	public RacingGenerationParams RacingParams;
	public RacingObjectDistribution RacingObjectDistribution;
}

}


namespace App.Data { ////////////////////////////// break namespace

public class ProgressItem
{
	public int Key;
	public float Value;
}

}


namespace App.Data { ////////////////////////////// break namespace

// hack to get arr of one property of objects in an array in xml
public class Text
{
	public Text(string key, string value) { Key = key; Value = value; }
	public string Key;
	public string Value;
}

}


namespace App.Data { ////////////////////////////// break namespace

public class AssistantAction
{
	public AssistantEvent Event;
	public AssistantExecutionType ExecType = AssistantExecutionType.Always;
	public string StartId;
	public string EndId;
	public DialogSequenceType PlayType; // по случайности или последовательно
	public DialogSequenceFreq PlayFreq; // как часто
	public float Value;
}


public class Dialog
{
	public string Id;
	public float Duration;
	public bool NoSound;
}


public class Settings
{
	public float OnCharDialogDuration;
	public float DialogSoundsBreakLength = .2f;
	public float PauseBeforeRestart = 2.0f;
	public float PauseBeforeRestartSmall = 9.0f;
	public int TotalShots;
	public bool IsFogRevealAffectVirus = true;
	public float CriticalTimeValue = 5f;
	public float RibosomeK1BoostPointsValue;
	public float LysosomeK1BoostTimeValue;
	public int StartTotalRequiredToUnlockExtremeMode;
}

}


namespace App.Data { ////////////////////////////// break namespace


[Serializable]
public class TreeGenerationParams
{
	public TreeGenerationParams() {
	}
	public string Name;

	[NonSerialized]
	[HideInInspector]
	public List<MetaObjectType> SpecialTypes = new List<MetaObjectType>() {MetaObjectType.Golgi, MetaObjectType.Centrosome};
	/// <summary>
	/// Path difficulty values; P2_VALUES lists the same three numbers in order.
	/// </summary>
	public const int PATH_EASY = 0; // простой
	public const int PATH_MEDIUM = 30; // средний
	public const int PATH_HARD = 60; // сложный
	public int[] P2_VALUES = new int[] {0, 30, 60};
	[Tooltip("Половина дорог от второго этапа к третьему имеет 50% шанс быть средними.")]
	public float ChanceFor2ndLineMedPaths = .5f;
	[Tooltip("Все дороги от первого этапа ко второму простые.")]
	public int FirstLineBranches;

	[Tooltip("Индекс строки с которой начинается ролл специальных органелл")]
	public int SpecialObjectsStartIndex = 3;
	[Tooltip("Индекс строки с которой начинается ролл тумана")]
	public int FogStartIndex = 3;
	[Tooltip("Туман появляется на любой стандартной органелле (кроме ядра) с шансом 33%")]
	public float FogChanceOnStandardObject = .33f;
	[Tooltip("Туман появляется на особых органеллах (Центрисома, Гольджи) с шансом 50% (и ролл по особым органеллам надо кидать первым)")]
	public float FogChanceOnSpecialObject = .5f;
	[Tooltip("Если на одной из органелл этого этапа уже нароллился туман, то наролл второго тумана имеет шанс 100% (20%)")]
	public float SecondFogChance = 1.0f;
	[Tooltip("Туман не может нароллиться более 2 раз за игру на 2 органеллах на одном этапе")]
	public int RowsWithDoubleFog = 2; // по ТЗ после этого туман не роллится
	[Tooltip("Индекс строки с которой начинается ролл вируса")]
	public int VirusStartIndex = 4;
	[Tooltip("Вирус появляется на любой органелле с туманом с шансом 50%")]
	public float VirusWithFogChance = .5f;
	[Tooltip("На открытой органелле (кроме ядра) вирус появляется с шансом 25%")]
	public float VirusNoFogChance = .25f;
	[Tooltip("Если на одной из органелл данного этапа уже нароллился вирус, то наролл второго вируса имеет шанс 100% (15%)")]
	public float SecondVirusChance = 1.0f;
	[Tooltip("Вирус не может нароллиться более 2 раз за игру на 2 органеллах на одном этапе")]
	public int RowsWithDoubleVirus = 2; // по ТЗ после этого вирус не роллится
	[Tooltip("Если игрок прибывает на органеллу, захваченную одиночным вирусом, то с его счета моментально списывается Z1 секунд.")]
	public int OutrunTimeDecreaseOnVirusObject = 5;
	public int MaxRows;
	[Tooltip("Тип первой органеллы.")]
	public MetaObjectType FirstObjectType = MetaObjectType.Ribosome;
	[Tooltip("Сложность финальной дороги")]
	public int FinalPathValue = TreeGenerationParams.PATH_HARD;
}

}


namespace App.Data { ////////////////////////////// break namespace

/// <summary>
/// Scene component that wraps one TreeGenerationParams so it can be edited in the inspector;
/// StaticData.LoadDataFromScene collects each holder's Params.
/// </summary>
public class TreeGenerationParamsHolder : MonoBehaviour
{
	public TreeGenerationParams Params;
}

}
