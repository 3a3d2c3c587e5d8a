/*
 * Creates the objects of the two scenes in code, registers the build methods with Engine, then
 * loads the splash and runs frames until the game scene is up. Engine.Load runs each build with
 * its loading count raised and wakes the active objects only afterwards, so a field set here after
 * its component is added is in place before that component's Awake. BuildSampleScene makes the
 * game, camera, managers and tower, and keeps template objects under one inactive Prefabs holder.
 * It hands the widget tree to BuildUserInterface, where each widget gets a RectTransform from UI
 * and its fields are filled by the caller.
 */
using System;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Builds the game's scenes in code, as the editor's scene files would hold them. Each object is
/// named after the field that holds it; art is blank placeholders.
/// </summary>
public static class Scenes
{
    /// <summary>
    /// Order matters: each id's index becomes the theme number in ThemeSets' colours, so "City" at
    /// index 2 gets a red part of 0.4.
    /// </summary>
    public static readonly string[] ThemeIds = { "Standard", "Ice", "City", "Desert", "Lego" };

    /// <summary>
    /// Registers the scenes and loads the first one, as the player does at launch, then runs the
    /// frames until the splash has opened the game scene, which waits on the main menu.
    /// </summary>
    public static void Start(string firstScene = "Splash")
    {
        // Both scenes must be registered before any load, since Engine.Load looks the build method
        // up by name and only logs an error for an unknown one.
        Engine.RegisterScene("Splash", BuildSplash);
        Engine.RegisterScene("SampleScene", BuildSampleScene);
        // Builds the first scene and wakes its active objects at once, before any frame runs.
        Engine.LoadScene(firstScene);
        // Stops as soon as Game.Instance is set; the cap of 600 frames is ten seconds of game time
        // at 60 frames a second, after which it returns without an error even if the game scene
        // never appeared.
        for (int frame = 0; Game.Instance == null && frame < 600; frame++)
        {
            Engine.Frame();
        }
    }

    public static void BuildSplash()
    {
        new GameObject("FirebaseInitializer", typeof(FirebaseInitializer));
        new GameObject("FacebookSDK", typeof(FacebookSDK));
        new GameObject("AdManager", typeof(AdManager));
        new GameObject("AddController", typeof(AddController));
    }

    public static void BuildSampleScene()
    {
        Game game = new GameObject("Game", typeof(Game), typeof(GameAreaRotater)).GetComponent<Game>();

        // Prefabs sit under an inactive holder, so they never wake themselves.
        Transform prefabs = new GameObject("Prefabs").transform;
        prefabs.gameObject.SetActive(false);

        GameCamera gameCamera = new GameObject("GameCamera", typeof(Camera), typeof(GameCamera)).GetComponent<GameCamera>();
        // A one-element array; the plane is a child of the camera object and gets a white material
        // on the next line.
        gameCamera.GradientPlanes = new[] { Child<MeshRenderer>("GradientPlane", gameCamera.transform) };
        gameCamera.GradientPlanes[0].sharedMaterial = Blank(Color.white);
        gameCamera.ParticleContainer = Child<Transform>("ParticleContainer", gameCamera.transform);
        gameCamera.ShakeDuration = 0.4f;
        game.GameCamera = gameCamera;

        // The material starts half-transparent red, so Commands.Show prints an alpha of 0.50 until
        // the game changes it.
        game.EndIndicator = new GameObject("EndIndicator", typeof(MeshRenderer), typeof(EndIndicator)).GetComponent<EndIndicator>();
        game.EndIndicator.GetComponent<MeshRenderer>().sharedMaterial = Blank(new Color(1f, 0f, 0f, 0.5f));
        game.LevelEndParticle = new GameObject("LevelEndParticle", typeof(ParticleSystem)).GetComponent<ParticleSystem>();

        ThemeManager themeManager = new GameObject("ThemeManager", typeof(ThemeManager)).GetComponent<ThemeManager>();
        // ThemeSets makes new template objects for every theme, so Prefabs ends up holding five
        // objects named BackgroundParticle, five named Tower_8 and so on.
        themeManager.ThemeSets = ThemeSets(prefabs);

        PrefabManager prefabManager = new GameObject("PrefabManager", typeof(PrefabManager)).GetComponent<PrefabManager>();
        prefabManager.Block = Child<BlockObject>("Block", prefabs).gameObject;
        prefabManager.BlockProjection_8 = Projection("BlockProjection_8", prefabs);
        prefabManager.BlockProjection_10 = Projection("BlockProjection_10", prefabs);
        prefabManager.FloorDestroyParticle = Child<ParticleSystem>("FloorDestroyParticle", prefabs).gameObject;
        prefabManager.FloorDestroyParticle.AddComponent<DestroyTimer>();

        Tower tower = new GameObject("Tower", typeof(Tower)).GetComponent<Tower>();
        tower.StageAnimationCurve = new AnimationCurve(new Keyframe(0f, 0f), new Keyframe(1f, 1f));

        BuildUserInterface(game, prefabs);
    }

