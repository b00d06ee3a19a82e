/*
 * Plays the game scene frame by frame through Host and checks the rules against what the objects
 * show. The rules covered are grid spawning, lifetimes, heart shine, selection, good and bad
 * links, game over, scene changes and the Button modes. Helpers read private fields by reflection
 * and tap world points through the main camera. They advance time with Host.Run, or one 1/30 s
 * frame at a time until a condition holds. The constructor's fixed seed makes the figures, and
 * therefore what Pair finds, the same on every run. Pair, NextSpawn and Lifetime keep playing as
 * long as they need to, so Time.time keeps growing within a test.
 */
using System;
using System.Linq;
using System.Reflection;
using com.RalleVel;
using MovementEffects;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Object = UnityEngine.Object;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

// The engine stand-in's state is static: each test starts from a freshly loaded scene.
public class GameTests
{
    static CharacterSpawnManager Grid => Singleton<CharacterSpawnManager>.Instance;
    static LoveController Love => Singleton<LoveController>.Instance;

    /// <summary>
    /// The order matters. Coroutines left by an earlier test are killed first, so none carries
    /// over. The builders are registered before LoadScene needs them. Loading the scene destroys
    /// the old roots.
    /// </summary>
    public GameTests()
    {
        Timing.KillAllCoroutines();
        Scenes.Register();
        // Seed 7 fixes every random choice, so each test sees the same figures.
        UnityEngine.Random.InitState(7);
        SceneManager.LoadScene("GameScene");
    }

    static object Get(object target, string field) => target.GetType().GetField(field, BindingFlags.Instance | BindingFlags.NonPublic).GetValue(target);
    /// <summary>
    /// The character prefab is reached through the spawn manager's spawner, so changing its fields
    /// changes every figure spawned afterwards.
    /// </summary>
    static Character Prefab => (Character)Get(Get(Grid, "_characterSpawnerprefab"), "_characterPrefab");

    /// <summary>
    /// Cell centres one unit apart: i = 0, j = 0 gives (-1.5, -2.8), and i = 4, j = 6 gives (2.5,
    /// 3.2).
    /// </summary>
    static Vector2[] Cells() => (from i in Enumerable.Range(0, 5) from j in Enumerable.Range(0, 7) select new Vector2(-1.5f + i, -2.8f + j)).ToArray();
    /// <summary>
    /// Alive means the grid still maps the figure's position to that figure, not merely that the
    /// object exists.
    /// </summary>
    bool Alive(Character figure) => Grid.GetCharacterAt(figure.transform.position) == figure;
    Character[] Figures() => Object.FindObjectsOfType<Character>().Where(Alive).ToArray();
    /// <summary>
    /// Both hearts must match: a's heart has b's body colour, and b's heart has a's.
    /// </summary>
    static bool Partners(Character a, Character b) => a.HearthColor == b.CharacterColor && b.HearthColor == a.CharacterColor;
    static bool Shines(Character figure) => figure.transform.Find("Heart").Find("HeartShine").gameObject.activeSelf;
    static string Text(string name) => GameObject.Find(name).GetComponent<Text>().text;
    static void Tap(Vector3 world) => Host.Tap(Camera.main.WorldToScreenPoint(world));
    /// <summary>
    /// The first tap selects a figure, and the second links it to the one tapped.
    /// </summary>
    static void Link((Character first, Character second) pair) { Tap(pair.first.transform.position); Tap(pair.second.transform.position); }
    /// <summary>
    /// Later spawns are red or green only. A heart always differs from its own body, as the
    /// lifetime test checks, so every red figure then has a green heart and every green figure a
    /// red one. Any red and green pair are therefore partners.
    /// </summary>
    void TwoColours() => Scenes.Set(Prefab, "_characterColors", Scenes.Colors.Take(2).ToArray());

    // Plays on until two live figures fit.
    (Character, Character) Pair(Func<Character, Character, bool> fits)
    {
        // The check comes before each one-second run, for up to 60 seconds of play; after that the
        // method gives up with an exception.
        for (int second = 0; second < 60; second++, Host.Run(1f))
        {
            var pair = (from a in Figures() from b in Figures() where a != b && fits(a, b) select (a, b)).FirstOrDefault();
            if (pair.a != null)
                return pair;
        }
        throw new Exception("no such pair");
    }

