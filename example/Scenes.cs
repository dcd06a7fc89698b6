/*
 * Builds the objects of the four scenes the host can load. Register ties each scene name to a
 * builder, and the host calls that builder only when the scene loads. Every builder starts with
 * BuildPool, which makes sound, effect, crown, check and obstacle templates under an inactive root
 * plus an ObjectPool that lists them. The builder then adds that scene's objects and links their
 * components through setup callbacks. The layer numbers and the level's 0 to 14 height tie the
 * pieces together: collision masks, the camera's view, the bounds and every obstacle's collider
 * size all come from them.
 */
using System;
using System.IO;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// What the scene files would hold: each builder makes one scene's objects from the game's own
/// components, with the inspector values they need. Art and sound are blank placeholders.
/// </summary>
public static class Scenes
{
    /// <summary>
    /// Each layer is used both as GameObject.layer and as a mask bit 1 &lt;&lt; layer. The player's
    /// layer gives 256, and obstacles plus floor give 512 + 1024 = 1536.
    /// </summary>
    public const int PlayerLayer = 8;
    public const int ObstacleLayer = 9;
    public const int FloorLayer = 10;

    /// <summary>
    /// The level spans 14 units with its center at 7. The bounds, the camera's orthographic size,
    /// the spawn point and every obstacle height are derived from these two values.
    /// </summary>
    public const float LevelBottom = 0f;
    public const float LevelTop = 14f;

    /// <summary>
    /// Each name becomes a pool template of the same name, with an AudioSource and a SoundEffect
    /// holding one blank clip.
    /// </summary>
    public static readonly string[] Sounds =
    {
        "Theme Music", "Jump Sound", "Dash Sound", "Hit Sound", "Pass Sound", "Game Over Sound",
        "Break Sound", "Break Sound 2", "Bip Sound", "Thunder Sound", "Wind Sound"
    };

    /// <summary>
    /// Each name becomes a pool template whose Effect has the object's own ParticleSystem as its
    /// single emitter.
    /// </summary>
    public static readonly string[] Effects =
    {
        "Death Smoke Object", "Cloud Object", "Thunder Death Smoke Object", "Speed Particles Object",
        "Rocks Particles Burst Object", "Barks Particles Burst Object"
    };

    public static void Register()
    {
        // The builders are passed as delegates, so nothing is built until the host loads that
        // scene. Game and Training share one builder, which differs only by the training flag.
        Host.RegisterScene("Title", BuildTitle);
        Host.RegisterScene("GameLoader", BuildGameLoader);
        Host.RegisterScene("Game", () => BuildLevel(false));
        Host.RegisterScene("Training", () => BuildLevel(true));
    }

    // ------------------------------------------------------------ helpers

    public static GameObject Obj(string name, GameObject parent = null, float x = 0f, float y = 0f, bool active = true)
    {
        var go = new GameObject(name);
        if (parent != null) go.transform.parent = parent.transform;
        // The parent is set first, so x and y are local to the parent, or world coordinates when
        // there is none.
        go.transform.localPosition = new Vector3(x, y, 0);
        go.SetActive(active);
        return go;
    }

    public static T Add<T>(GameObject go, Action<T> setup = null) where T : Component
    {
        var component = go.AddComponent<T>();
        // Setup runs right after AddComponent, so a component's fields are set before the caller
        // or any later builder step sees it. A null setup only adds the component.
        setup?.Invoke(component);
        return component;
    }

    private static Text Label(string name, GameObject parent, string text = "")
    {
        return Add<Text>(Obj(name, parent), t => t.text = text);
    }

    private static GameObject ImageButton(string name, GameObject parent)
    {
        var go = Obj(name, parent);
        go.AddComponent<Button>();
        go.AddComponent<Image>();
        return go;
    }

    /// <summary>
    /// Each (parameter, method, delay) tuple is passed to the animator's AddEvent in the given
    /// order.
    /// </summary>
    private static Animator Animated(GameObject go, params (string parameter, string method, float delay)[] events)
    {
        go.AddComponent<GUIAnimationEvents>();
        return Add<Animator>(go, a => { foreach (var e in events) a.AddEvent(e.parameter, e.method, e.delay); });
    }

    private static BoxCollider2D Box(GameObject go, float width, float height, float offsetY = 0f)
    {
        // offsetY moves the box off the object's point. Obstacle uses this to make a piece hang
        // above its point or stand below it.
        return Add<BoxCollider2D>(go, b => { b.size = new Vector2(width, height); b.offset = new Vector2(0, offsetY); });
    }

    // ------------------------------------------------------------ every scene: the pool

