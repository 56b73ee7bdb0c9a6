/*
 * A Unity ScriptableObject asset that holds the game's content tables, filled in through the
 * inspector and exposed through getter-only properties. Nested serializable classes describe the
 * settings for each entry in those tables. Lookup methods scan or index the arrays. Class and rank
 * lookups return the first match or null, equipment is found directly by array position, and
 * crystals use a one-based id in which zero means none. Nothing here modifies data at runtime, but
 * the properties return the arrays themselves, so callers can change their elements.
 */
using System;
using UnityEngine;
using UnityEngine.SceneManagement;

/// <summary>
/// No code in this class assigns the serialized fields; they are only read through the properties
/// below.
/// </summary>
public class GameDatabase : ScriptableObject {
	[SerializeField]
	[EquipmentData(false)]
	private EquipmentData[] _equipments;
	/// <summary>
	/// An entry's position in this array is the id that GetEquipmentById takes.
	/// </summary>
	public EquipmentData[] Equipments { get { return _equipments; } }

	[SerializeField]
	private Hair[] _hairStyles;

	[Space]
	[SerializeField]
	private MapPointLevel[] _levels;
	public MapPointLevel[] Levels { get { return _levels; } }


	[Space]
	[SerializeField]
	private GlobalInfo _ufeConfig;
	public GlobalInfo UfeConfig { get { return _ufeConfig; } }

	[Space]
	[SerializeField]
	private CharacterClassSettings[] _classes;
	public CharacterClassSettings[] Classes { get { return _classes; } }

	[Space]
	[SerializeField]
	private AIInstructionsSetExtended[] _AIs;
	public AIInstructionsSetExtended[] AIs { get { return _AIs; } }

	/// <summary>
	/// This array must hold at least one entry, because GetRandomHair indexes into it without a
	/// length check.
	/// </summary>
	public Hair[] HairStyles { get { return _hairStyles; } }

	[Space]
	[SerializeField]
	private IAPProduct[] _iapProducts;
	public IAPProduct[] IapProducts { get { return _iapProducts; } }

	[Space]
	[SerializeField]
	private RankSettings[] _ranks;
	public RankSettings[] Ranks { get { return _ranks; } }

	[Space]
	[SerializeField]
	private BossSettings[] _bosses;
	public BossSettings[] Bosses { get { return _bosses; } }

	[Space]
	[SerializeField]
	private Weather[] _weathers;
	public Weather[] Weathers { get { return _weathers; } }


	[Space]
	[SerializeField]
	private RangeEquimentSettings[] _rankEquipments;
	public RangeEquimentSettings[] RangeEquipments { get { return _rankEquipments; } }

	[Space]
	[SerializeField]
	private Crystal[] _crystals;
	/// <summary>
	/// Array order defines crystal ids: the element at index i has id i + 1, and id 0 is reserved
	/// for "not found".
	/// </summary>
	public Crystal[] Crystals { get { return _crystals; } }

	[Serializable]
	public class CharacterClassSettings {
		[SerializeField]
		private string _name;
		public string Name { get { return _name; } }
		
		[SerializeField]
		private GameSetup.characterClass _class;
		public GameSetup.characterClass Class { get { return _class; } }

		[SerializeField]
		private CharacterInfo _characterInfo;
		public CharacterInfo CharacterInfo { get { return _characterInfo; } }

		[SerializeField]
		private RuntimeAnimatorController _animation;
		public RuntimeAnimatorController Animation { get { return _animation; } }

		[SerializeField]
		private EquipmentSet _defaultEquipment;
		public EquipmentSet DefaultEquipment { get { return _defaultEquipment; } }
		
		[Space]
		[Header("Info")]
		[SerializeField]
		[TextArea(1, 2)]
		private string _passiveDescription;
		public string PassiveDescription { get { return _passiveDescription; } }

		[SerializeField]
		[TextArea(1, 2)]
		private string _skill1Description;
		public string Skill1Description { get { return _skill1Description; } }

		[SerializeField]
		[TextArea(1, 2)]
		private string _skill2Description;
		public string Skill2Description { get { return _skill2Description; } }

		[SerializeField]
		[TextArea(1, 2)]
		private string _ultraDescription;
		public string UltraDescription { get { return _ultraDescription; } }

		[SerializeField]
		private EquipmentSet _tutorialEquipment;
		public EquipmentSet TutorialEquipment { get { return _tutorialEquipment; } }

		[Space]
		[Header("UI")]
		[SerializeField]
		private Sprite _skill1Icon;
		public Sprite Skill1Icon { get { return _skill1Icon; } }

		[SerializeField]
		private Sprite _skill2Icon;
		public Sprite Skill2Icon { get { return _skill2Icon; } }

		[SerializeField]
		private Sprite _ultraIcon;
		public Sprite UltraIcon { get { return _ultraIcon; } }

		[SerializeField]
		private Sprite _ultraBossIcon;
		public Sprite UltraBossIcon { get { return _ultraBossIcon; } }
	}

	[Serializable]
	public class BossSettings {
		[SerializeField]
		private CharacterInfo _character;
		public CharacterInfo Character { get { return _character; } }

		[SerializeField]
		[UFEAI]
		private int _ai;
		public int Ai { get { return _ai; } }