    float Lifetime(Character figure)
    {
        // Time advances in 1/30 s frames, so a lifetime is measured to within one frame, which is
        // where the tolerances of the InRange checks come from.
        float born = Time.time;
        while (Alive(figure))
            Host.Frame(1f / 30f);
        return Time.time - born;
    }

    static Character NextSpawn()
    {
        Character spawned = null;
        // OnCharacterSpawn is static, so the handler is removed again to keep it from firing in
        // later tests.
        Action<Character> seen = figure => spawned = figure;
        Character.OnCharacterSpawn += seen;
        while (spawned == null)
            Host.Frame(1f / 30f);
        Character.OnCharacterSpawn -= seen;
        return spawned;
    }

    [Fact]
    public void GridSpawnsCellsOneByOneAndRefillsAKilledCell()
    {
        Host.Run(0.5f);
        // After 0.5 s exactly one figure is alive.
        Assert.Single(Figures());
        Host.Run(29f);
        Character[] figures = Figures();
        // After 29.5 s more, 30 figures sit on 30 different cells.
        Assert.Equal(30, figures.Select(f => (f.transform.position.x, f.transform.position.y)).Distinct().Count());
        Vector3 cell = figures[0].transform.position;
        figures[0].Kill();
        // The killed figure's cell stays empty for 0.9 s and is filled again within the next 14.2
        // s.
        Host.Run(0.9f);
        Assert.Null(Grid.GetCharacterAt(cell));
        Host.Run(14.2f);
        Assert.NotNull(Grid.GetCharacterAt(cell));
    }

    [Fact]
    public void CellLookupFindsTheCellsFigureAndNullOutsideOrOnEmptyCells()
    {
        Host.Run(0.5f);
        Character figure = Object.FindObjectOfType<Character>();
        Assert.Same(figure, Grid.GetCharacterAt(figure.transform.position));
        Assert.Single(Cells(), cell => Grid.GetCharacterAt(cell) != null);
        // Each point lies one unit beyond an edge cell: x = -2.5 and 3.5 sit beside -1.5 and 2.5,
        // and y = -3.8 and 4.2 sit beside -2.8 and 3.2.
        Assert.All(new[] { new Vector2(-2.5f, 0f), new Vector2(3.5f, 0f), new Vector2(0f, -3.8f), new Vector2(0f, 4.2f) }, outside => Assert.Null(Grid.GetCharacterAt(outside)));
    }

    [Fact]
    public void FigureHasAnotherHeartColourAndDiesAfterItsLifetime()
    {
        Character figure = NextSpawn();
        Assert.NotEqual(figure.CharacterColor, figure.HearthColor);
        // A lifetime of 30 s, within the frame granularity.
        Assert.InRange(Lifetime(figure), 29.99f, 30.05f);
    }

    [Fact]
    public void HeartShinesWhileAPartnerLives()
    {
        TwoColours();
        Character first = NextSpawn();
        Assert.False(Shines(first));
        // With two colours, any red and green pair are partners, so both figures shine while both
        // are alive.
        var (a, b) = Pair(Partners);
        Assert.True(Shines(a) && Shines(b));
        // Killing every figure of b's colour leaves a without a partner.
        foreach (Character partner in Figures().Where(f => f.CharacterColor == b.CharacterColor))
            partner.Kill();
        Assert.False(Shines(a));
    }

    [Fact]
    public void GoodLinksShortenTheLifetimeDownToTheMinimum()
    {
        TwoColours();
        // The lifetimes measured below, 29.5 after one good link and 29.2 after two, show the
        // lifetime dropping with each link but never below the _minDuration set here.
        Scenes.Set(Prefab, "_minDuration", 29.2f);
        Link(Pair(Partners));
        Assert.InRange(Lifetime(NextSpawn()), 29.49f, 29.55f);
        Link(Pair(Partners));
        Assert.InRange(Lifetime(NextSpawn()), 29.19f, 29.25f);
    }

    [Fact]
    public void TappedFigureShinesAndIsPreviewedUntilItsSelectTimeEnds()
    {
        Character figure = NextSpawn();
        Tap(figure.transform.position);
        Assert.True(figure.transform.Find("Shine").gameObject.activeSelf);
        Assert.Equal(figure.CharacterColor, GameObject.Find("Selected").GetComponent<Image>().color);
        // After 1.1 s the selected figure has left the grid and the preview is hidden.
        Host.Run(1.1f);
        Assert.False(Alive(figure));
        Assert.Null(GameObject.Find("Selected"));
    }