    /// <summary>The pool and its templates, kept under an inactive root as prefabs are kept out of the scene.</summary>
    private static void BuildPool()
    {
        // The root is inactive, so every template under it is inactive in the hierarchy even
        // though each one is active itself.
        var prefabs = Obj("Prefabs", active: false);
        var templates = new System.Collections.Generic.List<GameObject>();

        foreach (var sound in Sounds)
        {
            var go = Obj(sound, prefabs);
            var source = go.AddComponent<AudioSource>();
            Add<SoundEffect>(go, s =>
            {
                s.SoundSource = source;
                // Theme Music gets 44100 × 60 samples at 44100 Hz, which is 60 s. Every other
                // sound gets 22050 samples, which is 0.5 s. All clips are mono.
                s.SoundClips = new[] { AudioClip.Create(sound, sound == "Theme Music" ? 44100 * 60 : 22050, 1, 44100, false) };
            });
            templates.Add(go);
        }

        foreach (var effect in Effects)
        {
            var go = Obj(effect, prefabs);
            var particles = go.AddComponent<ParticleSystem>();
            Add<Effect>(go, e => e.Emitters = new[] { particles });
            templates.Add(go);
        }

        foreach (Player.CrownColor color in Enum.GetValues(typeof(Player.CrownColor)))
        {
            var crownName = Player.GetCrownColorString(color);
            // A crown color with no name string gets no template.
            if (crownName == null) continue;
            var go = Obj(crownName, prefabs);
            go.AddComponent<Rigidbody2D>();
            Add<SpriteRenderer>(go, r => r.sprite = new Sprite());
            templates.Add(go);
        }

        var check = Obj("Pattern Check", prefabs);
        check.layer = ObstacleLayer;
        Box(check, 1f, 1f);
        // The 1 × 1 check sits on the obstacle layer, and its mask of 256 covers the player's
        // layer only.
        Add<PatternCheck>(check, p => p.CollisionMask = 1 << PlayerLayer);
        templates.Add(check);

        // Top pieces hang from their point upward, bottom pieces stand below it; breakables fill the level's height.
        templates.Add(Obstacle("Top Spike", prefabs, 1f, typeof(InstaKill)));
        templates.Add(Obstacle("Bottom Spike", prefabs, -1f, typeof(InstaKill)));
        templates.Add(Obstacle("Top Pillar", prefabs, 1f, typeof(InstaKillWall)));
        templates.Add(Obstacle("Bottom Pillar", prefabs, -1f, typeof(InstaKillWall)));
        templates.Add(Obstacle("Top Rock Pillar", prefabs, 1f, typeof(InstaKillWall)));
        templates.Add(Obstacle("Bottom Rock Pillar", prefabs, -1f, typeof(InstaKillWall)));
        templates.Add(Obstacle("Top Trunk Pillar", prefabs, 1f, typeof(InstaKillWall)));
        templates.Add(Obstacle("Bottom Trunk Pillar", prefabs, -1f, typeof(InstaKillWall)));
        // Direction 0 centers the collider on its point.
        templates.Add(Obstacle("Rock", prefabs, 0f, typeof(CollideBreakable)));
        var trunk = Obstacle("Trunk", prefabs, 0f, typeof(CollideBreakable));
        // Rock and trunk carry the same component and differ only by this flag.
        trunk.GetComponent<CollideBreakable>().TrunkEffect = true;
        templates.Add(trunk);

        Add<ObjectPool>(Obj("Object Pool"), p =>
        {
            // Templates keep the order sounds, effects, crowns, check, obstacles.
            p.ObjectPrefabs = templates.ToArray();
            p.AmountToBuffer = new int[0];
        });
    }

    private static GameObject Obstacle(string name, GameObject parent, float direction, Type killer)
    {
        var go = Obj(name, parent);
        go.layer = ObstacleLayer;
        float height = LevelTop - LevelBottom;
        // With a height of 14, direction 1 gives a 1 × 14 box offset by +7, so it spans 0 to 14
        // above the point. Direction −1 gives an offset of −7, so it spans −14 to 0. Direction 0
        // gives a 1 × 28 box centered on the point, which covers the whole level wherever the
        // point lies inside it.
        Box(go, 1f, direction == 0f ? 2 * height : height, direction * height / 2f);
        go.AddComponent<PatternObstacle>();
        // The killer component is added by its Type, so one builder serves all three kinds.
        go.AddComponent(killer);
        Add<SpriteRenderer>(go, r => r.sprite = new Sprite());
        return go;
    }

    // ------------------------------------------------------------ Title

