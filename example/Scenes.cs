/*
 * Builds the menu and game scenes in code and gives each game class, by reflection, the private
 * serialized fields it expects. Both builders are registered with Host under the names that
 * SceneManager.LoadScene looks up, so Register must run before the first load. Object names
 * matter, because Program.Show and the tests find HUD, Selected, GameOver, the counters and the
 * buttons by name and read colours back through ColorName. In the game scene the character,
 * spawner and broken heart are built as prefabs under an inactive root. The live spawn manager and
 * love controller only hold references to them and clone them.
 */
using System;
using System.Reflection;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

/// <summary>
/// The two scenes that Unity would hold, built from the game's classes with their serialized fields
/// set as the inspector would.
/// </summary>
public static class Scenes
{
    public static readonly string[] ColorNames = { "red", "green", "blue", "yellow" };
    /// <summary>
    /// Colors and ColorNames run in parallel: Colors[i] is named ColorNames[i], so (1, 1, 0, 1) is
    /// yellow.
    /// </summary>
    public static readonly Color[] Colors = { new Color(1f, 0f, 0f, 1f), new Color(0f, 1f, 0f, 1f), new Color(0f, 0f, 1f, 1f), new Color(1f, 1f, 0f, 1f) };

    public static void Register()
    {
        Host.Scenes["MenuScene"] = BuildMenu;
        Host.Scenes["GameScene"] = BuildGame;
    }

    public static string ColorName(Color color)
    {
        // A colour that is not exactly one of Colors gives index -1, and indexing with it throws,
        // so only exact palette colours can be named.
        return ColorNames[Array.IndexOf(Colors, color)];
    }

    public static void Set(object target, string field, object value)
    {
        // Only non-public instance fields are looked up, and private fields declared on a base
        // class are not found; a wrong name makes GetField return null and the call throw.
        target.GetType().GetField(field, BindingFlags.Instance | BindingFlags.NonPublic).SetValue(target, value);
    }

    static T Add<T>(string name, Transform parent) where T : Component
    {
        // A null parent leaves the new object as a scene root, and SceneManager.LoadScene destroys
        // roots on the next load.
        T component = new GameObject(name).AddComponent<T>();
        component.transform.parent = parent;
        return component;
    }

    static Text Counter(string name, Transform parent)
    {
        Text counter = Add<Text>(name, parent);
        // Counters start at "x0", the form that the tests compare against.
        counter.text = "x0";
        return counter;
    }

    /// <summary>
    /// The button gets a RectTransform so it can be its own _scaleObject, and a new Image as its
    /// only tint graphic. _noInteractableAction gets an empty event rather than none.
    /// </summary>
    static RectTransform Button(string name, Transform parent, Action action)
    {
        RectTransform rect = Add<RectTransform>(name, parent);
        com.RalleVel.Button button = rect.gameObject.AddComponent<com.RalleVel.Button>();
        UnityEvent onClick = new UnityEvent();
        onClick.AddListener(action);
        Set(button, "_action", onClick);
        Set(button, "_noInteractableAction", new UnityEvent());
        Set(button, "_tintGraphics", new Graphic[] { rect.gameObject.AddComponent<Image>() });
        Set(button, "_scaleObject", rect);
        return rect;
    }

    static void BuildMenu()
    {
        Add<Camera>("Main Camera", null);
        // Play loads the game through the ScenesManager singleton, not through SceneManager
        // directly.
        Button("Play", new GameObject("Canvas").transform, () => com.RalleVel.GlobalSingleton<com.RalleVel.ScenesManager>.Instance.LoadScene(com.RalleVel.ScenesManager.Scene.GameScene));
    }

