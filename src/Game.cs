/*
 * Holds the one Game instance that other scripts reach through Game.instance, and keeps it across
 * scene loads. Awake destroys any later copy, so the first instance stays. The level generator and
 * player are found lazily on first use.
 */
using UnityEngine;

public class Game : MonoBehaviour
{
    public static Game instance { get { return _instance; } }
    private static Game _instance;

    public LevelGenerator levelGenerator
    {
        get
        {
            // Unity's null check is also true for destroyed objects, so after a scene change the
            // lookup runs again.
            if (_levelGenerator == null)
            {
                _levelGenerator = FindObjectOfType<LevelGenerator>();
            }
            return _levelGenerator;
        }
    }
    private LevelGenerator _levelGenerator;

    public GameObject player
    {
        get
        {
            if (_player == null)
            {
                // The player is the object that carries PlayerMovement.
                _player = FindObjectOfType<PlayerMovement>().gameObject;
            }
            return _player;
        }
    }
    private GameObject _player;

    public ResourceSpawner resourceSpawner;
    private int _screenshotNum = 1;
    public PlayerData playerData;
    public EnemyTracker enemyTracker;
    public SceneTransitioner sceneTransitioner;

    private void Awake()
    {
        if (_instance != null)
        {
            Destroy(gameObject);
            return;
        }

        _instance = this;
    }

    private void Start()
    {
        DontDestroyOnLoad(this);
    }

    private void Update()
    {
        if (Input.GetKeyDown(KeyCode.P))
        {
            // Saves to the folder above the data path, numbered from 1 on each run.
            ScreenCapture.CaptureScreenshot(System.IO.Path.Combine(Application.dataPath, "..", "screenshot" + _screenshotNum + ".png"));
            _screenshotNum++;
        }
    }
}
