/*
 * Builds the ending comic strip asset and wires the map, popups, result screen, boost panel, video
 * reward and tutorial into the scene. CreateMatchAssets keeps the comic in EndingComic, and
 * BuildMatchScreens later hands that same asset to the scene game manager as its last-level comic,
 * so the asset step must run first. BuildMatchScreens finds the MapManager and UIManager under the
 * canvas, reads their fields through Inspector.Get and attaches buttons to their methods. Popups
 * and panels are hidden once wired, and the tutorial overlay is switched on at the end.
 */
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

/// <summary>
/// Unity's part of the map and matches: the map HUD and taps on map points, the level info, offer
/// and level-up popups, the result screen's buttons, the pre-fight boost panel, the video reward
/// button, the ending comic strip and the tutorial overlay of the tutorial fight.
/// </summary>
public partial class GameScene
{
    /// <summary>
    /// Filled by CreateMatchAssets; it is null until then.
    /// </summary>
    public ComicStripData EndingComic;

    partial void CreateMatchAssets()
    {
        // The comic strip prefab: a panel template under a container, the fade image and the text.
        ComicStrip strip = (ComicStrip)Inspector.Prefab(typeof(ComicStrip), "Comic Strip");
        GameObject panels = Child(strip.transform, "Panels");
        ComicPanel template = Inspector.Wire(new GameObject("Panel").AddComponent<ComicPanel>());
        template.transform.SetParent(panels.transform);
        AddButton(template.gameObject, template.Next);
        Inspector.Set(strip, "_panelTemplate", template);
        ((TextMeshProUGUI)Inspector.Get(strip, "_text")).gameObject.AddComponent<CanvasGroup>();

        // Strip settings: return to the map when it finishes, use a transition speed of 2, and
        // show two pages.
        ComicStripData.StripData info = new ComicStripData.StripData();
        Inspector.Set(info, "_finishAction", ComicStripData.finishAction.BackToMap);
        Inspector.Set(info, "_transitionSpeed", 2f);
        Inspector.Set(info, "_panels", new ComicStripData.StripData.PanelData[]
        {
            ComicPage("The last guardian falls.", "The kingdom is free."),
            ComicPage("Your journey ends here."),
        });
        ResourceAsset prefab = new ResourceAsset();
        Inspector.Set(prefab, "_asset", strip.gameObject);
        EndingComic = Asset<ComicStripData>("Ending Comic", "_strip", prefab, "_stripInfo", info);
    }

    /// <summary>
    /// Each argument becomes one text block of the page; for example, the first page below gets two
    /// blocks, and a call with no arguments gives an empty array.
    /// </summary>
    private static ComicStripData.StripData.PanelData ComicPage(params string[] texts)
    {
        ComicStripData.StripData.PanelData page = new ComicStripData.StripData.PanelData();
        return Inspector.Set(page, "_textBlocks", texts);
    }

