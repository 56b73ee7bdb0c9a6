/*
 * Asset of editor-only settings: icon folder paths, the preview models and transform offsets for
 * armor, helmets, hair and accessories, and level-editor values. Every field is serialized and
 * exposed only through a getter, so these members let code read the asset but never change it.
 */
using UnityEngine;

public class EditorSettings : ScriptableObject
{
    /// <summary>
    /// Position, rotation and scale applied to a model; the rotation is authored as Euler angles
    /// and handed out as a quaternion.
    /// </summary>
    [System.Serializable]
    public class TransformOffset
    {
        [SerializeField] private Vector3 _position;
        [SerializeField] private Vector3 _rotation;
        /// <summary>
        /// Defaults to one, so a new entry leaves a model's size unchanged instead of shrinking it
        /// to zero.
        /// </summary>
        [SerializeField] private Vector3 _scale = Vector3.one;

        public Vector3 Position
        {
            get
            {
                return _position;
            }
        }

        public Quaternion Rotation
        {
            get
            {
                // Built from the Euler angles on each read. Example: (0, 90, 0) gives a quarter
                // turn about Y.
                return Quaternion.Euler(_rotation);
            }
        }

        public Vector3 Scale
        {
            get
            {
                return _scale;
            }
        }
    }

    [SerializeField] private GameSetup _gameSetup;
    //EQUIPMENT EDITOR
    [Space]
    [SerializeField] private string _equipmentIconsPath;
    [SerializeField] private string _hairIconsPath;

    /// <summary>
    /// Each slot has a preview model, an offset for that model and an offset for the equipment
    /// placed on it; helmets add hair offsets and a container name.
    /// </summary>
    [SerializeField] private GameObject _armorModel;
    [SerializeField] private TransformOffset _armorModelOffset;
    [SerializeField] private TransformOffset _armorEquipmentOffset;

    [SerializeField] private GameObject _helmetModel;
    [SerializeField] private TransformOffset _helmetModelOffset;
    [SerializeField] private TransformOffset _helmetEquipmentOffset;
    [SerializeField] private TransformOffset _helmetModelHairOffset;
    [SerializeField] private TransformOffset _hairOffset;
    /// <summary>
    /// A name held as a string rather than as an object reference.
    /// </summary>
    [SerializeField] private string _helmetModelContainer;

    [SerializeField] private GameObject _accessoryModel;
    [SerializeField] private TransformOffset _accessoryModelOffset;
    [SerializeField] private TransformOffset _accessoryEquipmentOffset;

    //LEVEL EDITOR
    [SerializeField] private string _levelsPath;
    /// <summary>
    /// Typed as plain Object, so any asset can be assigned.
    /// </summary>
    [SerializeField] private Object _levelScript;
    /// <summary>
    /// This sits on the randomization field, so the inspector shows the header below the levels
    /// path and script, not above them.
    /// </summary>
    [Header("Level Editor")]
    [SerializeField] private float _statsGrowthRandomization;

    public string EquipmentIconsPath
    {
        get
        {
            return _equipmentIconsPath;
        }
    }

    public GameObject ArmorModel
    {
        get
        {
            return _armorModel;
        }
    }

    public GameObject HelmetModel
    {
        get
        {
            return _helmetModel;
        }
    }

    public string HelmetModelContainer
    {
        get
        {
            return _helmetModelContainer;
        }
    }

    public TransformOffset ArmorModelOffset
    {
        get
        {
            return _armorModelOffset;
        }
    }

    public TransformOffset HelmetModelOffset
    {
        get
        {
            return _helmetModelOffset;
        }
    }

    public TransformOffset HelmetEquipmentOffset
    {
        get
        {
            return _helmetEquipmentOffset;
        }
    }

    public GameObject AccessoryModel
    {
        get
        {
            return _accessoryModel;
        }
    }

    public TransformOffset AccessoryModelOffset
    {
        get
        {
            return _accessoryModelOffset;
        }
    }

    public TransformOffset AccessoryEquipmentOffset
    {
        get
        {
            return _accessoryEquipmentOffset;
        }
    }

    public string LevelsPath
    {
        get
        {
            return _levelsPath;
        }
    }

    public Object LevelScript
    {
        get
        {
            return _levelScript;
        }
    }

    public float StatsGrowthRandomization
    {
        get
        {
            return _statsGrowthRandomization;
        }
    }

    public GameSetup GameSetup
    {
        get
        {
            return _gameSetup;
        }
    }

    public string HairIconsPath
    {
        get
        {
            return _hairIconsPath;
        }
    }

    public TransformOffset HelmetModelHairOffset
    {
        get
        {
            return _helmetModelHairOffset;
        }
    }

    public TransformOffset HairOffset
    {
        get
        {
            return _hairOffset;
        }
    }

    public TransformOffset ArmorEquipmentOffset {
        get
        {
            return _armorEquipmentOffset;
        }
    }
}