    private static void BuildTitle()
    {
        // Each scene makes its own pool before anything else.
        BuildPool();
        Obj("Purchases").AddComponent<PurchasesManager>();
        var canvas = Obj("Title Canvas");

        var overlay = Obj("Black Overlay", canvas);
        // The overlay's Show parameter schedules OverlayShow after 0.5 s, and the
        // GUIAnimationEvents on the same object is added for it.
        var overlayAnimator = Animated(overlay, ("Show", "OverlayShow", 0.5f));

        // The splash starts inactive, and only the menu handler holds a reference to it.
        var splash = Obj("Splash", canvas, active: false);
        splash.AddComponent<Animator>();
        var studioLogo = Obj("Studio Logo", splash).AddComponent<Animator>();
        var artistLogo = Obj("Artist Logo", splash).AddComponent<Animator>();

        var titleScreen = Obj("Title Screen", canvas);
        var fireflies = Obj("Fireflies", canvas);
        var training = ImageButton("Training Button", titleScreen);
        var best = Obj("Best Score", titleScreen);
        var bestShadow = Label("Best Score Shadow", best);
        var bestText = Label("Best Score", best);
        var settingsPanel = Obj("Settings Panel", titleScreen);
        var settingsCheck = Obj("Quality Check", settingsPanel);
        var mute = ImageButton("Mute Button", settingsPanel);

        var credits = Obj("Credits", canvas);
        credits.AddComponent<Animator>();
        // Program's press command reads this CanvasGroup's interactable flag to decide whether the
        // credits buttons are on screen.
        credits.AddComponent<CanvasGroup>();
        var creditsPanel = Obj("Credits Panel", credits);
        creditsPanel.AddComponent<CreditsPanelAnimationEvents>();
        // MenuFlyingCompleted is scheduled 0.5 s after Hide, on the panel that carries
        // CreditsPanelAnimationEvents.
        var creditsPanelAnimator = Add<Animator>(creditsPanel, a => a.AddEvent("Hide", "MenuFlyingCompleted", 0.5f));
        // The handler sits on the Credits parent but drives the child panel's animator.
        Add<CreditsHandler>(credits, c => c.panelAnimator = creditsPanelAnimator);

        Add<TitleMenuHandler>(Obj("Title Menu"), t =>
        {
            t.blackOverlayAnimator = overlayAnimator;
            t.zalvetiaLogoAnimator = studioLogo;
            t.dimLogoAnimator = artistLogo;
            // Program treats the title buttons as on screen only while this object is active in
            // the hierarchy.
            t.titleScreenObject = titleScreen;
            t.splashObject = splash;
            t.fireflyObject = fireflies;
            t.creditsObject = credits;
            t.trainingObject = training;
            t.bestScoreObject = best;
            t.bestScoreShadow = bestShadow;
            t.bestScoreText = bestText;
            t.enabledTrainingSprite = new Sprite();
            t.enabledPressedTrainingSprite = new Sprite();
            t.disabledTrainingSprite = new Sprite();
            t.disabledPressedTrainingSprite = new Sprite();
            t.settingsPanelObject = settingsPanel;
            t.settingsCheckImageObject = settingsCheck;
            // The mute button lies under the settings panel, which lies under the title screen, so
            // hiding either one hides the button for Program's Sound press.
            t.muteButton = mute.GetComponent<Button>();
            t.muteSprite = new Sprite();
            t.unmuteSprite = new Sprite();
        });
    }

    // ------------------------------------------------------------ GameLoader

    private static void BuildGameLoader()
    {
        BuildPool();
        // The loader scene holds only the pool and a SceneLoader pointed at the Game scene.
        Add<SceneLoader>(Obj("Scene Loader"), s => s.LevelName = "Game");
    }

    // ------------------------------------------------------------ Game and Training

    public static string LevelData
    {
        // The file is read again on every get, from Resources next to the executable, and
        // File.ReadAllText throws if it is missing.
        get { return File.ReadAllText(Path.Combine(AppContext.BaseDirectory, "Resources", "Levels.json")); }
    }

