/*
 * Samples a smoothed frame rate once a second into a report keyed by context: map or fight, stage,
 * weather and the saved resolution setting. Start subscribes to fight start, return to map and
 * save events, and each of these switches the current report through SwitchReport, which first
 * writes the file. WriteReport sorts every report that has samples by its Quality value and by
 * kind: map, fight with "Day" weather, or fight with other weather. It merges each report's top,
 * bottom and average into FpsGroup accumulators and overwrites one text file under
 * persistentDataPath. Writes also happen after 30 seconds of scaled time without one, and when the
 * app pauses.
 */
using System.Collections.Generic;
using UnityEngine;

public class PerformanceReport : MonoBehaviour
{
    /// <summary>
    /// Countdown in seconds to the next periodic write; every WriteReport resets it to
    /// _reportWriteFrequency.
    /// </summary>
    private float _currentWriteFrequency;
    private readonly float _reportWriteFrequency = 30;

    /// <summary>
    /// Seconds of scaled time between FPS samples.
    /// </summary>
    float UpdateFrequency = 1.0f;
    private float timer;
    /// <summary>
    /// Smoothed frame time: each frame moves it 10% of the way toward the latest Time.deltaTime.
    /// </summary>
    private float deltaTime;
    /// <summary>
    /// Keyed by ReportData.Id, so returning to the same context adds samples to the same report.
    /// </summary>
    private Dictionary<string, ReportData> _reports = new Dictionary<string, ReportData>();
    private ReportData _currentReport;
    private WeatherManager _weather;

    private string _reportOutputPath;


    [System.Serializable]
    public class FpsGroup
    {
        /// <summary>
        /// Each new value is averaged with the previous result, so recent values weigh more: 60
        /// then 30 gives 45, then another 30 gives 37 (integer division).
        /// </summary>
        private int _averageFps;
        /// <summary>
        /// Start values that the first SetFps replaces for any reading between -1 and 1000.
        /// </summary>
        private int _topFps = -1;
        private int _bottomFps = 1000;

        public int TopFps
        {
            get
            {
                return _topFps;
            }
        }
        public int BottomFps
        {
            get
            {
                return _bottomFps;
            }
        }
        public int AverageFps
        {
            get
            {
                return _averageFps;
            }
        }

        public void SetFps(float fps)
        {
            if (fps > _topFps)
                _topFps = (int)fps;

            if (fps < _bottomFps)
                _bottomFps = (int)fps;

            // An average of 0 is read as "no samples", so after a reading that truncates to 0, the
            // next one starts the average afresh.
            if (_averageFps == 0)
            {
                _averageFps = (int)fps;
            }
            else
            {
                _averageFps = (_averageFps + (int)fps) / 2;
            }
        }

        /// <summary>
        /// Used when merging reports, so a group keeps the widest range seen across them.
        /// </summary>
        public void SetTop(float fps)
        {
            if (fps > _topFps)
                _topFps = (int)fps;
        }

        public void SetBottom(float fps)
        {
            if (fps < _bottomFps)
                _bottomFps = (int)fps;
        }
    }

    [System.Serializable]
    public class ReportData
    {
        public enum reportType
        {
            Map = 0,
            Fight = 1
        }

        private string _id;
        private string _stage;
        private string _weather;
        private FpsGroup _fpsData;
        private int _quality;
        private reportType _reportType;

        public ReportData(reportType type, string stage, string weather, int quality)
        {
            // Must build the key the same way SwitchReport builds reportId, or lookups never find an
            // existing report.
            _id = type.ToString() + stage + weather + quality;
            _stage = stage;
            _weather = weather;
            _quality = quality;
            _reportType = type;
            _fpsData = new FpsGroup();
        }

        public string Id
        {
            get
            {
                return _id;
            }
        }
        public string Stage
        {
            get
            {
                return _stage;
            }
        }
        public string Weather
        {
            get
            {
                return _weather;
            }
        }
        public FpsGroup FpsData
        {
            get
            {
                return _fpsData;
            }
        }
        public int Quality
        {
            get
            {
                return _quality;
            }
        }
        public reportType ReportType
        {
            get
            {
                return _reportType;
            }
        }

        /// <summary>
        /// Feeds one sample into this report's FpsGroup.
        /// </summary>
        public void SetFps(float fps)
        {
            _fpsData.SetFps(fps);
        }
    }

    void Start()
    {
        UFE.OnGameBegin += UFE_OnGameBegin;
        MapManager.Instance.OnBackToMap += StateFromMap;
        SaveManager.Instance.OnSave += StateFromSave;
        _weather = FindObjectOfType<WeatherManager>();

        _currentWriteFrequency = _reportWriteFrequency;
        _reportOutputPath = Application.persistentDataPath + "/PerformanceReport.txt";

        StateFromMap();
    }

