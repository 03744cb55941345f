/*
 * Drives the game from the console. Main sets the invariant culture, registers and loads the town
 * scene, runs one frame, then reads lines until input ends or "quit". Command splits each line
 * into a verb and the rest, and turns it into a tap, a drag, a key change, a wait of simulated
 * frames, or a printout from Show. Taps go through Tap, which acts only when the control is
 * visible and the loading panel is not. The scene is fetched from GameScene.Current on each
 * command because Home and Replay rebuild it.
 */
using System;
using System.Globalization;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

/// <summary>
/// The start: does the host's part. It registers the game's scene so that reloads rebuild it,
/// loads it, runs the frames, and turns each typed command into what a player's taps and drags
/// would do.
/// </summary>
public static class Program
{
    static readonly string[] arrowDirections = { "right", "up", "left", "down" };

    public static void Main()
    {
        // With the invariant culture, decimals print and parse with a dot, for example in
        // ToString("0.0") and Number.
        CultureInfo.CurrentCulture = CultureInfo.InvariantCulture;
        SceneManager.AddScene(GameScene.Name, GameScene.Build);
        SceneManager.LoadScene(GameScene.Name);
        // Frame begins with SceneManager.LoadPending, so this first frame builds the scene and
        // starts its behaviours before any command reads GameScene.Current.
        Engine.Frame();
        Console.WriteLine("Commands: wait SECONDS, name [TEXT], color N, play, pause, resume, home, replay, drag DX DY, release, keydown KEY, keyup KEY, show, quit");
        string line;
        while ((line = Console.ReadLine()) != null && line.Trim() != "quit")
        {
            try
            {
                Command(line);
            }
            catch (Exception e) when (e is FormatException || e is IndexOutOfRangeException || e is ArgumentException)
            {
                Console.WriteLine("? " + line + ": " + e.Message);
            }
        }
    }

    /// <summary>Does what one typed command says, as a player's tap, drag or key would.</summary>
    public static void Command(string line)
    {
        // At most two parts: "drag 10 -20" gives ["drag", "10 -20"], and "name Bob Smith" keeps
        // "Bob Smith" whole. A blank line gives no words.
        string[] words = line.Split(' ', 2, StringSplitOptions.RemoveEmptyEntries | StringSplitOptions.TrimEntries);
        GameScene scene = GameScene.Current;
        GameManager game = scene.manager;
        switch (words.Length == 0 ? "" : words[0])
        {
            case "wait":
                // Whole frames at 60 per second, so "wait 0.5" runs 30 frames.
                Engine.Run(Number(words[1]));
                break;
            case "name":
                Tap(game, game.inputField.gameObject, () =>
                {
                    // A bare "name" clears the field to "".
                    game.inputField.text = words.Length > 1 ? words[1] : "";
                    game.ChangePlayerName();
                });
                break;
            case "color":
                // An index of 4 or more throws IndexOutOfRangeException, and a non-number throws
                // FormatException; Main reports both.
                Image swatch = scene.swatches[int.Parse(words[1])];
                Tap(game, swatch.gameObject, () => game.ChangePlayerColor(swatch));
                break;
            case "play":
                Tap(game, scene.playButton, game.StartGame);
                break;
            case "pause":
                Tap(game, scene.pauseButton, game.Pause);
                break;
            case "resume":
                Tap(game, scene.resumeButton, game.Resume);
                break;
            case "home":
                Tap(game, game.homeButton, game.Home);
                break;
            case "replay":
                Tap(game, game.replayButton, game.Replay);
                break;
            case "drag":
                // The first frame has the mouse held at the centre, so GetMouseButtonDown is true
                // on it. Afterwards the pointer stays held at the offset; for example, "drag 100
                // -50" leaves it at (640, 910) until release.
                string[] by = words[1].Split(' ', StringSplitOptions.RemoveEmptyEntries);
                Vector3 centre = new Vector3(Screen.width / 2f, Screen.height / 2f, 0f);
                Input.mouseHeld = true;
                Input.mousePosition = centre;
                Engine.Frame();
                Input.mousePosition = centre + new Vector3(Number(by[0]), Number(by[1]), 0f);
                break;
            case "release":
                // GetMouseButtonUp turns true on the next frame, since the previous held state is
                // only recorded at the end of each frame.
                Input.mouseHeld = false;
                break;
            case "keydown":
            case "keyup":
                // The key name is parsed ignoring case, so "keydown b" holds KeyCode.B.
                Input.SetKey(Enum.Parse<KeyCode>(words[1], true), words[0] == "keydown");
                break;
            case "show":
                Show(scene);
                break;
            case "":
                break;
            default:
                Console.WriteLine("? " + string.Join(" ", words));
                break;
        }
    }

