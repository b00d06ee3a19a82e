/*
 * Runs the game as a text session. The scene builders are registered, and the menu is loaded and
 * printed. Each non-blank line of standard input is then echoed and played through Play, and the
 * reply is Play's error message or else a fresh Show report. Play converts a tap's world point to
 * a screen point with the main camera, then has Host.Tap run one frame with the button down. A
 * wait advances time in whole frames, and a press calls a named button's pointer handlers
 * directly. Show reads only the objects active at that moment, so it depends on the object names
 * given in Scenes.
 */
using System;
using System.Globalization;
using System.Text;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

/// <summary>
/// The start: loads the menu, plays the commands read from standard input as a player would, and
/// after each prints what the screen shows.
/// </summary>
public static class Program
{
    public static void Main(string[] args)
    {
        // Makes float.Parse and the 0.0 formats use a dot whatever the machine's locale, so the
        // same input reads and prints the same everywhere.
        CultureInfo.CurrentCulture = CultureInfo.InvariantCulture;
        // An optional integer first argument seeds the random generator, so the same seed and the
        // same input give the same figures.
        if (args.Length > 0)
            UnityEngine.Random.InitState(int.Parse(args[0]));
        Scenes.Register();
        SceneManager.LoadScene("MenuScene");
        Console.Write(Show());
        string line;
        while ((line = Console.ReadLine()) != null)
        {
            string[] words = line.Split(' ', StringSplitOptions.RemoveEmptyEntries);
            // Lines of only spaces are skipped, and Split drops empty entries, so "tap  1 2" with
            // two spaces still gives three words.
            if (words.Length > 0)
                Console.Write("> " + line + "\n" + (Play(words) ?? Show()));
        }
    }

    /// <summary>
    /// tap X Y (a world point), wait SECONDS, press NAME; returns what went wrong, or null.
    /// </summary>
    public static string Play(string[] words)
    {
        switch (words[0])
        {
            case "tap":
                // Missing or non-numeric coordinates make the parse throw, and nothing here
                // catches it.
                Host.Tap(Camera.main.WorldToScreenPoint(new Vector3(float.Parse(words[1]), float.Parse(words[2]), 0f)));
                return null;
            case "wait":
                Host.Run(float.Parse(words[1]));
                return null;
            case "press":
                com.RalleVel.Button button = GameObject.Find(words[1])?.GetComponent<com.RalleVel.Button>();
                if (button == null)
                    return "no button " + words[1] + "\n";
                // A down followed by an up, with no event data, counts as one full press.
                button.OnPointerDown(null);
                button.OnPointerUp(null);
                return null;
            default:
                return "unknown command " + words[0] + "\n";
        }
    }

    static string Text(string name)
    {
        return GameObject.Find(name).GetComponent<Text>().text;
    }

    public static string Show()
    {
        StringBuilder screen = new StringBuilder("scene " + SceneManager.GetActiveScene().name + "\n");
        foreach (Character character in UnityEngine.Object.FindObjectsOfType<Character>())
        {
            Vector3 position = character.transform.position;
            Transform heart = character.transform.Find("Heart");
            string shine = heart.Find("HeartShine").gameObject.activeSelf ? " shining" : "";
            // A figure whose Heart object is inactive is reported as ending instead of with a
            // heart colour.
            string state = heart.gameObject.activeSelf ? $"heart {Scenes.ColorName(character.HearthColor)}{shine}" : "ending";
            screen.Append($"figure ({position.x:0.0}, {position.y:0.0}) {Scenes.ColorName(character.CharacterColor)} {state}\n");
        }
        // Each of these lines appears only while its object is active, because GameObject.Find
        // skips inactive ones; Selected and GameOver start inactive.
        if (GameObject.Find("HUD") != null)
            screen.Append($"good {Text("GoodCount")} bad {Text("BadCount")}\n");
        GameObject selected = GameObject.Find("Selected");
        if (selected != null)
            screen.Append($"selected {Scenes.ColorName(selected.GetComponent<Image>().color)} heart {Scenes.ColorName(GameObject.Find("SelectedHeart").GetComponent<Image>().color)}\n");
        if (GameObject.Find("GameOver") != null)
            screen.Append($"game over: good {Text("FinalGoodCount")} bad {Text("FinalBadCount")}\n");
        foreach (com.RalleVel.Button button in UnityEngine.Object.FindObjectsOfType<com.RalleVel.Button>())
            screen.Append("button " + button.gameObject.name + "\n");
        return screen.ToString();
    }
}