    partial void BuildMatchScreens(Canvas canvas)
    {
        MapManager map = canvas.GetComponentInChildren<MapManager>();
        Inspector.Set(map, "_dragSpeed", 2f);
        // Taps hit the map points' box colliders on their own layer, the one the map's mask names.
        const int mapPointLayer = 8;
        // The mask has only bit 8 set (1 << 8 = 256), which matches the layer that each map point
        // is given below.
        Inspector.Set(map, "_mapPointMask", (LayerMask)(1 << mapPointLayer));
        foreach (MapStageManager.Stage stage in SceneMapStages.Stages)
        {
            foreach (MapPoint point in stage.MapPoints)
            {
                // Each map point gets a box collider for taps and three Star children as its
                // _stars.
                point.gameObject.AddComponent<BoxCollider>();
                point.gameObject.layer = mapPointLayer;
                Inspector.Set(point, "_stars", Children(point.transform, "Star", 3));
            }
        }

        // Map HUD: stage arrows, the button back to the last level, the level info popup.
        UIManager ui = canvas.GetComponentInChildren<UIManager>();
        AddButton((GameObject)Inspector.Get(ui, "_nextStageButton"), map.MoveToNextStage);
        AddButton((GameObject)Inspector.Get(ui, "_previousStageButton"), map.MoveToPreviousStage);
        // The last-level button is stored as an Animator, so the button is added to that
        // Animator's object.
        AddButton(((Animator)Inspector.Get(map, "_lastLevelButton")).gameObject, map.MoveToLastLevel);
        AddButton("Infinite Mode", canvas.transform, map.StartInfiniteMode);
        MapInfoDisplayer info = (MapInfoDisplayer)Inspector.Get(map, "_mapInfoDisplayer");
        AddButton("Play", info.transform, info.Play);
        AddButton("Close", info.transform, info.Close);
        // The info popup, like the offer popup below, is wired first and then hidden.
        info.gameObject.SetActive(false);
        LevelUpPanel levelUp = map.LevelUpPanel;
        AddButton("Close", levelUp.transform, levelUp.Close);

        OfferPanel offer = Inspector.Add<OfferPanel>("OfferPanel", canvas.transform);
        GameObject offerPopup = (GameObject)Inspector.Get(offer, "_panel");
        AddButton("Buy", offerPopup.transform, offer.Buy);
        AddButton("Close", offerPopup.transform, offer.Close);
        offerPopup.SetActive(false);

        // The video reward button on the map.
        GameObject video = Child(canvas.transform, "Video Reward");
        video.AddComponent<Button>();
        VideoRewardButton videoButton = Inspector.Wire(video.AddComponent<VideoRewardButton>());
        video.GetComponent<Button>().onClick.AddListener(videoButton.WatchAd);

        // The result screen's buttons; the Continue button adds the tutorial's last step.
        WinPanel win = (WinPanel)Inspector.Get(ui, "_winPanel");
        Button continueButton = AddButton("Continue", win.transform, win.Continue);
        Button replay = AddButton("Replay", win.transform, win.Replay);
        GameObject winOptions = Child(win.transform, "Win Options");
        Button next = AddButton("Next Level", winOptions.transform, win.NextLevel);
        // The Map button calls ContinueInfinite(false) through UIManager's static instance rather
        // than through the ui found above.
        Button toMap = AddButton("Map", win.transform, () => UIManager.Instance.ContinueInfinite(false));
        AddButton(((CanvasGroup)Inspector.Get(win, "_rewardButton")).gameObject, win.DisplayRewardAd);
        // Visibility lists: Next Level hides on the last level and in infinite mode, Replay also
        // hides in infinite mode, Map shows in infinite mode, and the Win Options group shows on a
        // win.
        Inspector.Set(win, "_hideInLastLevel", new GameObject[] { next.gameObject });
        Inspector.Set(win, "_displayWin", new GameObject[] { winOptions });
        Inspector.Set(win, "_hideInInfinite", new GameObject[] { replay.gameObject, next.gameObject });
        Inspector.Set(win, "_showInInfinite", new GameObject[] { toMap.gameObject });
        // The Continue button is step 2, marked _onlyAfterStarted, with its description shown
        // below the button.
        TutorialStep continueStep = continueButton.gameObject.AddComponent<TutorialStep>();
        Inspector.Set(continueStep, "_onlyAfterStarted", true);
        Inspector.Set(continueStep, "_stepNumber", 2);
        Inspector.Set(continueStep, "_step", new TutorialManager.Tutorial.TargetType(continueButton.transform, 1f, "Tap Continue",
            TutorialManager.Tutorial.TargetType.descriptionPosition.Bottom, true));

        // The pre-fight boost panel, one option per GameSetup boost.
        GameObject boostObject = new GameObject("BoostPanel");
        boostObject.SetActive(false);
        boostObject.transform.SetParent(canvas.transform);
        BoostPanel boostPanel = boostObject.AddComponent<BoostPanel>();
        BoostOption[] options = new BoostOption[Setup.BoostOptions.Length];
        for (int i = 0; i < options.Length; i++)
        {
            options[i] = Inspector.Add<BoostOption>("Boost " + (i + 1), boostObject.transform);
            Inspector.Set(options[i], "_id", i);
            AddButton("Buy", options[i].transform, options[i].Select);
            AddButton("Watch Ad", options[i].transform, options[i].SelectAds);
        }
        Inspector.Set(boostPanel, "_boostOptions", options);
        AddButton("Skip", boostObject.transform, boostPanel.Close);
        // The game manager gets the boost panel and the ending comic; EndingComic must already
        // have been set by CreateMatchAssets.
        Inspector.Set(SceneGameManager, "_boostPanel", boostPanel);
        Inspector.Set(SceneGameManager, "_lastLevelComic", EndingComic);

        // The tutorial overlay of the tutorial fight: tap to start, then the attack button, which
        // plays the player's arrow in a fight as the fighting engine's touch button would.
        Button attack = AddButton("Attack Button", canvas.transform, () =>
        {
            // A tap outside a running fight does nothing; the move name must match the Arrow move
            // built in GameScene.Fight.cs.
            if (UFE.IsPlaying)
            {
                UFE.PlayMove(1, "Arrow");
            }
        });
        // The overlay stays inactive while its manager, indicator and tutorial are set up, and is
        // activated only at the end.
        GameObject overlay = new GameObject("Tutorial");
        overlay.SetActive(false);
        overlay.transform.SetParent(canvas.transform);
        overlay.AddComponent<CanvasGroup>();
        TutorialManager tutorialManager = overlay.AddComponent<TutorialManager>();
        GameObject indicator = Child(overlay.transform, "Indicator");
        indicator.AddComponent<Image>();
        indicator.AddComponent<TutorialTarget>();
        Inspector.Wire(tutorialManager);
        TutorialManager.Tutorial tutorial = new TutorialManager.Tutorial();
        Inspector.Set(tutorial, "_name", "First fight");
        Inspector.Set(tutorial, "_targets", new List<TutorialManager.Tutorial.TargetType>
        {
            new TutorialManager.Tutorial.TargetType(null, 1f, "Defeat the enemy! Tap to start.", TutorialManager.Tutorial.TargetType.descriptionPosition.Top, false),
            new TutorialManager.Tutorial.TargetType(attack.transform, 1f, "Tap to attack", TutorialManager.Tutorial.TargetType.descriptionPosition.Bottom, true),
        });
        // Each of the three events gets its own new, empty TutorialEvent rather than one shared
        // instance.
        foreach (string tutorialEvent in new string[] { "_onStart", "_onContinue", "_onFinish" })
        {
            Inspector.Set(tutorial, tutorialEvent, new TutorialManager.Tutorial.TutorialEvent());
        }
        Inspector.Set(tutorialManager, "_tutorials", new TutorialManager.Tutorial[] { tutorial });
        Inspector.Set(tutorialManager, "_onNextStepNonExecutable", new UnityEvent());
        overlay.SetActive(true);
    }
}
