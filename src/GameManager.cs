/*
 * Runs one match and its menus. Start either shows a timed loading bar or, after Replay, calls
 * StartGame at once. StartGame enables the player and seven rivals and starts TimerCoroutine,
 * whose first 60-second round and later 20-second rounds each remove the last in-play entry of
 * namesList. Sort, reached through ScoreAdded whenever a controller scores, rebuilds the ranked
 * arrays, redraws the leaderboard and moves the crown, and TimerCoroutine and GameOver read those
 * arrays. Entrants are matched by name label text, and Update keeps edge arrows on off-screen
 * rivals.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public class GameManager : MonoBehaviour {

    Camera mainCamera;

    public GameObject gameplayPanel;
    public GameObject loadingPanel;
    public GameObject gameoverPanel;
    public GameObject mainPanel;
    public GameObject pausePanel;
    public GameObject homeButton;
    public GameObject replayButton;
    public GameObject tutorialObject;
    /// <summary>
    /// Paired by index with dirImages. Update reads enemyTransforms[i] for every dirImages entry,
    /// so this array needs at least as many elements.
    /// </summary>
    public Transform[] enemyTransforms;
    public Material playerMaterial;

    public PlayerController playerController;
    public PlayerController player;
    public EnemyController enemy1;
    public EnemyController enemy2;
    public EnemyController enemy3;
    public EnemyController enemy4;
    public EnemyController enemy5;
    public EnemyController enemy6;
    public EnemyController enemy7;
    public carSpawn sp;
    public carSpawn1 sp1;
    public carSpawn2 sp2;
    

    public carSpawn[] humanSpawns;

    public Image loadingBar;
    /// <summary>
    /// Leaderboard rows. Sort writes only entries 0 to 3, and entry 3 shows fourth place or, when
    /// the player is outside the top three, the player's own rank.
    /// </summary>
    public Text[] scoreText;
    public Text[] finalScoreTexts;
    public Text timerText;
    public Text statusText;
    public Text finalScoreText;
    public Text eliminatedText;

    public InputField inputField;

    bool isGameOver;
    bool isGameStarted;
    int noOfPlayer;
    int timer;
    /// <summary>
    /// Parallel arrays of eight entries, filled with index 0 as the player and 1 to 7 as the
    /// rivals, then reordered by rank in Sort.
    /// </summary>
    public int[] scoreList;
    public string[] namesList;
    public string[] enemyNames;

    WaitForSeconds wait = new WaitForSeconds(1f);
    string spaceString = " ";
    string hyphenString = " - ";

    public static GameManager instance;
    GameObject currentCrown;

    public RectTransform[] dirImages;

    Vector3 upRotation = new Vector3(0f, 0f, 90f);
    Vector3 downRotation = new Vector3(0f, 0f, 270f);
    Vector3 leftRotation = new Vector3(0f, 0f, 180f);
    Vector3 rightRotation = new Vector3(0f, 0f, 0f);

    void Start ()
    {
        instance = this;
        Application.targetFrameRate = 60;
        // Time.timeScale is global and outlasts a scene load, so this undoes a pause still in
        // force when Home or Replay reloads the scene.
        Time.timeScale = 1f;
        isGameOver = false;
        isGameStarted = false;
        mainCamera = Camera.main;

        string playerName = PlayerPrefs.GetString("PlayerName", "Guest123");
        inputField.text = playerName;
        // This label text is the key that Sort, SetCrown, TimerCoroutine and GameOver match
        // against namesList, so the player's name needs to differ from every rival's.
        player.nameText.text = playerName;

        // DisableTutorial stores this key, so later sessions start with the tutorial hidden.
        if (PlayerPrefs.HasKey("TutorialShow"))
        {
            tutorialObject.SetActive(false);
        }

        // Replay sets this flag before reloading. Clearing it here means a later reload through
        // Home shows the loading bar again.
        if (PlayerPrefs.GetInt("PlayAgain", 0) == 1)
        {
            loadingPanel.SetActive(false);
            PlayerPrefs.SetInt("PlayAgain", 0);
            StartGame();
        }
        else
        {
            StartCoroutine(LoadingCoroutine());
        }

    }

    /// <summary>
    /// Fills the bar in 40 steps of 0.025, reaching 1.0 after about 2 s if it starts empty, then
    /// waits 0.5 s before hiding the panel.
    /// </summary>
    IEnumerator LoadingCoroutine()
    {
        WaitForSeconds waitLoading = new WaitForSeconds(0.05f);
        for (int i = 0; i < 40; i++)
        {
            yield return waitLoading;
            loadingBar.fillAmount += 0.025f;
        }
        yield return new WaitForSeconds(0.5f);
        loadingPanel.SetActive(false);
    }

    void AssignName()
    {
        

        
    }

    public void ChangePlayerName()
    {
        // An empty field restores the saved name, or the default, instead of saving a blank one.
        if (inputField.text == string.Empty)
        {
            inputField.text = PlayerPrefs.GetString("PlayerName", "Guest123");
        }
        else
        {
            PlayerPrefs.SetString("PlayerName", inputField.text);
            player.nameText.text = inputField.text;
        }
    }

    public void ChangePlayerColor(Image img)
    {
        playerMaterial.color = img.color;
    }

    public void StartGame()
    {
        playerController.enabled = true;
        player.enabled = true;
        enemy1.enabled = true;
        enemy2.enabled = true;
        enemy3.enabled = true;
        enemy4.enabled = true;
        enemy5.enabled = true;
        enemy6.enabled = true;
        enemy7.enabled = true;
        gameplayPanel.SetActive(true);
        mainPanel.SetActive(false);
        isGameStarted = true;
        // Eight entrants: the player and seven rivals. TimerCoroutine counts this down to pick who
        // is removed next.
        noOfPlayer = 8;
        Invoke("Sort", 0.2f);
        StartCoroutine(TimerCoroutine(60));
        Monotization.LoadAds();
        Invoke("DisableTutorial", 6f);
    }

    void DisableTutorial()
    {
        tutorialObject.SetActive(false);
        PlayerPrefs.SetInt("TutorialShow", 1);
    }

    /// <summary>
    /// Counts down one second per displayed number, from time down to 1, then removes one entrant.
    /// After the decrement, namesList[noOfPlayer] is the lowest-ranked entrant still in play,
    /// because Sort ranks removed rivals last. For example, the first expiry turns 8 into 7 and
    /// removes index 7, and the next turns 7 into 6 and removes index 6.
    /// </summary>
    IEnumerator TimerCoroutine(int time)
    {
        this.timer = time;
        for (int i = time; i > 0; i--)
        {
            timerText.text = i.ToString();
            yield return wait;
        }
        noOfPlayer--;
        // With three entrants left, the parent of row 3 is hidden; with two left, the parent of
        // row 2.
        if (noOfPlayer == 3)
        {
            scoreText[3].transform.parent.gameObject.SetActive(false);
        }
        else if (noOfPlayer == 2)
        {
            scoreText[2].transform.parent.gameObject.SetActive(false);
        }
        // Removing the player ends the match at place noOfPlayer + 1; for example, removal at
        // index 5 is sixth place.
        if (namesList[noOfPlayer] == player.nameText.text)
        {
            playerController.enabled = false;
            player.enabled = false;
            eliminatedText.text = player.nameText.text + " Eliminated";
            eliminatedText.gameObject.SetActive(true);
            GameOver(noOfPlayer + 1);
        }
        else if (namesList[noOfPlayer] == enemy1.nameText.text)
        {
            // A removed rival is deactivated, which drops it from Update's arrow loop and ranks it
            // last in later sorts. Its arrow is the dirImages entry one below its number.
            enemy1.enabled = false;
            enemy1.gameObject.SetActive(false);
            eliminatedText.text = enemy1.nameText.text + " Eliminated";
            eliminatedText.gameObject.SetActive(true);
            dirImages[0].gameObject.SetActive(false);
        }
        else if (namesList[noOfPlayer] == enemy2.nameText.text)
        {
            enemy2.enabled = false;
            enemy2.gameObject.SetActive(false);
            eliminatedText.text = enemy2.nameText.text + " Eliminated";
            eliminatedText.gameObject.SetActive(true);
            dirImages[1].gameObject.SetActive(false);
        }
        else if (namesList[noOfPlayer] == enemy3.nameText.text)
        {
            enemy3.enabled = false;
            enemy3.gameObject.SetActive(false);
            eliminatedText.text = enemy3.nameText.text + " Eliminated";
            eliminatedText.gameObject.SetActive(true);
            dirImages[2].gameObject.SetActive(false);
        }
        else if (namesList[noOfPlayer] == enemy4.nameText.text)
        {
            enemy4.enabled = false;
            enemy4.gameObject.SetActive(false);
            eliminatedText.text = enemy4.nameText.text + " Eliminated";
            eliminatedText.gameObject.SetActive(true);
            dirImages[3].gameObject.SetActive(false);
        }
        else if (namesList[noOfPlayer] == enemy5.nameText.text)
        {
            enemy5.enabled = false;
            enemy5.gameObject.SetActive(false);
            eliminatedText.text = enemy5.nameText.text + " Eliminated";
            eliminatedText.gameObject.SetActive(true);
            dirImages[4].gameObject.SetActive(false);
        }
        else if (namesList[noOfPlayer] == enemy6.nameText.text)
        {
            enemy6.enabled = false;
            enemy6.gameObject.SetActive(false);
            eliminatedText.text = enemy6.nameText.text + " Eliminated";
            eliminatedText.gameObject.SetActive(true);
            dirImages[5].gameObject.SetActive(false);
        }
        else if (namesList[noOfPlayer] == enemy7.nameText.text)
        {
            enemy7.enabled = false;
            enemy7.gameObject.SetActive(false);
            eliminatedText.text = enemy7.nameText.text + " Eliminated";
            eliminatedText.gameObject.SetActive(true);
            dirImages[6].gameObject.SetActive(false);
        }
        // One entrant left ends the match as a win. If the player was just removed at index 1,
        // GameOver(2) already ran and this call stops at its guard, so the status stays Gameover.
        if (noOfPlayer == 1)
        {
            GameOver(1);
        }
        // Shows the elimination text for 2 s, then starts the next 20-second round unless the
        // match has ended.
        yield return wait;
        yield return wait;
        eliminatedText.gameObject.SetActive(false);
        if (!isGameOver)
        {
            StartCoroutine(TimerCoroutine(20));
        }
    }

    public void ScoreAdded()
    {
        Sort();
    }

    void Sort()
    {
        scoreList[0] = player.score;
        scoreList[1] = enemy1.score;
        scoreList[2] = enemy2.score;
        scoreList[3] = enemy3.score;
        scoreList[4] = enemy4.score;
        scoreList[5] = enemy5.score;
        scoreList[6] = enemy6.score;
        scoreList[7] = enemy7.score;

        namesList[0] = player.nameText.text;
        namesList[1] = enemy1.nameText.text;
        namesList[2] = enemy2.nameText.text;
        namesList[3] = enemy3.nameText.text;
        namesList[4] = enemy4.nameText.text;
        namesList[5] = enemy5.nameText.text;
        namesList[6] = enemy6.nameText.text;
        namesList[7] = enemy7.nameText.text;

        // Eliminated rivals are inactive and sort below everyone still in play, so a tie never
        // leaves one at the index that the next round removes.
        bool[] inPlay = { true, enemy1.gameObject.activeSelf, enemy2.gameObject.activeSelf,
            enemy3.gameObject.activeSelf, enemy4.gameObject.activeSelf, enemy5.gameObject.activeSelf,
            enemy6.gameObject.activeSelf, enemy7.gameObject.activeSelf };

        // Selection sort by descending score, swapping names and inPlay alongside so the arrays
        // stay paired by index.
        for (int i = 0; i < (scoreList.Length - 1); i++)
        {
            int index = i;

            for (int j = i + 1; j < scoreList.Length; j++)
            {
                // When exactly one of the pair is in play, that one ranks higher. Otherwise the
                // strictly higher score wins, so among equal scores the earliest index is chosen
                // at each step.
                if (inPlay[j] != inPlay[index] ? inPlay[j] : scoreList[j] > scoreList[index])
                    index = j;
            }
            int tempScore = scoreList[index];
            scoreList[index] = scoreList[i];
            scoreList[i] = tempScore;

            string tempName = namesList[index];
            namesList[index] = namesList[i];
            namesList[i] = tempName;

            bool tempInPlay = inPlay[index];
            inPlay[index] = inPlay[i];
            inPlay[i] = tempInPlay;
        }

        foreach (var item in scoreText)
        {
            item.color = Color.black;
        }
        bool isPlayerCounted = false;
        // Rows 0 to 2 take the top three. At index 3, if the player was among them, row 3 takes
        // fourth place and the loop stops. If not, the loop runs on until it finds the player;
        // sixth place, for example, writes "6 - name score" into row 3. If no entry matches the
        // player's label, row 3 keeps its previous text.
        for (int i = 0; i < scoreList.Length; i++)
        {
            if (i < 3)
            {
                scoreText[i].text = i + 1 + hyphenString + namesList[i] + "  " + scoreList[i];
                if (namesList[i] == player.nameText.text)
                {
                    scoreText[i].color = Color.white;
                    isPlayerCounted = true;
                }
            }
            else if (!isPlayerCounted)
            {
                if (namesList[i] == player.nameText.text)
                {
                    scoreText[3].text = i + 1 + hyphenString + namesList[i] + spaceString + scoreList[i];
                    scoreText[3].color = Color.white;
                    break;
                }
            }
            else
            {
                scoreText[i].text = i + 1 + hyphenString + namesList[i] + "  " + scoreList[i];
                break;
            }

        }

        SetCrown();
    }

    /// <summary>
    /// Hides the previously shown crown and shows the crown of whoever is first in namesList,
    /// matched by name. The null check covers the first call, before any crown is stored.
    /// </summary>
    void SetCrown()
    {
        if(currentCrown != null)
        {
            currentCrown.SetActive(false);
        }

        if (namesList[0] == player.nameText.text)
        {
            player.crown.SetActive(true);
            currentCrown = player.crown;
        }
        else if (namesList[0] == enemy1.nameText.text)
        {
            enemy1.crown.SetActive(true);
            currentCrown = enemy1.crown;
        }
        else if (namesList[0] == enemy2.nameText.text)
        {
            enemy2.crown.SetActive(true);
            currentCrown = enemy2.crown;
        }
        else if (namesList[0] == enemy3.nameText.text)
        {
            enemy3.crown.SetActive(true);
            currentCrown = enemy3.crown;
        }
        else if (namesList[0] == enemy4.nameText.text)
        {
            enemy4.crown.SetActive(true);
            currentCrown = enemy4.crown;
        }
        else if (namesList[0] == enemy5.nameText.text)
        {
            enemy5.crown.SetActive(true);
            currentCrown = enemy5.crown;
        }
        else if (namesList[0] == enemy6.nameText.text)
        {
            enemy6.crown.SetActive(true);
            currentCrown = enemy6.crown;
        }
        else if (namesList[0] == enemy7.nameText.text)
        {
            enemy7.crown.SetActive(true);
            currentCrown = enemy7.crown;
        }
    }

    void Update()
    {
        if (isGameStarted)
        {
            for (int i = 0; i < dirImages.Length; i++)
            {
                if (enemyTransforms[i].gameObject.activeInHierarchy)
                {
                    SetDirectionImages(dirImages[i], enemyTransforms[i]);
                }
            }
        }
    }
    
    /// <summary>
    /// Viewport coordinates run from 0 to 1 across the visible screen, so a rival inside that box
    /// gets no arrow. Otherwise, the first true test in the order right, left, up, down sets the
    /// angle, so a rival beyond a corner gets a sideways arrow. The position is clamped to 2 to 98
    /// percent and converted to pixels; for example, (1.4, 0.5) puts a right-facing arrow at 98
    /// percent width, mid-height.
    /// </summary>
    void SetDirectionImages(RectTransform targetImage, Transform targetTransform)
    {
        Vector3 pos = mainCamera.WorldToViewportPoint(targetTransform.position);
        if (pos.x > 0 && pos.x < 1 && pos.y > 0 && pos.y < 1)
        {
            targetImage.gameObject.SetActive(false);
        }
        else
        {
            targetImage.gameObject.SetActive(true);
            if (pos.x > 1)
            {
                targetImage.eulerAngles = rightRotation;
            }
            else if (pos.x < 0)
            {
                targetImage.eulerAngles = leftRotation;
            }
            else if (pos.y > 1)
            {
                targetImage.eulerAngles = upRotation;
            }
            else if (pos.y < 0)
            {
                targetImage.eulerAngles = downRotation;
            }


            pos.x = Mathf.Clamp(pos.x, 0.02f, 0.98f);
            pos.y = Mathf.Clamp(pos.y, 0.02f, 0.98f);
            targetImage.position = mainCamera.ViewportToScreenPoint(pos);
        }
    }

    /// <summary>
    /// Runs once, since the guard turns later calls into no-ops. It stops every controller, writes
    /// all eight ranked rows into finalScoreTexts with the player's row in black, and reports
    /// Winner only for place 1.
    /// </summary>
    void GameOver(int pos)
    {
        if (isGameOver)
            return;

        isGameOver = true;
        playerController.enabled = false;
        player.enabled = false;
        enemy1.enabled = false;
        enemy2.enabled = false;
        enemy3.enabled = false;
        enemy4.enabled = false;
        enemy5.enabled = false;
        enemy6.enabled = false;
        enemy7.enabled = false;


        for (int i = 0; i < scoreList.Length; i++)
        {
            finalScoreTexts[i].text = i + 1 + hyphenString + namesList[i] + "  " + scoreList[i];
            if (namesList[i] == player.nameText.text)
            {
                finalScoreTexts[i].color = Color.black;
            }
        }

        if (pos == 1)
        {
            statusText.text = "Winner";
        }
        else
        {
            statusText.text = "Gameover";
        }
        StartCoroutine(GameOverCoroutine());
    }

    /// <summary>
    /// Steps run on scaled time: the panel appears after 2 s, Monotization.ShowAds is called after
    /// 4 s, and the buttons appear after 6 s. WaitForSeconds stalls while Time.timeScale is 0.
    /// </summary>
    IEnumerator GameOverCoroutine()
    {
        gameplayPanel.SetActive(false);
        yield return new WaitForSeconds(2f);
        gameoverPanel.SetActive(true);
        yield return new WaitForSeconds(2f);

        Monotization.ShowAds();

        yield return new WaitForSeconds(2f);
        homeButton.SetActive(true);
        replayButton.SetActive(true);
    }
    

    public void Pause()
    {
        // A zero time scale halts FixedUpdate movement and every WaitForSeconds in this class, so
        // the round timer freezes until Resume sets the scale back to 1.
        Time.timeScale = 0f;
        pausePanel.SetActive(true);
        gameplayPanel.SetActive(false);

        Monotization.ShowAds();
    }

    public void Resume()
    {
        Time.timeScale = 1f;
        pausePanel.SetActive(false);
        gameplayPanel.SetActive(true);

        Monotization.LoadAds();
    }

    public void Home()
    {
        // Reloads the scene without the PlayAgain flag, so Start shows the loading bar again.
        SceneManager.LoadScene(SceneManager.GetActiveScene().name);
    }

    public void Replay()
    {
        // Start reads and clears this flag after the reload, then begins a match at once.
        PlayerPrefs.SetInt("PlayAgain", 1);
        SceneManager.LoadScene(SceneManager.GetActiveScene().name);
    }
}
