/*
 * Runs a series of CPU-versus-CPU matches between two configured classes and writes each match
 * winner, then a final summary, to a text file. Start empties the file, subscribes to
 * UFE.OnGameEnds and sets up the first match. Each game end counts the match and may raise the
 * strength. RoundEnd then logs the winner, ends the game and sets up the next match, until _rounds
 * matches have ended. The stats generated from the current strength go to both fighters. Update
 * adds up real time for the summary.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class FightReporter : MonoBehaviour
{

    [SerializeField]
    private int _startStrenght = 1000;
    [SerializeField]
    private int _strenghtGrowth = 500;
    [SerializeField]
    private int _roundsGrowth = 5;

    [SerializeField]
    private PlayerData _player1;
    [SerializeField]
    private PlayerData _player2;

    [UFEStage]
    [Space]
    [SerializeField]
    private string _stage;
    [SerializeField]
    private int _rounds = 100;
    [SerializeField]
    private float _simulationSpeed = 2;
    private int _currentRoundLoop;
    private int _currentStrength;
    [SerializeField]
    private string _reportOutputPath;
    private string _fileName;
    private int _currentRound;
    private GameDatabase.CharacterClassSettings _playerSettings1;
    private GameDatabase.CharacterClassSettings _playerSettings2;

    private int _player1Wins;
    private int _player2Wins;

    private float _simulationTime;
    /// <summary>
    /// Strength the current match was set up with, used for its report line.
    /// </summary>
    private int _matchStrength;

    // Use this for initialization
    void Start()
    {
        _playerSettings1 = GameManager.Instance.GameSetup.Database.GetClassData(_player1.PlayerClass);
        _playerSettings2 = GameManager.Instance.GameSetup.Database.GetClassData(_player2.PlayerClass);
        // Class names "A" and "B" give "A vs B.txt".
        _fileName = _playerSettings1.Name + " vs " + _playerSettings2.Name + ".txt";

        // Creates or empties the report, so each run starts from a blank file.
        System.IO.File.WriteAllText(_reportOutputPath + _fileName, string.Empty);

        UFE.OnGameEnds += UFE_OnGameEnds;
        _currentStrength = _startStrenght;

        SetupNewMatch();
    }

    void OnDestroy()
    {
        // The event is static, so the handler goes with the reporter.
        UFE.OnGameEnds -= UFE_OnGameEnds;
    }

    public void SetupNewMatch()
    {
        GameManager.Instance.CustomEquipment = _player1.Equipment;
        // The same generated stats go to both sides: to player 2 through the map point info and to
        // player 1 through CustomUpgrade.
        StatsUpgrade playerUpgrades = GameManager.Instance.GameSetup.GenerateStats(_currentStrength);
        _matchStrength = _currentStrength;
        // Random.Range with int bounds excludes the upper bound, so any drawn index is valid for a
        // non-empty array.
        Hair randomHair = GameManager.Instance.GameSetup.Database.HairStyles[UnityEngine.Random.Range(0, GameManager.Instance.GameSetup.Database.HairStyles.Length)];

        MapPoint.MapPointInfo mapPointInfo = new MapPoint.MapPointInfo(
            MapPoint.MapPointInfo.levelType.Test,               //Level type
            0,                                                  //Avatar id
            _player2.PlayerClass,                               //Character class
            null,                                               //HUD file
            0,
            0,                                                  //Max level
            UnityEngine.Random.ColorHSV(),                      //Clothing color
            UnityEngine.Random.ColorHSV(),                      //Hair color
            _player2.Equipment.Helmet,                          //Forced helmet
            _player2.Equipment.LeftWeapon,                      //Forced left hand weapon
            _player2.Equipment.RightWeapon,                     //Forced right hand weapon
            _player2.Equipment.Armor,                           //Forced armor
            _player2.Equipment.Accessory,                       //Forced accessory
            playerUpgrades,                                         //Character player upgrades
            2,                                                  //CPU intelligence
            randomHair,
            UnityEngine.Random.ColorHSV(),
            string.Empty,                                             //Skin id
            AIEngine.BananaAI                                        //AI engine
        );

        GameManager.Instance.CustomEquipment = _player1.Equipment;
        GameManager.Instance.CustomUpgrade = playerUpgrades;
        GameManager.Instance.SetupMatch(mapPointInfo, _player1.PlayerClass, false);

        UFE.SetPlayer1(_playerSettings1.CharacterInfo);
        UFE.SetPlayer2(_playerSettings2.CharacterInfo);
        // Both sides are CPU-controlled, so matches run without input.
        UFE.SetCPU(1, true);
        UFE.SetCPU(2, true);
        UFE.SetStage(_stage);
        // One round per game makes each OnGameEnds call one logged match.
        UFE.config.roundOptions.totalRounds = 1;
        UFE.config.gameSpeed = _simulationSpeed;
        UFE.gameMode = GameMode.None;
        StartCoroutine(beginGame());
    }

    private void UFE_OnGameEnds(CharacterInfo winner, CharacterInfo loser)
    {
        _currentRound++;
        // With the defaults (growth every 5), the counter first passes 5 after match 6. So matches
        // 1–6 use the start strength, and each later block of five uses 500 more: matches 7–11 at
        // 1500, 12–16 at 2000.
        _currentRoundLoop++;
        if (_currentRoundLoop > _roundsGrowth)
        {
            // The growth is applied before RoundEnd sets up the next match; RoundEnd logs the
            // strength the ended match was fought at.
            _currentStrength += _strenghtGrowth;
            _currentRoundLoop = 1;
        }

        // Below _rounds another match is set up; the last call logs without continuing and then
        // writes the summary.
        if (_currentRound < _rounds)
        {
            RoundEnd(winner, loser, true);
        }
        else
        {
            RoundEnd(winner, loser, false);

            string result = string.Empty;
            result += "Simulation time: " + _simulationTime;
            result += ", Simulation speed: " + _simulationSpeed;
            result += ", Simulation rounds: " + _rounds;
            result += "\nResults:\n";
            result += _playerSettings1.Name + " wins: " + _player1Wins + "\n";
            result += _playerSettings2.Name + " wins: " + _player2Wins;

            GameDatabase.CharacterClassSettings winnerSettings = null;
            int winnerRounds = 0;
            int loserRounds = 0;
            // A tie falls to the else branch, naming player 2 the winner with a 0% ratio.
            if (_player1Wins > _player2Wins)
            {
                winnerSettings = _playerSettings1;
                winnerRounds = _player1Wins;
                loserRounds = _player2Wins;
            }
            else
            {
                winnerSettings = _playerSettings2;
                winnerRounds = _player2Wins;
                loserRounds = _player1Wins;
            }

            // Winning 60 to 40 gives (1 - 40/60) * 100 = 33.3, truncated to 33.
            int ratio = (int)((1 - ((float)loserRounds / winnerRounds)) * 100);
            result += "\nWinner: " + winnerSettings.Name + ", Ratio: " + ratio + "%";

            System.IO.File.AppendAllText(_reportOutputPath + _fileName, result);
        }
    }

    private void RoundEnd(CharacterInfo winner, CharacterInfo loser, bool continueNext)
    {
        GameDatabase.CharacterClassSettings winnerSettings = null;
        if (winner.playerNum == 1)
        {
            _player1Wins++;
            winnerSettings = _playerSettings1;
        }
        else if (winner.playerNum == 2)
        {
            _player2Wins++;
            winnerSettings = _playerSettings2;
        }

        // Each line is appended as soon as its match ends, so a stopped run keeps every match
        // logged so far.
        System.IO.File.AppendAllText(_reportOutputPath + _fileName, "Round " + _currentRound + " winner: " + winnerSettings.Name
         + " (Strenght " + _matchStrength + ")\n");

        // Ends the current game before SetupNewMatch prepares the next one.
        UFE.EndGame(true);

        if (continueNext)
        {
            SetupNewMatch();
        }
    }

    private IEnumerator beginGame()
    {
        // WaitForSeconds follows Time.timeScale, so this is two seconds of scaled time.
        yield return new WaitForSeconds(2);
        UFE.StartGame(false);
    }

    private void Update()
    {
        // Counts real seconds whatever the game speed, once per frame.
        _simulationTime += Time.unscaledDeltaTime;
    }

    /// <summary>
    /// Inspector settings for one side. Player 1's equipment goes to CustomEquipment; player 2's
    /// fills the forced equipment fields of the map point info.
    /// </summary>
    [System.Serializable]
    public class PlayerData
    {
        [SerializeField]
        private GameSetup.characterClass _playerClass;
        [SerializeField]
        private EquipmentSet _equipment;

        public GameSetup.characterClass PlayerClass
        {
            get
            {
                return _playerClass;
            }
        }
        public EquipmentSet Equipment
        {
            get
            {
                return _equipment;
            }
        }
    }
}
