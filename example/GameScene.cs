/*
 * Builds every object of the town scene in code and wires them into a GameManager and the
 * contestants' controllers. Build makes a new instance, and its constructor creates the manager,
 * the camera, the player, an eight-point route, the rivals, a 17 by 17 grid of tagged objects with
 * the centre left empty, and a canvas of panels. Build then stores the result in Current, where
 * the command loop finds its buttons and rivals. The controllers are left disabled and all panels
 * but loading and main are hidden. Contestant gives each body four children in a fixed order, and
 * the GetChild lookups depend on that order.
 */
using System;
using System.Linq;
using UnityEngine;
using UnityEngine.AI;
using UnityEngine.UI;

/// <summary>
/// Builds the game's scene in code, as the scene file would: the camera, the player, seven rivals
/// and their route, the town's objects, and the UI that GameManager's fields name.
/// </summary>
public class GameScene
{
    public const string Name = "Town";

    /// <summary>The scene built last; Home and Replay build a new one.</summary>
    public static GameScene Current;

    public GameManager manager;
    public GameObject playButton;
    public GameObject pauseButton;
    public GameObject resumeButton;
    public Image[] swatches;
    public EnemyController[] rivals;

    /// <summary>
    /// The length sets how many rivals are built and gives their shown names. The enemy1 to enemy7
    /// wiring reads indexes 0 to 6, so at least seven names are needed.
    /// </summary>
    static readonly string[] rivalNames = { "Max", "Leo", "Mia", "Zoe", "Sam", "Ivy", "Kai" };
    /// <summary>
    /// The length sets how many swatches exist, and so the valid range for the "color N" command,
    /// here 0 to 3.
    /// </summary>
    static readonly Color[] swatchColors = { new Color(1f, 0.2f, 0.2f), new Color(0.2f, 0.8f, 0.2f), new Color(0.2f, 0.4f, 1f), Color.yellow };

    public static void Build()
    {
        // The constructor does all the building, so each call makes a fresh set of objects and
        // replaces the previous Current.
        Current = new GameScene();
    }