		/// <summary>
		/// New entries created in the inspector start with the FuzzyAI engine.
		/// </summary>
		[SerializeField]
		private AIEngine _aiEngine = AIEngine.FuzzyAI;
		public AIEngine AiEngine { get { return _aiEngine; } }

		[SerializeField]
		[Tooltip("Don't use weight nor stun resistance for this character")]
		private bool _noWeight;
		public bool NoWeight { get { return _noWeight; } }
	}

	[Serializable]
	public class RankSettings {
		[SerializeField]
		[SquaredImage(64f)]
		private Sprite _icon;
		public Sprite Icon { get { return _icon; } }

		[SerializeField]
		private EquipmentData.rank _rank;
		public EquipmentData.rank Rank { get { return _rank; } }

		[SerializeField]
		private Color _color;
		public Color Color { get { return _color; } }

		[SerializeField]
		private int _strengthPoints;
		public int StrengthPoints { get { return _strengthPoints; } }
	}

	[Serializable]
	public class RangeEquimentSettings {
		[SerializeField]
		private int _minStrengthPoints;

		[SerializeField]
		private int _maxStrengthPoints;
		public int MinStrengthPoints { get { return _minStrengthPoints; } }
		public int MaxStrengthPoints { get { return _maxStrengthPoints; } }

		/// <summary>
		/// Unity applies Range to each element of an array, so every chance is clamped to 0..1 in
		/// the inspector.
		/// </summary>
		[SerializeField]
		[Range(0, 1)]
		private float[] _rankChances;
		public float[] RankChances { get { return _rankChances; } }
	}

	public enum stat { Health, Damage, Armor, Critical, LifeSteal, Cooldown }


	/// <summary>
	/// Linear scan that stops at the first entry whose Class matches, so any later duplicate for
	/// the same class is never returned. The result is null when no entry matches, so callers must
	/// check it before use.
	/// </summary>
	public CharacterClassSettings GetClassData(GameSetup.characterClass characterClass) {
		CharacterClassSettings classData = null;
		for (int i = 0; i < _classes.Length; i++) {
			CharacterClassSettings charClass = _classes[i];
			if (charClass.Class == characterClass) {
				classData = charClass;
				break;
			}
		}
		return classData;
	}

	/// <summary>
	/// Works like GetClassData but scans through the Ranks property: the first matching rank wins,
	/// and the result is null when none matches.
	/// </summary>
	public RankSettings GetRankData(EquipmentData.rank rank) {
		RankSettings rankData = null;
		for (int i = 0; i < Ranks.Length; i++) {
			RankSettings rankSet = Ranks[i];
			if (rankSet.Rank == rank) {
				rankData = rankSet;
				break;
			}
		}
		return rankData;
	}

	[Serializable]
	public class IAPProduct {
		[SerializeField]
		private string _name;
		public string Name { get { return _name; } }

		[SerializeField]
		private string _id;
		public string Id { get { return _id; } }

		[SerializeField]
		private string _appleId;
		public string AppleId { get { return _appleId; } }

		[SerializeField]
		private string _googleId;
		public string GoogleId { get { return _googleId; } }

		[SerializeField]
		private GameSetup.Price _price;
		public GameSetup.Price Price { get { return _price; } }

		[SerializeField]
		private Sprite _icon;
		public Sprite Icon { get { return _icon; } }

		[SerializeField]
		[TextArea]
		private string _description;
		public string Description { get { return _description; } }

		[SerializeField]
		private bool _isOffer;
		public bool IsOffer { get { return _isOffer; } }

		[SerializeField]
		private ChestReward _chestGift;
		public ChestReward ChestGift { get { return _chestGift; } }

		[SerializeField]
		[Tooltip("Used as default value when no Internet")]
		private int _purchaseCost;
		public int PurchaseCost { get { return _purchaseCost; } }
	}

	/// <summary>
	/// The id is a zero-based array index, and any value outside 0..Length-1 gives null instead of
	/// throwing. For example, with 10 equipments, ids 0 to 9 return an entry, while 10 or -1 return
	/// null.
	/// </summary>
	public EquipmentData GetEquipmentById(int id) {
		EquipmentData eqData = null;
		if (id < Equipments.Length && id >= 0) {
			eqData = Equipments[id];
		}
		return eqData;
	}

	/// <summary>
	/// Returns the one-based position of the first matching element, or 0 when the crystal is not
	/// in the array. For example, a match at index 2 gives id 3.
	/// </summary>
	public int GetCrystalId(Crystal crystal) {
		int id = 0;
		for (int i = 0; i < Crystals.Length; i++) {
			if (Crystals[i] == crystal) {
				id = i + 1;
				break;
			}
		}
		return id;
	}

	/// <summary>
	/// This is the inverse of GetCrystalId: ids 1..Length map to index id - 1. Id 0, negative ids
	/// and ids above Length return null, so id 3 gives Crystals[2].
	/// </summary>
	public Crystal GetCrystalById(int crystalId) {
		Crystal crystal = null;
		if (crystalId > 0 && crystalId <= Crystals.Length) {
			crystal = Crystals[crystalId - 1];
		}
		return crystal;
	}

	public Hair GetRandomHair() {
		// The integer overload of Random.Range excludes its upper bound, so the index always falls
		// within 0..Length-1.
		return HairStyles[UnityEngine.Random.Range(0, HairStyles.Length)];
	}
}