    static void BuildGame()
    {
        Add<Camera>("Main Camera", null);

        // Prefabs stay under an inactive root, so only their clones wake.
        Transform prefabs = new GameObject("Prefabs").transform;
        prefabs.gameObject.SetActive(false);
        // The prefab figure has Body, Shine and Heart children, with HeartShine under Heart;
        // Program.Show and the tests find these by name.
        Character character = Add<Character>("Character", prefabs);
        Character.CharacterView view = new Character.CharacterView();
        Set(view, "_sprite", new Sprite());
        Set(view, "_shineSprite", new Sprite());
        // One view supplies the figure's sprites, and body colours come from the full Colors
        // palette, which a test may later cut down on this prefab.
        Set(character, "_characterViews", new[] { view });
        Set(character, "_characterColors", Colors);
        SpriteRenderer body = Add<SpriteRenderer>("Body", character.transform);
        body.transform.localScale = new Vector3(0f, 0f, 1f);
        Set(character, "_characterSprite", body);
        Set(character, "_characterShineSprite", Add<SpriteRenderer>("Shine", character.transform));
        SpriteRenderer heart = Add<SpriteRenderer>("Heart", character.transform);
        Set(character, "_hearthSprite", heart);
        Set(character, "_hearthShineSprite", Add<SpriteRenderer>("HeartShine", heart.transform));
        // Shine starts hidden; the tap test checks that it is switched on once the figure is
        // selected.
        character.transform.Find("Shine").gameObject.SetActive(false);
        CharacterSpawner spawner = Add<CharacterSpawner>("CharacterSpawner", prefabs);
        Set(spawner, "_characterPrefab", character);
        BrokenHearth brokenHearth = Add<BrokenHearth>("BrokenHearth", prefabs);
        Set(brokenHearth, "_leftSide", Add<SpriteRenderer>("Left", brokenHearth.transform));
        Set(brokenHearth, "_rightSide", Add<SpriteRenderer>("Right", brokenHearth.transform));

        CharacterSpawnManager spawnManager = Add<CharacterSpawnManager>("CharacterSpawnManager", null);
        // A 5 by 7 grid of 35 cells, whose centres the tests list from (-1.5, -2.8) to (2.5, 3.2).
        Set(spawnManager, "_width", 5);
        Set(spawnManager, "_height", 7);
        Set(spawnManager, "_characterSpawnerprefab", spawner);
        LoveController loveController = Add<LoveController>("LoveController", null);
        // The game ends on the third bad link.
        Set(loveController, "_maxBadConnections", 3);
        Set(loveController, "_brokenHearth", brokenHearth);

        Transform canvas = new GameObject("Canvas").transform;
        CharactersView hud = Add<CharactersView>("HUD", canvas);
        RectTransform goodPanel = Add<RectTransform>("GoodPanel", hud.transform);
        Set(hud, "_shiningHearthPanel", goodPanel);
        // GoodCount and BadCount are the HUD counters that Program.Show prints.
        Set(hud, "_shiningHearthText", Counter("GoodCount", goodPanel));
        RectTransform badPanel = Add<RectTransform>("BadPanel", hud.transform);
        Set(hud, "_brokenHearthPanel", badPanel);
        Set(hud, "_brokenHearthText", Counter("BadCount", badPanel));
        Image frame = Add<Image>("SelectedFrame", hud.transform);
        Image selected = Add<Image>("Selected", frame.transform);
        Set(hud, "_selectedCharacterFrame", frame);
        Set(hud, "_selectedCharacter", selected);
        Set(hud, "_selectedCharacterHearth", Add<Image>("SelectedHeart", selected.transform));
        // Selected starts inactive, so Find("Selected") gives null until a figure is tapped.
        selected.gameObject.SetActive(false);

        GameOverView gameOverView = Add<GameOverView>("GameOverView", canvas);
        RectTransform container = Add<RectTransform>("GameOver", gameOverView.transform);
        Set(gameOverView, "_gameOverContainer", container);
        Image background = Add<Image>("Background", container);
        // The overlay backdrop starts fully transparent.
        background.color = new Color(0f, 0f, 0f, 0f);
        Set(gameOverView, "_backgroundImage", background);
        RectTransform panel = Add<RectTransform>("Panel", container);
        Set(gameOverView, "_gameOverPanel", panel);
        Set(gameOverView, "_shiningHearthText", Counter("FinalGoodCount", panel));
        Set(gameOverView, "_brokenHearthText", Counter("FinalBadCount", panel));
        // Retry and BackToMenu call the game-over view's own methods, and both are listed among
        // the elements that appear with the overlay.
        Set(gameOverView, "_uiApparitionElements", new[] { Button("Retry", panel, gameOverView.Retry), Button("BackToMenu", panel, gameOverView.BackToMenu) });
        // The overlay starts hidden, so Find("GameOver") gives null until the game ends.
        container.gameObject.SetActive(false);
    }
}