    [Fact]
    public void TapsOutsideOrOnEmptyCellsDoNothingAndADeadSelectionClears()
    {
        Host.Run(1.5f);
        Character[] figures = Figures();
        Tap(figures[0].transform.position);
        // A tap left of the grid and a tap on an empty cell link nothing, as the zero total
        // checked later shows.
        Tap(new Vector3(-2.5f, 0f, 0f));
        Tap(Cells().First(cell => Grid.GetCharacterAt(cell) == null));
        Assert.True(Alive(figures[0]));
        Host.Run(1.1f);
        // figures[0] ended within the last 1.1 s, so tapping figures[1] starts a new selection
        // instead of making a link.
        Tap(figures[1].transform.position);
        Assert.Equal(0, Love.CountGoodConnections + Love.CountBadConnections);
        Assert.True(figures[1].transform.Find("Shine").gameObject.activeSelf);
    }

    [Fact]
    public void GoodLinkIsCountedAndShownAndEndsBothFigures()
    {
        TwoColours();
        var (a, b) = Pair(Partners);
        Link((a, b));
        Assert.Equal(1, Love.CountGoodConnections);
        Assert.Equal("x1", Text("GoodCount"));
        Assert.False(Alive(a) || Alive(b));
    }

    [Fact]
    public void BadLinkIsCountedShakesTheCameraAndLeavesARisingBrokenHeart()
    {
        // Two figures with the same body colour can never be partners, since a heart never has its
        // own body's colour, so this link is always bad.
        var (a, b) = Pair((x, y) => x.CharacterColor == y.CharacterColor);
        float y0 = b.transform.position.y;
        Link((a, b));
        Assert.Equal(1, Love.CountBadConnections);
        Assert.Equal("x1", Text("BadCount"));
        Assert.False(Alive(a) || Alive(b));
        // The camera shake moves the camera off x = 0 at once; 0.8 s later the camera is back at 0
        // and the broken heart is gone.
        Assert.NotEqual(0f, Camera.main.transform.position.x);
        BrokenHearth brokenHearth = Object.FindObjectOfType<BrokenHearth>();
        Host.Run(0.3f);
        // After 0.3 s the broken heart has risen above where b stood.
        Assert.True(brokenHearth.transform.position.y > y0);
        Host.Run(0.5f);
        Assert.Equal(0f, Camera.main.transform.position.x);
        // Object's == treats a destroyed object as equal to null.
        Assert.True(brokenHearth == null);
    }

    [Fact]
    public void LinkIsGoodOnlyWhenEachHeartHasTheOthersColour()
    {
        // A heart that matches in one direction only still makes a bad link, so two one-way pairs
        // and one full pair give 2 bad links and 1 good.
        Link(Pair((a, b) => a.HearthColor == b.CharacterColor && b.HearthColor != a.CharacterColor));
        Link(Pair((a, b) => a.HearthColor != b.CharacterColor && b.HearthColor == a.CharacterColor));
        Link(Pair(Partners));
        Assert.Equal(1, Love.CountGoodConnections);
        Assert.Equal(2, Love.CountBadConnections);
    }

    [Fact]
    public void ThirdBadLinkEndsEveryFigureAndPopsInTheOverlay()
    {
        for (int i = 0; i < 3; i++)
            Link(Pair((a, b) => !Partners(a, b)));
        // The third bad link ends every figure, and the final counts are written at once.
        Assert.Empty(Figures());
        Assert.Equal("x0", Text("FinalGoodCount"));
        Assert.Equal("x3", Text("FinalBadCount"));
        Host.Run(1.5f);
        // 1.5 s later the panel and its buttons have popped up to full scale.
        Assert.Equal(1f, GameObject.Find("Panel").transform.localScale.x);
        Assert.Equal(1f, GameObject.Find("BackToMenu").transform.localScale.x);
        Singleton<GameOverView>.Instance.Hide();
        Assert.Null(GameObject.Find("GameOver"));
    }

    [Fact]
    public void GameOverCancelsThePendingSpawnsAndTheRespawns()
    {
        // With a limit of 1, the first bad link ends the game, and 16 s of play afterwards leaves
        // no figure at all.
        Scenes.Set(Love, "_maxBadConnections", 1);
        Host.Run(5.5f);
        Link(Pair((a, b) => !Partners(a, b)));
        Host.Run(16f);
        Assert.Empty(Object.FindObjectsOfType<Character>());
    }