    GameScene()
    {
        manager = Make("GameManager", null, Vector3.zero, typeof(GameManager)).GetComponent<GameManager>();
        GameObject cameraObject = Make("Main Camera", null, new Vector3(0f, 3f, 12f), typeof(Camera), typeof(CamController));
        // Camera.main finds the camera by this tag. The 180 degree yaw turns it from z = 12 back
        // toward the origin, tilted 15 degrees down.
        cameraObject.tag = "MainCamera";
        cameraObject.transform.eulerAngles = new Vector3(15f, 180f, 0f);
        CamController cam = cameraObject.GetComponent<CamController>();

        Transform body = Contestant("Player", Vector3.zero, typeof(CharacterController), typeof(AudioSource), typeof(PlayerController));
        PlayerController player = body.GetComponent<PlayerController>();
        // Indexes 0 to 3 match the order in which Contestant creates Hole, Trigger, Crown and
        // Name. Reordering those calls breaks these lookups.
        player.hole = body.GetChild(0);
        player.m_collider = body.GetChild(1);
        player.crown = body.GetChild(2).gameObject;
        player.nameText = body.GetChild(3).GetComponent<TextMesh>();
        player.cam = cam;
        // The engine runs Start and Update only on enabled behaviours, so the player stays idle
        // until something enables it.
        player.enabled = false;
        cam.player = body;
        manager.player = player;
        manager.playerController = player;

        Transform route = Make("Route", null, Vector3.zero).transform;
        // Eight points 45 degrees apart on radius 30; for example, i = 2 gives Around(90, 30) =
        // (30, 0, 0).
        for (int i = 0; i < 8; i++)
        {
            Make("Point", route, Around(i * 45f, 30f));
        }
        rivals = new EnemyController[rivalNames.Length];
        for (int i = 0; i < rivals.Length; i++)
        {
            // Rivals sit on radius 22 at 45, 90 and so on up to 315 degrees, so none starts at the
            // player's origin.
            body = Contestant(rivalNames[i], Around((i + 1) * 45f, 22f), typeof(NavMeshAgent), typeof(EnemyController));
            EnemyController rival = body.GetComponent<EnemyController>();
            rival.hole = body.GetChild(0);
            rival.m_collider = body.GetChild(1);
            rival.crown = body.GetChild(2).gameObject;
            rival.nameText = body.GetChild(3).GetComponent<TextMesh>();
            // The eyes are added after the four fixed children, as children 4 and 5, so they don't
            // shift the GetChild indexes above.
            rival.eyeLeft = Make("Left eye", body, Vector3.zero).transform;
            rival.eyeLeft.eulerAngles = new Vector3(0f, -15f, 0f);
            rival.eyeRight = Make("Right eye", body, Vector3.zero).transform;
            rival.eyeRight.eulerAngles = new Vector3(0f, 15f, 0f);
            // Every rival shares this one route transform.
            rival.randPoints = route;
            rival.enabled = false;
            rivals[i] = rival;
        }
        manager.enemy1 = rivals[0];
        manager.enemy2 = rivals[1];
        manager.enemy3 = rivals[2];
        manager.enemy4 = rivals[3];
        manager.enemy5 = rivals[4];
        manager.enemy6 = rivals[5];
        manager.enemy7 = rivals[6];
        // This keeps the order of rivals, so enemyTransforms[i] and the arrow dirImages[i] refer
        // to the same rival when Show pairs them.
        manager.enemyTransforms = rivals.Select(r => r.transform).ToArray();

        // The town: a grid of objects 5 apart, with the player's starting spot left clear.
        for (int i = 0; i < 17; i++)
        {
            for (int j = 0; j < 17; j++)
            {
                // Cell (8, 8) maps to world (0, 0, 0), the player's start, so 288 objects are made
                // rather than 289.
                if (i == 8 && j == 8)
                {
                    continue;
                }
                // The tests run in order, and Large cells are also odd-odd, so Large must come
                // first. For example, (1,1) gives Large, (3,3) and (1,3) give Medium, (4,0) gives
                // Tree because (4+0) % 9 == 4, and (0,0) gives Small.
                string tag = i % 4 == 1 && j % 4 == 1 ? "Large" : i % 2 == 1 && j % 2 == 1 ? "Medium" : (i + 2 * j) % 9 == 4 ? "Tree" : "Small";
                GameObject thing = Make(tag, null, new Vector3(i * 5f - 40f, 0f, j * 5f - 40f), typeof(BoxCollider));
                // Show counts what is left of the town by these tags.
                thing.tag = tag;
                // A collider's box is its lossy scale, so Large boxes are 2 across and Small ones
                // 0.5 across.
                thing.transform.localScale = Vector3.one * (tag == "Large" ? 2f : tag == "Small" ? 0.5f : 1f);
            }
        }

        Transform canvas = Make("Canvas", null, Vector3.zero, typeof(RectTransform)).transform;
        manager.loadingPanel = Make("Loading panel", canvas, Vector3.zero, typeof(RectTransform));
        manager.loadingBar = Ui<Image>("Loading bar", manager.loadingPanel);
        // Starts empty; Show prints this as a percentage while the loading panel is up.
        manager.loadingBar.fillAmount = 0f;

        manager.mainPanel = Make("Main panel", canvas, Vector3.zero, typeof(RectTransform));
        manager.inputField = Ui<InputField>("Name field", manager.mainPanel);
        playButton = Ui<Image>("Play button", manager.mainPanel).gameObject;
        swatches = new Image[swatchColors.Length];
        for (int i = 0; i < swatches.Length; i++)
        {
            swatches[i] = Ui<Image>("Swatch", manager.mainPanel);
            swatches[i].color = swatchColors[i];
        }
        // A new Material's colour starts white; Show prints it in the menu line.
        manager.playerMaterial = new Material();

        manager.gameplayPanel = Make("Gameplay panel", canvas, Vector3.zero, typeof(RectTransform));
        manager.timerText = Ui<Text>("Timer", manager.gameplayPanel);
        manager.tutorialObject = Ui<Text>("Tutorial hint", manager.gameplayPanel).gameObject;
        pauseButton = Ui<Image>("Pause button", manager.gameplayPanel).gameObject;
        manager.scoreText = new Text[4];
        for (int i = 0; i < manager.scoreText.Length; i++)
        {
            // Each score text gets its own "Score row" parent under the gameplay panel.
            manager.scoreText[i] = Ui<Text>("Score", Make("Score row", manager.gameplayPanel.transform, Vector3.zero, typeof(RectTransform)));
        }
        // The lambda ignores r and makes one arrow per rival, in rival order.
        manager.dirImages = rivals.Select(r => (RectTransform)Ui<Image>("Arrow", manager.gameplayPanel).transform).ToArray();
        // This is hidden after its children are made; they stay active themselves but are not
        // active in the hierarchy.
        manager.gameplayPanel.SetActive(false);

        manager.eliminatedText = Ui<Text>("Eliminated", canvas.gameObject);
        manager.eliminatedText.gameObject.SetActive(false);

        manager.pausePanel = Make("Pause panel", canvas, Vector3.zero, typeof(RectTransform));
        resumeButton = Ui<Image>("Resume button", manager.pausePanel).gameObject;
        manager.pausePanel.SetActive(false);

        manager.gameoverPanel = Make("Game over panel", canvas, Vector3.zero, typeof(RectTransform));
        manager.statusText = Ui<Text>("Status", manager.gameoverPanel);
        // Eight final score texts, the same count as scoreList and namesList below.
        manager.finalScoreTexts = Enumerable.Range(0, 8).Select(i => Ui<Text>("Final score", manager.gameoverPanel)).ToArray();
        manager.homeButton = Ui<Image>("Home button", manager.gameoverPanel).gameObject;
        manager.homeButton.SetActive(false);
        manager.replayButton = Ui<Image>("Replay button", manager.gameoverPanel).gameObject;
        manager.replayButton.SetActive(false);
        manager.gameoverPanel.SetActive(false);

        // Eight slots, matching the player plus rivalNames' seven entries.
        manager.scoreList = new int[8];
        manager.namesList = new string[8];
    }