    private void UFE_OnGameBegin(CharacterInfo player1, CharacterInfo player2, StageOptions stage)
    {
        SwitchReport(ReportData.reportType.Fight);
    }
    private void StateFromSave()
    {
        if (GameManager.Instance.GameLocation == GameSetup.levels.map)
            StateFromMap();
    }
    private void StateFromMap()
    {
        SwitchReport(ReportData.reportType.Map);
    }

    private void SwitchReport(ReportData.reportType reportType)
    {
        // Writes the data gathered so far before the current report changes.
        WriteReport();

        string stageName = string.Empty;
        string weather = string.Empty;
        // The saved resolution setting serves as the quality bucket.
        int quality = SaveManager.Instance.GlobalData.Resolution;

        // Map reports leave stage and weather empty, so all map time at one quality shares one
        // report.
        if (reportType == ReportData.reportType.Fight)
        {
            stageName = UFE.GetStage().stageName;
            if (_weather.CurrentWeather)
            {
                weather = _weather.CurrentWeather.Name;
            }
        }

        // A fight on stage "Arena" in weather "Rain" at quality 2 gives "FightArenaRain2".
        string reportId = reportType.ToString() + stageName + weather + quality;
        // On a miss TryGetValue leaves _currentReport null, and the new report replaces it.
        if (!_reports.TryGetValue(reportId, out _currentReport))
        {
            ReportData newReport = new ReportData(reportType, stageName, weather, quality);
            _reports.Add(newReport.Id, newReport);
            _currentReport = newReport;
        }
    }