    [Fact]
    public void BackToMenuAndPlayThenRetryStartNewGames()
    {
        Scenes.Set(Love, "_maxBadConnections", 1);
        Link(Pair((a, b) => !Partners(a, b)));
        // Presses go through Program.Play, which returns null when the named button exists.
        Assert.Null(Program.Play(new[] { "press", "BackToMenu" }));
        Assert.Equal("MenuScene", SceneManager.GetActiveScene().name);
        Assert.Null(Program.Play(new[] { "press", "Play" }));
        // The new game counts from zero, and its new LoveController has a limit of 3 again, so the
        // limit is lowered once more.
        Assert.Equal(0, Love.CountBadConnections);
        Scenes.Set(Love, "_maxBadConnections", 1);
        Link(Pair((a, b) => !Partners(a, b)));
        Assert.Null(Program.Play(new[] { "press", "Retry" }));
        Assert.Equal(0, Love.CountBadConnections);
        Host.Run(15.5f);
        // After Retry, spawning starts over: 15.5 s of play gives 16 figures.
        Assert.Equal(16, Object.FindObjectsOfType<Character>().Length);
    }

    // Puts a counting event in one of the button's event fields.
    static Func<int> Counted(Button button, string field)
    {
        int calls = 0;
        UnityEvent counting = new UnityEvent();
        counting.AddListener(() => calls++);
        // The test event replaces the serialized one, so the button's own listener no longer runs.
        Scenes.Set(button, field, counting);
        return () => calls;
    }

    static (Button, Func<int>) MenuButton(Button.ButtonMode mode)
    {
        // Loading the menu replaces any game scene, and the mode is set before any press.
        SceneManager.LoadScene("MenuScene");
        Button button = GameObject.Find("Play").GetComponent<Button>();
        Scenes.Set(button, "_mode", mode);
        return (button, Counted(button, "_action"));
    }

    [Fact]
    public void ButtonActsOnClick()
    {
        var (button, actions) = MenuButton(Button.ButtonMode.OnClick);
        button.OnPointerDown(null);
        // In OnClick mode the action waits for the release.
        Assert.Equal(0, actions());
        button.OnPointerUp(null);
        Assert.Equal(1, actions());
    }

    [Fact]
    public void ButtonActsOnDownOrRepeatsWhileHeld()
    {
        var (button, actions) = MenuButton(Button.ButtonMode.OnDown);
        // OnDown acts on the press alone, and the release adds nothing.
        button.OnPointerDown(null);
        button.OnPointerUp(null);
        Assert.Equal(1, actions());
        (button, actions) = MenuButton(Button.ButtonMode.OnRepeat);
        button.OnPointerDown(null);
        button.OnPointerUp(null);
        // Held for 1.02 s, the OnRepeat button reaches 7 actions in all, and the release plus 0.5
        // s more adds exactly one; these counts pin its repeat timing.
        button.OnPointerDown(null);
        Host.Run(1.02f);
        Assert.Equal(7, actions());
        button.OnPointerUp(null);
        Host.Run(0.5f);
        Assert.Equal(8, actions());
    }

    [Fact]
    public void ButtonIgnoresReleaseAfterDragOffAndActsOnlyWhileInteractable()
    {
        var (button, actions) = MenuButton(Button.ButtonMode.OnClick);
        button.OnPointerDown(null);
        // A release after the pointer has left the button does nothing, while coming back in
        // before the release lets it act.
        button.OnPointerExit(null);
        button.OnPointerUp(null);
        Assert.Equal(0, actions());
        button.OnPointerDown(null);
        button.OnPointerExit(null);
        button.OnPointerEnter(null);
        button.OnPointerUp(null);
        Assert.Equal(1, actions());

        Func<int> refused = Counted(button, "_noInteractableAction");
        // While not interactable, a press runs the refusal event instead of the action, and within
        // 0.2 s the Image's renderer is tinted to half alpha.
        button.Interactable = false;
        button.OnPointerDown(null);
        button.OnPointerUp(null);
        Host.Run(0.2f);
        Assert.Equal(1, actions());
        Assert.Equal(1, refused());
        Assert.Equal(new Color(1f, 1f, 1f, 0.5f), button.gameObject.GetComponent<Image>().canvasRenderer.GetColor());
    }
}
