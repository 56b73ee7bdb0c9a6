using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Holds the world map's stages in order, each with its root object, camera limits and map points.
/// Refresh redraws every map point from the save data (reached levels and stars).
/// </summary>
public class MapStageManager : MonoBehaviour
{
    /// <summary>
    /// One part of the world map. MapManager keeps one stage's container active at a time.
    /// </summary>
    [Serializable]
    public class Stage
    {
        [SerializeField]
        private GameObject _container;
        /// <summary>
        /// Root of the stage; its x anchors the camera limits.
        /// </summary>
        public GameObject Container
        {
            get
            {
                return _container;
            }
        }

        [SerializeField]
        private float _leftLimit;
        /// <summary>
        /// Camera limit as an offset from the container's x; MapManager adds it.
        /// </summary>
        public float LeftLimit
        {
            get
            {
                return _leftLimit;
            }
        }

        [SerializeField]
        private float _rightLimit;
        /// <summary>
        /// Camera limit as an offset from the container's x; MapManager subtracts it.
        /// </summary>
        public float RightLimit
        {
            get
            {
                return _rightLimit;
            }
        }

        [SerializeField]
        private List<MapPoint> _mapPoints = new List<MapPoint>();
        /// <summary>
        /// The stage's points in level order.
        /// </summary>
        public List<MapPoint> MapPoints
        {
            get
            {
                return _mapPoints;
            }
        }
    }

    private static MapStageManager _instance;
    public static MapStageManager Instance
    {
        get
        {
            return _instance;
        }
    }

    [SerializeField]
    private Stage[] _stages = new Stage[0];
    public Stage[] Stages
    {
        get
        {
            return _stages;
        }
    }

    void Awake()
    {
        _instance = this;
    }

    void Start()
    {
        // The saved slot is loaded before the game scene, so the points can show it from the start.
        Refresh();
    }

    /// <summary>
    /// Updates every map point from the save data: points past GameData.MapLevel show as locked,
    /// reached ones show their stars.
    /// </summary>
    public void Refresh()
    {
        for (int q = 0; q < _stages.Length; q++)
        {
            foreach (MapPoint mapPoint in _stages[q].MapPoints)
            {
                mapPoint.Refresh();
            }
        }
    }
}