    private static ThemeSet[] ThemeSets(Transform prefabs)
    {
        // Select's second argument is the index, 0 to 4, used as the theme number.
        return ThemeIds.Select((id, theme) =>
        {
            ThemeSet set = ScriptableObject.CreateInstance<ThemeSet>();
            set.ID = set.name = id;
            // Two colour sets per theme: shades 0 and 1 give green 0 and 0.5, with blue 1 at the
            // top and 0 at the bottom, so Ice at index 1 gets tops (0.2, 0, 1) and (0.2, 0.5, 1).
            set.BackgroundColors = Enumerable.Range(0, 2).Select(shade => new BackgroundColorSet
            {
                TopColor = new Color(theme / 5f, shade / 2f, 1f),
                BottomColor = new Color(theme / 5f, shade / 2f, 0f)
            }).ToArray();
            set.BackgroundParticle = Child<ParticleSystem>("BackgroundParticle", prefabs);
            set.Tower_8 = Child<Transform>("Tower_8", prefabs);
            set.Tower_10 = Child<Transform>("Tower_10", prefabs);
            set.BlockPrefab_8 = BlockPart("BlockPrefab_8", prefabs);
            set.BlockPrefab_10 = BlockPart("BlockPrefab_10", prefabs);
            // Eight materials per theme, green stepping by 1/8 from 0 to 0.875.
            set.BlockMaterials = Enumerable.Range(0, 8).Select(material => Blank(new Color(theme / 5f, material / 8f, 0.5f))).ToArray();
            return set;
        }).ToArray();
    }

    private static Transform BlockPart(string name, Transform prefabs)
    {
        BlockPartObject part = Child<BlockPartObject>(name, prefabs);
        part.MeshRenderer = part.gameObject.AddComponent<MeshRenderer>();
        return part.transform;
    }

    /// <summary>
    /// Same as BlockPart but returns the GameObject, the type the PrefabManager fields take.
    /// </summary>
    private static GameObject Projection(string name, Transform prefabs)
    {
        BlockProjection projection = Child<BlockProjection>(name, prefabs);
        projection.MeshRenderer = projection.gameObject.AddComponent<MeshRenderer>();
        return projection.gameObject;
    }