    /// <summary>
    /// Angles run from +z toward +x: Around(0, r) is (0, 0, r) and Around(90, 30) is about (30, 0,
    /// 0).
    /// </summary>
    static Vector3 Around(float degrees, float radius)
    {
        double angle = degrees * Math.PI / 180.0;
        return new Vector3((float)Math.Sin(angle) * radius, 0f, (float)Math.Cos(angle) * radius);
    }

    /// <summary>
    /// SetParent with false, then localPosition, places the object relative to its parent; a null
    /// parent leaves it at the root with a world position.
    /// </summary>
    static GameObject Make(string name, Transform parent, Vector3 position, params Type[] components)
    {
        GameObject made = new GameObject(name, components);
        made.transform.SetParent(parent, false);
        made.transform.localPosition = position;
        return made;
    }

    /// <summary>
    /// Adds a RectTransform and a T to a new child of parent, and returns the T.
    /// </summary>
    static T Ui<T>(string name, GameObject parent)
    {
        return Make(name, parent.transform, Vector3.zero, typeof(RectTransform), typeof(T)).GetComponent<T>();
    }

    /// <summary>A contestant's object: the hole, its trigger, a hidden crown and its name over it.</summary>
    static Transform Contestant(string name, Vector3 position, params Type[] components)
    {
        // A Rigidbody is prepended to every contestant because CharacterController.SimpleMove
        // writes its velocity through GetComponent<Rigidbody>.
        Transform body = Make(name, null, position, components.Prepend(typeof(Rigidbody)).ToArray()).transform;
        Make("Hole", body, Vector3.zero);
        GameObject trigger = Make("Trigger", body, Vector3.zero, typeof(BoxCollider));
        trigger.transform.localScale = new Vector3(2f, 1f, 2f);
        // As a trigger, this 2 by 1 by 2 box makes Engine.Triggers send OnTriggerEnter up to the
        // body's controller when something overlaps it.
        trigger.GetComponent<Collider>().isTrigger = true;
        Make("Crown", body, new Vector3(0f, 2f, 0f)).SetActive(false);
        // The text sits 3 above the body; Show reads it and its parent's position back.
        Make("Name", body, new Vector3(0f, 3f, 0f), typeof(TextMesh)).GetComponent<TextMesh>().text = name;
        return body;
    }
}