    private void WriteReport()
    {
        _currentWriteFrequency = _reportWriteFrequency;

        string reportText = string.Empty;

        // Fresh groups on each call, so the file is rebuilt from all reports every time rather
        // than appended to.
        FpsGroup fpsAverageQualHigh = new FpsGroup();
        FpsGroup fpsAverageQualMed = new FpsGroup();
        FpsGroup fpsAverageQualLow = new FpsGroup();
        FpsGroup fpsWeatherQualHigh = new FpsGroup();
        FpsGroup fpsWeatherQualMed = new FpsGroup();
        FpsGroup fpsWeatherQualLow = new FpsGroup();
        FpsGroup fpsDayQualHigh = new FpsGroup();
        FpsGroup fpsDayQualMed = new FpsGroup();
        FpsGroup fpsDayQualLow = new FpsGroup();
        FpsGroup fpsMenuQualHigh = new FpsGroup();
        FpsGroup fpsMenuQualMed = new FpsGroup();
        FpsGroup fpsMenuQualLow = new FpsGroup();

        foreach (KeyValuePair<string, ReportData> report in _reports)
        {
            // A report with no samples yet has a zero average, which would halve the groups'.
            if (report.Value.FpsData.AverageFps == 0) continue;

            FpsGroup qualityGroup = null;
            FpsGroup specialGroup = null;

            // Quality 1 feeds the ...Med groups, 2 the ...High groups, and any other value the
            // ...Low groups.
            if (report.Value.Quality == 1)
            {
                qualityGroup = fpsAverageQualMed;
                if (report.Value.ReportType == ReportData.reportType.Fight)
                {
                    // Only the exact string "Day" counts as clear; any other name, including the
                    // empty one used when no weather is active, goes to the weather group.
                    if (report.Value.Weather == "Day")
                    {
                        specialGroup = fpsDayQualMed;
                    }
                    else
                    {
                        specialGroup = fpsWeatherQualMed;
                    }
                }
                else if (report.Value.ReportType == ReportData.reportType.Map)
                {
                    specialGroup = fpsMenuQualMed;
                }
            }
            else if (report.Value.Quality == 2)
            {
                qualityGroup = fpsAverageQualHigh;
                if (report.Value.ReportType == ReportData.reportType.Fight)
                {
                    if (report.Value.Weather == "Day")
                    {
                        specialGroup = fpsDayQualHigh;
                    }
                    else
                    {
                        specialGroup = fpsWeatherQualHigh;
                    }
                }
                else if (report.Value.ReportType == ReportData.reportType.Map)
                {
                    specialGroup = fpsMenuQualHigh;
                }
            }
            else
            {
                qualityGroup = fpsAverageQualLow;
                if (report.Value.ReportType == ReportData.reportType.Fight)
                {
                    if (report.Value.Weather == "Day")
                    {
                        specialGroup = fpsDayQualLow;
                    }
                    else
                    {
                        specialGroup = fpsWeatherQualLow;
                    }
                }
                else if (report.Value.ReportType == ReportData.reportType.Map)
                {
                    specialGroup = fpsMenuQualLow;
                }
            }

            // The group takes the report's extremes, then folds its average into the group's
            // running average.
            qualityGroup.SetTop(report.Value.FpsData.TopFps);
            qualityGroup.SetBottom(report.Value.FpsData.BottomFps);
            qualityGroup.SetFps(report.Value.FpsData.AverageFps);

            specialGroup.SetTop(report.Value.FpsData.TopFps);
            specialGroup.SetBottom(report.Value.FpsData.BottomFps);
            specialGroup.SetFps(report.Value.FpsData.AverageFps);
        }

        // A section is printed only for groups with a non-zero average.
        reportText += "-----------Overall FPS:--------------";
        if (fpsAverageQualLow.AverageFps > 0)
        {
            reportText += "\n\n--------High Quality:-----------\n";
            AppendFpsData(fpsAverageQualLow, ref reportText);
        }
        if (fpsAverageQualMed.AverageFps > 0)
        {
            reportText += "\n\n--------Medium Quality:-----------\n";
            AppendFpsData(fpsAverageQualMed, ref reportText);
        }
        if (fpsAverageQualHigh.AverageFps > 0)
        {
            reportText += "\n\n--------Low Quality:-----------\n";
            AppendFpsData(fpsAverageQualHigh, ref reportText);
        }

        reportText += "\n\n\n-----------Fight FPS:--------------";
        // Both lines print when either group has data; AppendFpsData leaves the empty one blank
        // after its label.
        if (fpsDayQualLow.AverageFps > 0 || fpsWeatherQualLow.AverageFps > 0)
        {
            reportText += "\n\n--------High Quality:-----------\n";
            reportText += "Clear: ";
            AppendFpsData(fpsDayQualLow, ref reportText);
            reportText += "\nWeather: ";
            AppendFpsData(fpsWeatherQualLow, ref reportText);
        }
        if (fpsDayQualMed.AverageFps > 0 || fpsWeatherQualMed.AverageFps > 0)
        {
            reportText += "\n\n--------Medium Quality:-----------\n";
            reportText += "Clear: ";
            AppendFpsData(fpsDayQualMed, ref reportText);
            reportText += "\nWeather: ";
            AppendFpsData(fpsWeatherQualMed, ref reportText);
        }
        if (fpsDayQualHigh.AverageFps > 0 || fpsWeatherQualHigh.AverageFps > 0)
        {
            reportText += "\n\n--------Low Quality:-----------\n";
            reportText += "Clear: ";
            AppendFpsData(fpsDayQualHigh, ref reportText);
            reportText += "\nWeather: ";
            AppendFpsData(fpsWeatherQualHigh, ref reportText);
        }

        reportText += "\n\n\n-----------Map FPS:--------------";
        if (fpsMenuQualLow.AverageFps > 0)
        {
            reportText += "\n\n--------High Quality:-----------\n";
            AppendFpsData(fpsMenuQualLow, ref reportText);
        }
        if (fpsMenuQualMed.AverageFps > 0)
        {
            reportText += "\n\n--------Medium Quality:-----------\n";
            AppendFpsData(fpsMenuQualMed, ref reportText);
        }
        if (fpsMenuQualHigh.AverageFps > 0)
        {
            reportText += "\n\n--------Low Quality:-----------\n";
            AppendFpsData(fpsMenuQualHigh, ref reportText);
        }

        // Replaces the whole file each time.
        System.IO.File.WriteAllText(_reportOutputPath, reportText);
    }

    void AppendFpsData(FpsGroup fpsData, ref string reportText)
    {
        if (fpsData.AverageFps > 0)
        {
            reportText += "Top FPS: " + fpsData.TopFps + ", Bottom FPS: " + fpsData.BottomFps + ", Average FPS: " + fpsData.AverageFps;
        }
    }

    /// <summary>
    /// Writes on pause so the latest data is on disk even if the app is not resumed.
    /// </summary>
    void OnApplicationPause(bool pause)
    {
        if (pause)
        {
            WriteReport();
        }
    }

    void Update()
    {
        timer += Time.deltaTime;
        deltaTime += (Time.deltaTime - deltaTime) * 0.1f;

        if (timer >= UpdateFrequency)
        {
            timer = 0.0f;

            if (_currentReport != null)
            {
                // A smoothed frame time of 0.0164 s gives about 61 FPS.
                float fps = 1.0f / deltaTime;
                _currentReport.SetFps(fps);
            }
        }

        // Both timers use scaled time, so with Time.timeScale at 0 neither sampling nor periodic
        // writes advance.
        _currentWriteFrequency -= Time.deltaTime;
        if (_currentWriteFrequency <= 0)
        {
            WriteReport();
        }
    }
}