    static float Number(string word) => float.Parse(word, CultureInfo.InvariantCulture);

    /// <summary>A tap reaches a control that is up and not under the loading screen; it takes a frame.</summary>
    static void Tap(GameManager game, GameObject control, Action onTap)
    {
        // The control must be active in the hierarchy and the loading panel hidden. After the
        // action, one frame runs so its effects show.
        if (control.activeInHierarchy && !game.loadingPanel.activeInHierarchy)
        {
            onTap();
            Engine.Frame();
        }
        else
        {
            Console.WriteLine("That is not on the screen now.");
        }
    }

    /// <summary>Prints what the screen shows.</summary>
    static void Show(GameScene scene)
    {
        GameManager game = scene.manager;
        // Loading and main are shown one or the other; the panels checked after them print on
        // their own.
        if (game.loadingPanel.activeInHierarchy)
        {
            Console.WriteLine("Loading: " + Math.Round(game.loadingBar.fillAmount * 100f) + "%");
        }
        else if (game.mainPanel.activeInHierarchy)
        {
            Console.WriteLine("Menu: name [" + game.inputField.text + "], colours 0-" + (scene.swatches.Length - 1) + " (now " + game.playerMaterial.color + "), Play");
        }
        if (game.gameplayPanel.activeInHierarchy)
        {
            Console.WriteLine("Timer " + game.timerText.text + (game.tutorialObject.activeInHierarchy ? ", hint: drag to move" : "") + ", Pause");
            foreach (Text row in game.scoreText)
            {
                // Hidden or empty rows are skipped; white text marks the player's row.
                if (row.gameObject.activeInHierarchy && row.text != "")
                {
                    Console.WriteLine("  " + row.text + (row.color == Color.white ? "   <- you" : ""));
                }
            }
            for (int i = 0; i < game.dirImages.Length; i++)
            {
                RectTransform arrow = game.dirImages[i];
                if (arrow.gameObject.activeInHierarchy)
                {
                    // (int)z / 90 picks the word, so 0 to 89 degrees reads "right" and 135 reads
                    // "up".
                    Console.WriteLine("  Arrow at " + arrow.eulerAngles.z + " degrees (" + arrowDirections[(int)arrow.eulerAngles.z / 90] + ") to " + game.enemyTransforms[i].gameObject.name
                        + " at (" + arrow.position.x.ToString("0") + ", " + arrow.position.y.ToString("0") + ")");
                }
            }
        }
        if (game.eliminatedText.gameObject.activeInHierarchy)
        {
            Console.WriteLine(game.eliminatedText.text);
        }
        if (game.pausePanel.activeInHierarchy)
        {
            Console.WriteLine("Paused, Resume");
        }
        if (game.gameoverPanel.activeInHierarchy)
        {
            Console.WriteLine(game.statusText.text);
            foreach (Text row in game.finalScoreTexts)
            {
                // On the game-over list, black text marks the player's row.
                Console.WriteLine("  " + row.text + (row.color == Color.black ? "   <- you" : ""));
            }
            if (game.homeButton.activeInHierarchy || game.replayButton.activeInHierarchy)
            {
                Console.WriteLine("Home, Replay");
            }
        }
        // Counts the objects still holding the tags GameScene gave them.
        Console.WriteLine("Town: " + GameObject.FindGameObjectsWithTag("Small").Length + " small, " + GameObject.FindGameObjectsWithTag("Medium").Length
            + " medium, " + GameObject.FindGameObjectsWithTag("Large").Length + " large objects left");
        // The player counts as still in while the status text isn't "Gameover"; each rival counts
        // as in while its object is active.
        Contestant(game.player.nameText, game.player.crown, game.player.score, game.statusText.text != "Gameover");
        foreach (EnemyController rival in scene.rivals)
        {
            Contestant(rival.nameText, rival.crown, rival.score, rival.gameObject.activeSelf);
        }
    }

    static void Contestant(TextMesh name, GameObject crown, int score, bool stillIn)
    {
        // The name text's parent is the contestant's body; its x and z are printed as ground
        // coordinates.
        Vector3 position = name.transform.parent.position;
        Console.WriteLine("  " + name.text + (crown.activeSelf ? " (crown)" : "") + " at (" + position.x.ToString("0.0") + ", "
            + position.z.ToString("0.0") + "), score " + score + (stillIn ? "" : ", out"));
    }
}