    private static void BuildLevel(bool training)
    {
        BuildPool();
        // For example, 14 − 0 gives a height of 14, and (14 + 0) / 2 gives a center of 7.
        float height = LevelTop - LevelBottom;
        float center = (LevelTop + LevelBottom) / 2f;

        var bounds = Obj("Level Bounds", null, 0f, center);
        // The box is 100000 wide and 14 high, centered at y 7, so it spans y 0 to 14. PlayerBounds
        // and the camera share it.
        var boundsBox = Box(bounds, 100000f, height);

        // The player, with its sprite child (animator, renderer, link) and the crown's hotspot.
        var player = Obj("Player", null, 0f, center);
        player.layer = PlayerLayer;
        Box(player, 1f, 1f);
        Add<CharacterController2D>(player, c =>
        {
            c.DefaultParameters = new ControllerParameters2D();
            // The mask 1536 lets the player hit obstacles and floor, but not the pattern checks
            // that share the obstacle layer's peers.
            c.CollisionMask = (1 << ObstacleLayer) | (1 << FloorLayer);
        });
        var sprite = Obj("Player Sprite", player);
        Add<Animator>(sprite, a =>
        {
            a.AddEvent("IsDashing", "EndBreakableState", 0.3f);
            a.AddEvent("IsDead", "DisableTrail", 0.5f);
            a.behaviours.Add(new RandomizeAnimation { NumberOfAnimations = 3, AnimatorParam = "Idle" });
        });
        Add<SpriteRenderer>(sprite, r => r.sprite = new Sprite());
        sprite.AddComponent<SpriteLink>();
        player.AddComponent<TrailRenderer>();
        // The hotspot sits 0.6 above the player's center, in the player's local space.
        var hotspot = Obj("Crown Hotspot", player, 0f, 0.6f);
        Add<Player>(player, p => p.CrownHotspot = hotspot.transform);
        Add<PlayerBounds>(player, b =>
        {
            b.Bounds = boundsBox;
            // Leaving the bounds either above 14 or below 0 kills the player.
            b.Above = PlayerBounds.BoundsBehaviour.Kill;
            b.Below = PlayerBounds.BoundsBehaviour.Kill;
        });
        player.AddComponent<FloatingOrigin>();

        // The main camera: it follows the player, flashes and moves the background.
        var cameraObject = Obj("Main Camera", null, 6.2f, center);
        cameraObject.tag = "MainCamera";
        // The orthographic size is half the view's height, so 7 shows exactly y 0 to 14.
        var camera = Add<Camera>(cameraObject, c => c.orthographicSize = height / 2f);
        Add<CameraController>(cameraObject, c =>
        {
            c.Player = player.transform;
            c.Smoothing = new Vector2(5f, 5f);
            c.Bounds = boundsBox;
        });
        cameraObject.AddComponent<FlashEffect>();
        var far = Obj("Far Hills", null, 0f, center);
        var near = Obj("Near Hills", null, 0f, center);
        Add<Parallax>(cameraObject, p =>
        {
            p.Backgrounds = new[] { far.transform, near.transform };
            p.ParallaxScale = 0.5f;
            p.ParallaxReductionFactor = 2f;
            p.Smoothing = 1f;
        });
        Add<FollowMainCamera>(Obj("Sky"), f => f.FollowOnY = false);
        var highSettings = Obj("Fireflies");
        Add<FollowObject>(highSettings, f => { f.Following = cameraObject.transform; f.FollowOnY = false; });
        var lowSettings = Obj("Plain Sky");

        // Three floor panels that the looper carries forward.
        for (int i = 0; i < 3; i++)
        {
            // The x positions −21, 9 and 39, with width 30, tile −36 to 54 without gaps. A center
            // y of −0.5 with height 1 puts each top edge at 0, the level's bottom.
            var floor = Obj("Floor " + (i + 1), null, -21f + 30f * i, LevelBottom - 0.5f);
            floor.tag = "Floor";
            floor.layer = FloorLayer;
            Box(floor, 30f, 1f);
            floor.AddComponent<InstaKillFloor>();
        }

        // The looper's x is 6.2 − 45 = −38.8, the camera's x plus its CameraOffset. Its box is 42
        // high centered at 7, so it spans −14 to 28 and meets floors and obstacles of any
        // direction.
        var looper = Obj("World Looper", null, 6.2f - 45f, center);
        Box(looper, 1f, 3 * height);
        Add<WorldLooper>(looper, w =>
        {
            w.MainCamera = camera;
            w.CameraOffset = -45f;
            // This is the same obstacle and floor mask the player's controller uses.
            w.CollisionMask = (1 << ObstacleLayer) | (1 << FloorLayer);
        });

        // The level manager starts before the spawner it switches off.
        Add<LevelManager>(Obj("Level Manager"), l =>
        {
            // The spawn point is at the center, and the top and bottom markers are at 14 and 0.
            l.Spawn = Obj("Spawn", null, 0f, center).transform;
            l.LevelTop = Obj("Level Top", null, 0f, LevelTop).transform;
            l.LevelBottom = Obj("Level Bottom", null, 0f, LevelBottom).transform;
            l.PatternsParent = Obj("Patterns");
            l.EffectsParent = Obj("Effects");
            // The Fireflies object follows the camera on x only and goes in HighSettings, while
            // the Plain Sky object goes in LowSettings.
            l.HighSettings = new[] { highSettings };
            l.LowSettings = new[] { lowSettings };
        });

        Add<WorldPop>(Obj("World Pop", null, 0f, center), w =>
        {
            w.MainCamera = camera;
            w.CameraOffset = 15f;
            // The level text is read here once per Game or Training build.
            w.LevelJson = new TextAsset(LevelData);
            // Each obstacle name here is also the name of a template made in BuildPool.
            w.TopObstacles = new[] { "Top Spike" };
            w.BottomObstacles = new[] { "Bottom Spike" };
            w.BreakableRockObstacles = new[] { "Rock" };
            w.BreakableTrunkObstacles = new[] { "Trunk" };
            w.TopDoubleObstacles = new[] { "Top Pillar" };
            w.BottomDoubleObstacles = new[] { "Bottom Pillar" };
            w.TopRockDoubleObstacles = new[] { "Top Rock Pillar" };
            w.BottomRockDoubleObstacles = new[] { "Bottom Rock Pillar" };
            w.TopTrunkDoubleObstacles = new[] { "Top Trunk Pillar" };
            w.BottomTrunkDoubleObstacles = new[] { "Bottom Trunk Pillar" };
            // Each difficulty tier lists three pattern types.
            w.EasyUnregular = new[] { LevelDifficultyParameters.PatternType.Top, LevelDifficultyParameters.PatternType.Bottom, LevelDifficultyParameters.PatternType.Double };
            w.MediumUnregular = new[] { LevelDifficultyParameters.PatternType.BottomTop, LevelDifficultyParameters.PatternType.ChainDouble, LevelDifficultyParameters.PatternType.DoubleBreakable };
            w.HardUnregular = new[] { LevelDifficultyParameters.PatternType.Stairs, LevelDifficultyParameters.PatternType.FallingDashes, LevelDifficultyParameters.PatternType.DashJumpDashBreakable };
        });

        // The HUD, the overlay that leads home, and the end-of-run panel.
        var hud = Obj("HUD");
        var overlay = Obj("Overlay", hud);
        var overlayAnimator = Animated(overlay, ("Show", "OverlayShow", 0.5f));
        // The countdown starts inactive.
        var countdown = Obj("Countdown", hud, active: false);
        countdown.AddComponent<Text>();
        var mute = ImageButton("Mute Button", hud);
        Add<InGameGUIHandler>(Obj("In Game GUI", hud), g =>
        {
            g.OverlayAnimator = overlayAnimator;
            g.Countdown = countdown;
            // The score label starts at "0", and the best label starts empty.
            g.ScoreText = Label("Score", hud, "0");
            g.BestText = Label("Best", hud);
            g.MuteButton = mute.GetComponent<Button>();
            g.MuteSprite = new Sprite();
            g.UnmuteSprite = new Sprite();
        });

        // The panel's name and handler depend on the mode. Program's press command finds that
        // handler and checks this panel's CanvasGroup before it accepts a press.
        var panel = Obj(training ? "Training Panel" : "Game Over Panel", hud);
        panel.AddComponent<Animator>();
        panel.AddComponent<CanvasGroup>();
        // The child animator becomes the handler's panelAnimator, and the HUD overlay's animator
        // is shared with InGameGUIHandler.
        var panelMenu = Obj("Panel Menu", panel).AddComponent<Animator>();
        var points = Label(training ? "Training Score" : "Game Over Score", panel);
        if (training)
        {
            Add<TrainingHandler>(panel, t =>
            {
                t.scoreText = points;
                // The training level label starts as "Level 1".
                t.levelText = Label("Level", panel, "Level 1");
                t.prevImage = Obj("Previous", panel).AddComponent<Image>();
                t.nextImage = Obj("Next", panel).AddComponent<Image>();
                t.overlayAnimator = overlayAnimator;
                t.panelAnimator = panelMenu;
            });
        }
        else
        {
            Add<GameOverHandler>(panel, g =>
            {
                g.scoreText = points;
                g.overlayAnimator = overlayAnimator;
                g.panelAnimator = panelMenu;
            });
        }

        var debug = Obj("Debug", hud);
        // The debug labels sit under their own HUD child.
        Add<DebugHandler>(debug, d =>
        {
            d.FPSText = Label("FPS", debug);
            d.DifficultyText = Label("Difficulty", debug);
        });
    }
}