    private static void BuildUserInterface(Game game, Transform prefabs)
    {
        Transform canvas = new GameObject("Canvas", typeof(RectTransform)).transform;

        UIManager uiManager = new GameObject("UIManager", typeof(UIManager)).GetComponent<UIManager>();
        uiManager.Game = game;

        // Chained assignment: one panel is stored on UIManager and in the local used to fill it.
        GameOverlayPanel overlay = uiManager.GameOverlayPanel = UI<GameOverlayPanel>("GameOverlayPanel", canvas);
        // Title, bottom buttons and finish widgets are 200 high; every other UI object gets the
        // default of 100.
        overlay.GameTitleWidget = UI<GameTitleWidget>("GameTitleWidget", overlay.transform, 200f);
        overlay.LevelText = UI<Text>("LevelText", overlay.GameTitleWidget.transform);
        overlay.HighscoreText = UI<Text>("HighscoreText", overlay.GameTitleWidget.transform);

        LevelProgressWidget progress = overlay.LevelProgressWidget = UI<LevelProgressWidget>("LevelProgressWidget", overlay.transform);
        progress.ProgressImage = UI<Image>("ProgressImage", progress.transform);
        progress.ProgressText = UI<Text>("ProgressText", progress.transform);

        overlay.StartGameButton = UI<Button>("StartGameButton", overlay.transform);
        overlay.StartGameButton.gameObject.AddComponent<BouncingWidget>();

        BottomButtonsWidget bottom = overlay.BottomButtonsWidget = UI<BottomButtonsWidget>("BottomButtonsWidget", overlay.transform, 200f);
        // One button fills both the overlay's and the bottom widget's SettingsButton field.
        overlay.SettingsButton = bottom.SettingsButton = UI<Button>("SettingsButton", bottom.transform);

        overlay.ScoreWidget = UI<ScoreWidget>("ScoreWidget", overlay.transform);
        overlay.ScoreWidget.ScoreText = UI<Text>("ScoreText", overlay.ScoreWidget.transform);

        LevelFinishWidget finish = overlay.LevelFinishWidget = UI<LevelFinishWidget>("LevelFinishWidget", overlay.transform, 200f);
        finish.InfoText = UI<Text>("InfoText", finish.transform);
        finish.PositiveColor = new Color(0.2f, 0.8f, 0.2f);
        finish.NegativeColor = new Color(0.9f, 0.2f, 0.2f);
        finish.PositiveOffsetY = 100f;
        finish.NegativeOffsetY = -100f;
        // The fail panel is a child of the finish widget and is referenced from both it and the
        // overlay.
        FailButtonsPanel fail = overlay.FailButtonsPanel = finish.FailButtonsPanel = UI<FailButtonsPanel>("FailButtonsPanel", finish.transform);
        fail.ContinueButton = UI<Button>("ContinueButton", fail.transform);
        fail.RestartButton = UI<Button>("RestartButton", fail.transform);

        overlay.InstructionText = UI<Text>("InstructionText", overlay.transform);

        ScoreChangePanel scoreChange = uiManager.ScoreChangePanel = UI<ScoreChangePanel>("ScoreChangePanel", canvas);
        // The score-change template sits under the inactive Prefabs holder but still gets a
        // RectTransform from UI.
        scoreChange.scoreChangeWidgetPrefab = UI<ScoreChangeWidget>("ScoreChangeWidget", prefabs);
        scoreChange.scoreChangeWidgetPrefab.scoreText = UI<Text>("scoreText", scoreChange.scoreChangeWidgetPrefab.transform);
        scoreChange.ImportanceLevelColors = new[] { Color.white, new Color(1f, 1f, 0f), new Color(1f, 0.5f, 0f), new Color(1f, 0f, 0f) };
        scoreChange.StandardSpawnPoint = UI<RectTransform>("StandardSpawnPoint", scoreChange.transform);
        scoreChange.ImportantSpawnPoint = UI<RectTransform>("ImportantSpawnPoint", scoreChange.transform);
        // Only the important spawn point is moved, 200 units up; the standard one keeps its
        // default position.
        scoreChange.ImportantSpawnPoint.anchoredPosition = new Vector2(0f, 200f);

        SettingsPanel settings = uiManager.SettingsPanel = UI<SettingsPanel>("SettingsPanel", canvas);
        settings.CloseButton = UI<Button>("CloseButton", settings.transform);
        settings.MusicToggle = UI<Toggle>("MusicToggle", settings.transform);
        settings.SoundToggle = UI<Toggle>("SoundToggle", settings.transform);
        settings.ResetGameButton = UI<Button>("ResetGameButton", settings.transform);
        // The panel stays active, but with its four children inactive none of its buttons or
        // toggles can be found by click or toggle, or listed by show, until the game activates
        // them.
        for (int i = 0; i < settings.transform.childCount; i++)
        {
            settings.transform.GetChild(i).gameObject.SetActive(false);
        }

        PopupPanel popup = UI<PopupPanel>("PopupPanel", canvas);
        popup.inputBlocker = UI<RectTransform>("inputBlocker", popup.transform);
        popup.backgroundPanel = UI<RectTransform>("backgroundPanel", popup.transform);
        popup.titleText = UI<Text>("titleText", popup.backgroundPanel);
        popup.contentText = UI<Text>("contentText", popup.backgroundPanel);
        popup.button0 = UI<Button>("button0", popup.backgroundPanel);
        popup.button0Text = UI<Text>("button0Text", popup.button0.transform);
        popup.button0Text.text = "OK";
        popup.button1 = UI<Button>("button1", popup.backgroundPanel);
        popup.button1Text = UI<Text>("button1Text", popup.button1.transform);
        popup.button1Text.text = "Cancel";
        // button2Text is left empty, so Commands.Show skips it, while button0 and button1 show OK
        // and Cancel.
        popup.button2 = UI<Button>("button2", popup.backgroundPanel);
        popup.button2Text = UI<Text>("button2Text", popup.button2.transform);

        SettingsPanel_2 inline = UI<SettingsPanel_2>("SettingsPanel_2", canvas);
        inline.Background = UI<RectTransform>("Background", inline.transform);
        inline.Panels = UI<RectTransform>("Panels", inline.transform);
        inline.SettingsPage = UI<RectTransform>("SettingsPage", inline.Panels);
        // The Settings2 prefix keeps these names apart from SettingsPanel's MusicToggle,
        // SoundToggle and ResetGameButton, since Commands acts on the first active object with the
        // typed name.
        inline.MusicToggle = UI<Toggle>("Settings2MusicToggle", inline.SettingsPage);
        inline.SoundToggle = UI<Toggle>("Settings2SoundToggle", inline.SettingsPage);
        inline.ResetGameButton = UI<Button>("Settings2ResetGameButton", inline.SettingsPage);
        inline.PopupPage = UI<RectTransform>("PopupPage", inline.Panels);
        inline.PopupYesButton = UI<Button>("PopupYesButton", inline.PopupPage);
        inline.PopupNoButton = UI<Button>("PopupNoButton", inline.PopupPage);
        inline.SettingsButton = UI<Button>("Settings2SettingsButton", inline.transform);
        inline.SettingsIcon = UI<Image>("SettingsIcon", inline.SettingsButton.transform);
        // Settings start closed, with the icon mirrored.
        inline.SettingsIcon.rectTransform.localScale = new Vector3(-1f, 1f, 1f);
    }

    private static Material Blank(Color color)
    {
        // Each call makes its own material, so changing one object's colour leaves the others as
        // they are.
        return new Material(Shader.Find("Standard")) { color = color };
    }

    private static T Child<T>(string name, Transform parent) where T : Component
    {
        // Parents the object and returns the requested component; unlike UI, it adds no
        // RectTransform.
        GameObject go = new GameObject(name, typeof(T));
        go.transform.SetParent(parent);
        return go.GetComponent<T>();
    }

    private static T UI<T>(string name, Transform parent, float height = 100f) where T : Component
    {
        GameObject go = new GameObject(name, typeof(RectTransform), typeof(T));
        go.transform.SetParent(parent);
        ((RectTransform)go.transform).sizeDelta = new Vector2(100f, height);
        return go.GetComponent<T>();
    }
}
