/*
 * Runs one level of play as a Unity component and receives GameArea events. StartGame resets the
 * scene objects and asks ThemeManager for a theme; the GameArea is built and InGame entered only
 * after the theme change finishes. Each Update advances a timer that steps the GameArea once per
 * game frame, applies queued turns one per frame, drives the danger indicator and reads pointer
 * and keyboard input. GameArea callbacks track spawned parts, sort landed parts into per-floor
 * lists and start a coroutine that collapses destroyed floors, pausing between floors.
 */
using System.Collections.Generic;
using UnityEngine;

public class Game : MonoBehaviour, IGameAreaListener
{
    public static Game Instance { get; private set; }

    public GameState CurrentGameState { get; private set; }

    public delegate void GameStateChangedHandler(GameState oldState, GameState newState);
    public event GameStateChangedHandler OnGameStateChanged;

    public delegate void ProgressChangedHandler(int current, int max);
    public event ProgressChangedHandler OnProgressChanged;

    public delegate void ScoreChangedHandler(int totalScore, int change, int importanceLevel);
    public event ScoreChangedHandler OnScoreChanged;

    public delegate void GameOverHandler(bool passed);
    public event GameOverHandler OnGameOver;

    //Scene-references
    public GameCamera GameCamera;
    public EndIndicator EndIndicator;
    public ParticleSystem LevelEndParticle;
    
    //Game variables
    private GameArea _gameArea;
    private Dictionary<int, List<BlockPartObject>> _blockPartsPerFloor;
    private List<GameObject> _blockObjects;
    private BlockObject _currentBlock;

    private float _timer;
    private int _currentLevelNo;
    private bool _startGameTriggered;

    private int _preLevelBlockSpawnIndex;
    private int _rotationCount;

    private FloorDestructionData _floorDestructionData;
    private bool _floorDestructionBegin;

    private bool _currentTouchPassedTreshold;
    private bool _touchPreviousDown;
    private bool _touchDown;
    private float _touchDownHorizontalPosition;
    private int _totalRotationHappenedOnCurrentTouch;
    private float _touchDownTimer;

    private bool _doubleTouchFirstAttemptSuccesfull;
    private float _doubleTouchFirstAttemptTimer;

    private int _currentSessionStartGameCount;

    private bool _fastenGameUntilHit;
    private int _gameFrame;

    /// <summary>
    /// While fast drop is on, the step interval is scaled by FastenTimeScale; fast drop ends when a
    /// block is destroyed or the game is cleared.
    /// </summary>
    public float GameFrameTime
    {
        get
        {
            return _fastenGameUntilHit ? Parameters.GameFrameTime * Parameters.FastenTimeScale : Parameters.GameFrameTime;
        }
    }

    public float GameFrameInverseTime
    {
        get
        {
            return 1 / GameFrameTime;
        }
    }

    public GameArea GameArea
    {
        get
        {
            return _gameArea;
        }
    }

    public BlockObject CurrentBlock
    {
        get
        {
            return _currentBlock;
        }
    }

    public int CurrentScore
    {
        get
        {
            return _gameArea != null ? _gameArea.CurrentScore : 0;
        }
    }

    public bool RetryAvailable
    {
        get
        {
            return _gameArea != null ? _gameArea.RetryAvailable : false;
        }
    }

    private void Awake()
    {
        // Loads default parameters only when nothing initialised them before this Awake.
        if (!Parameters.Initialized)
        {
            ParameterData defaultData = new ParameterData();
            defaultData.FillWithDefaults();

            Parameters.Initialize(defaultData);
        }

        Application.targetFrameRate = 60;

        Instance = this;
        CurrentGameState = GameState.MainMenu;
    }

    private void Start()
    {
        ThemeManager.Instance.OnThemeChangeFinished += OnThemeChangeFinished;
    }

    private void OnDestroy()
    {
        // Clears the static Instance only while it still points to this object.
        if (Instance == this)
        {
            Instance = null;
            ThemeManager.Instance.OnThemeChangeFinished -= OnThemeChangeFinished;
        }
    }

    /// <summary>
    /// Destroys every loose and fixed part object and resets input, destruction and speed state.
    /// The GameArea's BlockSpawnIndex is saved before it is dropped, so the next GameArea continues
    /// from it.
    /// </summary>
    private void ClearGame()
    {
        LevelEndParticle.Clear();
        LevelEndParticle.Stop();

        if (_blockObjects != null)
        {
            for (int i = 0; i < _blockObjects.Count; i++)
            {
                GameObject obj = _blockObjects[i];

                Destroy(obj);
            }

            _blockObjects.Clear();
        }

        if (_blockPartsPerFloor != null)
        {
            for (int floor = 0; floor < Parameters.MaxFloorCount; floor++)
            {
                List<BlockPartObject> blockParts = _blockPartsPerFloor[floor];

                for (int i = 0; i < blockParts.Count; i++)
                {
                    BlockPartObject part = blockParts[i];

                    Destroy(part.gameObject);
                }
            }

            // Clearing the dictionary means StartGame must rebuild a list for every floor before
            // any part lands.
            _blockPartsPerFloor.Clear();
        }

        _preLevelBlockSpawnIndex = _gameArea == null ? 0 : _gameArea.BlockSpawnIndex;

        _gameArea = null;
        // Stopping a coroutine by name only works for coroutines started with the same string, as
        // DestroyFloors is.
        StopCoroutine("DestroyFloors");
        _floorDestructionData = null;
        _floorDestructionBegin = false;
        _rotationCount = 0;
        _fastenGameUntilHit = false;

        _gameFrame = 0;

        _currentTouchPassedTreshold = false;
        _touchPreviousDown = false;
        _touchDown = false;
        _touchDownHorizontalPosition = 0;
        _touchDownTimer = 0f;
        _doubleTouchFirstAttemptTimer = 0f;

        // Runs after _gameArea is set to null, so CurrentScore reports 0 to listeners.
        ClearScore();

        EndIndicator.Reset();

        _totalRotationHappenedOnCurrentTouch = 0;
    }

    /// <summary>
    /// The GameArea is not created here: _startGameTriggered tells OnThemeChangeFinished to build
    /// it once the theme change completes.
    /// </summary>
    public void StartGame(int levelNo)
    {
        ClearGame();

        _blockObjects = new List<GameObject>(256);
        _blockPartsPerFloor = new Dictionary<int, List<BlockPartObject>>();
        for (int floor = 0; floor < Parameters.MaxFloorCount; floor++)
        {
            _blockPartsPerFloor.Add(floor, new List<BlockPartObject>(16));
        }

        _timer = 0f;
        _currentLevelNo = levelNo;
        _startGameTriggered = true;

        ThemeManager.Instance.TryChangeTheme(levelNo);

        // Shows an interstitial only on levels that are multiples of the cycle, and never on the
        // session's first start. For example, a cycle of 3 shows it at levels 3, 6 and 9.
        if (Parameters.SuccessfulLevelAdShowCycle > 0 && _currentSessionStartGameCount > 0 && levelNo % Parameters.SuccessfulLevelAdShowCycle == 0 && AdManager.instance != null)
            AdManager.instance.showInterstitial();

        _currentSessionStartGameCount++;
    }

    /// <summary>
    /// Resumes the existing GameArea, so a prior StartGame must have created one.
    /// </summary>
    public void ContinueGame()
    {
        if (AdManager.instance != null)
            AdManager.instance.showInterstitial();

        ChangeGameState(GameState.InGame);
        _gameArea.ContinueGame();
    }

    private void OnThemeChangeFinished()
    {
        // Ignores theme changes that no StartGame requested.
        if (!_startGameTriggered)
            return;

        _startGameTriggered = false;
        _gameArea = new GameArea(_currentLevelNo, _preLevelBlockSpawnIndex);
        _gameArea.AddListener(this);

        if (OnProgressChanged != null)
        {
            OnProgressChanged(_gameArea.CurrentProgress, _gameArea.MaxProgress);
        }

        // Places the warning band 0.55 scene units above the losing floor.
        EndIndicator.SetHeight(Parameters.FloorToEndGame + BlockPartObject.YOffset + 0.55f);

        ChangeGameState(GameState.InGame);
    }

    /// <summary>
    /// Raises OnGameStateChanged only when the state actually changes.
    /// </summary>
    private void ChangeGameState(GameState newState)
    {
        GameState oldState = this.CurrentGameState;
        if (oldState == newState)
            return;

        this.CurrentGameState = newState;
        if (OnGameStateChanged != null)
        {
            OnGameStateChanged(oldState, newState);
        }
    }

    private void ClearScore()
    {
        if (OnScoreChanged != null)
        {
            OnScoreChanged(CurrentScore, 0, 0);
        }
    }

    private float CurrentTouchPosition()
    {
        // Horizontal pointer position scaled to screen width: 0 at the left edge, 1 at the right.
        return Input.mousePosition.x / Screen.width;
    }

    private void Update()
    {
        if (_gameArea != null)
        {
            // These key checks run even during floor destruction and after the game is over.
            if (Input.GetKeyUp(KeyCode.F))
            {
                _gameArea.SetGameOver(true);
            }

            if (Input.GetKeyUp(KeyCode.D))
            {
                _gameArea.DestroyFloorsFromBeginning(3);
            }

            _timer += Time.deltaTime;
            if (_floorDestructionData != null)
            {
                // StartCoroutine runs DestroyFloors up to its first yield at once, setting
                // _floorDestructionBegin, so the coroutine is started only once. Stepping and
                // input pause until it clears the data.
                if (!_floorDestructionBegin)
                {
                    StartCoroutine("DestroyFloors");
                }
            }
            else if (!_gameArea.IsOver)
            {
                if (_gameArea.CurrentHighestFloor >= Parameters.FloorToShowIndicator)
                {
                    // Maps the highest floor from FloorToShowIndicator (0) to FloorToEndGame - 1
                    // (1). For example, with a show floor of 6 and an end floor of 11, floor 8
                    // gives (8 - 6) / 4 = 0.5.
                    float dangerFactor = (float)(_gameArea.CurrentHighestFloor - Parameters.FloorToShowIndicator) / (Parameters.FloorToEndGame - 1 - Parameters.FloorToShowIndicator);
                    dangerFactor = Mathf.Clamp01(dangerFactor);

                    EndIndicator.SetDangerFactor(dangerFactor);
                    EndIndicator.Show();
                }
                else
                {
                    EndIndicator.Reset();
                }

                // A negative count queues left turns and a positive one right turns. One turn is
                // applied per frame, and a refused turn drops the rest of the queue.
                if (_rotationCount != 0)
                {
                    if (_rotationCount < 0)
                    {
                        if (!_gameArea.TurnToLeft())
                        {
                            _rotationCount = 0;
                        }
                        else
                        {
                            _rotationCount++;
                        }
                    }
                    else
                    {
                        if (!_gameArea.TurnToRight())
                        {
                            _rotationCount = 0;
                        }
                        else
                        {
                            _rotationCount--;
                        }
                    }
                }

                // Resetting the timer to 0 discards leftover time, so at most one step runs per
                // Update.
                if (_timer >= GameFrameTime)
                {
                    _gameArea.DoNextStep();
                    _timer = 0f;
                }

                // Input is read only from the fourth Update after ClearGame resets _gameFrame.
                if (_gameFrame > 2)
                {
                    UpdateGameInput();
                }
            }

            _gameFrame++;
        }
    }

    /// <summary>
    /// Turns horizontal drags into queued turns and detects a double tap for fast drop. A tap is a
    /// release that never passed the drag threshold, ended within 0.1 of screen width of the anchor
    /// and was held under DoubleTouchTime. A second tap before the first one's timer reaches
    /// DoubleTouchTime turns fast drop on.
    /// </summary>
    private void UpdateGameInput()
    {
        float currentTouchPos = CurrentTouchPosition();
        // Keeps last frame's press state so a release can be detected below.
        _touchPreviousDown = _touchDown;

        if (_doubleTouchFirstAttemptSuccesfull)
        {
            _doubleTouchFirstAttemptTimer += Time.deltaTime;
            if (_doubleTouchFirstAttemptTimer >= Parameters.DoubleTouchTime)
            {
                _doubleTouchFirstAttemptTimer = 0f;
                _doubleTouchFirstAttemptSuccesfull = false;
            }
        }

        if (Input.GetMouseButton(0))
        {
            if (!_touchDown)
            {
                _touchDown = true;

                _touchDownHorizontalPosition = currentTouchPos;

                _totalRotationHappenedOnCurrentTouch = 0;
            }
        }
        else
        {
            if (_touchDown)
            {
                _touchDown = false;
            }
        }

        if (_touchDown)
        {
            _touchDownTimer += Time.deltaTime;
        }

        // Space requests fast drop directly; a double tap below can request it too.
        bool fastenGameUntilHit = Input.GetKeyDown(KeyCode.Space);

        float touchDiff = Mathf.Abs(_touchDownHorizontalPosition - currentTouchPos);
        if (_touchPreviousDown && !_touchDown && !_currentTouchPassedTreshold && touchDiff < 0.1f)
        {
            if (!_doubleTouchFirstAttemptSuccesfull && _touchDownTimer < Parameters.DoubleTouchTime)
            {
                _doubleTouchFirstAttemptSuccesfull = true;
                _doubleTouchFirstAttemptTimer = 0f;
            }
            else if (_doubleTouchFirstAttemptSuccesfull && _touchDownTimer < Parameters.DoubleTouchTime && _doubleTouchFirstAttemptTimer < Parameters.DoubleTouchTime)
            {
                fastenGameUntilHit = true;
                _doubleTouchFirstAttemptSuccesfull = false;
                _doubleTouchFirstAttemptTimer = 0f;
            }
        }

        if (_touchDown && !_fastenGameUntilHit)
        {
            // A pointer right of the anchor queues -1 (TurnToLeft); any other position queues +1
            // (TurnToRight).
            int rotation = 0;
            if (currentTouchPos > _touchDownHorizontalPosition)
            {
                rotation = -1;
            }
            else
            {
                rotation = 1;
            }

            // Repeated steps in one direction need more travel: 0.1 for the first two, then 0.1
            // times the steps already made. For example, the third step needs 0.2. Reversing
            // direction drops the threshold back to 0.1.
            float treshold = 0.1f;
            if (rotation < 0 && _totalRotationHappenedOnCurrentTouch < 0)
            {
                treshold = 0.1f * Mathf.Abs(_totalRotationHappenedOnCurrentTouch);
            }
            else if (rotation > 0 && _totalRotationHappenedOnCurrentTouch > 0)
            {
                treshold = 0.1f * Mathf.Abs(_totalRotationHappenedOnCurrentTouch);
            }

            if (touchDiff >= treshold)
            {
                Debug.Log("Treshold passed " + treshold + " rotation count: " + _rotationCount);
                _currentTouchPassedTreshold = true;
                _rotationCount += rotation;
                _totalRotationHappenedOnCurrentTouch += rotation;
                // Moves the anchor toward the pointer by the threshold consumed, so the next step
                // measures only the additional travel.
                _touchDownHorizontalPosition -= treshold * rotation;
            }
        }

        if (fastenGameUntilHit)
        {
            // Fast drop starts only when no turn is queued; otherwise the request is dropped.
            if (_rotationCount == 0)
            {
                _fastenGameUntilHit = true;
            }
        }

        if (Input.GetKeyDown(KeyCode.LeftArrow))
        {
            // An arrow key queues one turn only when the queue is empty and fast drop is off.
            if (_rotationCount == 0 && !_fastenGameUntilHit)
            {
                _rotationCount--;
            }
        }
        if (Input.GetKeyDown(KeyCode.RightArrow))
        {
            if (_rotationCount == 0 && !_fastenGameUntilHit)
            {
                _rotationCount++;
            }
        }

        if (!_touchDown)
        {
            _currentTouchPassedTreshold = false;
            _touchDownTimer = 0f;
        }

        // With no press and no arrow key this frame, queued turns are discarded. An arrow-queued
        // turn survives because the next Update applies it before reading input again.
        if (!_touchDown && !Input.GetKeyDown(KeyCode.LeftArrow) && !Input.GetKeyDown(KeyCode.RightArrow))
        {
            _rotationCount = 0;
        }
    }

    private void LateUpdate()
    {
    }

    public void OnBlockPartCreated(GameObject blockPartObject)
    {
        _blockObjects.Add(blockPartObject);
    }

    /// <summary>
    /// Moves a landed part from the loose list into its floor's list, where DestroyFloor later
    /// shifts or clears it.
    /// </summary>
    public void OnBlockPartObjectIsFixed(BlockPartObject blockPartObject)
    {
        _blockObjects.Remove(blockPartObject.gameObject);

        _blockPartsPerFloor[blockPartObject.TargetFloor].Add(blockPartObject);
    }

    void IGameAreaListener.OnBlockCreated (Block block)
	{
        // Keeps the spawned scene block, whose rotation GameAreaRotater follows.
        _currentBlock = PrefabManager.CreateBlock(this, block);
    }

    void IGameAreaListener.OnGameOver (LevelEndInfo levelEndInfo)
	{
        if (levelEndInfo.Passed)
        {
            LevelEndParticle.Play();

            UserGameSave userData = GameSave.UserData;
            // Progress is saved only on a pass, and CurrentLevel and BestScore are only ever
            // raised.
            ushort nextLevel = (ushort)(_gameArea.LevelNo + 1);

            if (userData.CurrentLevel < nextLevel)
                userData.CurrentLevel = nextLevel;

            if (userData.BestScore < CurrentScore)
                userData.BestScore = (uint)CurrentScore;

            GameSave.UserData = userData;
        }

        ChangeGameState(GameState.LevelEnd);
        if (OnGameOver != null)
            OnGameOver(levelEndInfo.Passed);
	}

    void IGameAreaListener.OnBlockDestroyed (Block block)
	{
        // Fast drop lasts only for the block that was falling.
        _fastenGameUntilHit = false;

        _currentBlock.DestroyBlock();

        _currentBlock = null;
	}

    void IGameAreaListener.OnFloorsDestroyed (FloorDestructionData floorDestructionData)
	{
        _floorDestructionData = floorDestructionData;
        
        if (OnProgressChanged != null)
		{
            OnProgressChanged(_gameArea.CurrentProgress, _gameArea.MaxProgress);
        }
    }

    void IGameAreaListener.OnScoreChanged (int totalScore, int change, int importanceLevel)
	{
        if (OnScoreChanged != null)
        {
            OnScoreChanged(CurrentScore, change, importanceLevel);
        }

        if (OnProgressChanged != null)
        {
            OnProgressChanged(_gameArea.CurrentProgress, _gameArea.MaxProgress);
        }
    }

    private System.Collections.IEnumerator DestroyFloors()
    {
        _floorDestructionBegin = true;
        for (int i = 0; i < _floorDestructionData.DestroyedFloorCount; i++)
        {
            Debug.Log("Floor destroyed");
            // Subtracting i accounts for floors this loop has already collapsed. For example,
            // reported levels 2 and 5 destroy floor 2, then floor 4.
            int floorLevel = _floorDestructionData.GetFloorLevel(i) - i;

            PrefabManager.CreateFloorDestroyParticle(this, floorLevel);

            DestroyFloor(floorLevel);
            GameCamera.Shake(2f);

            yield return new WaitForSeconds(Parameters.GameFrameDestrcutionAnimationTime);
        }

        _floorDestructionData = null;
        _floorDestructionBegin = false;
        // Resets the step timer so the next step waits a full game frame after the animation.
        _timer = 0f;
    }

    /// <summary>
    /// Collapses the stack from floorLevel upward: each floor takes the parts of the floor above
    /// it, and the topmost floor is emptied.
    /// </summary>
    private void DestroyFloor(int floorLevel)
    {
        for (int targetFloorLevel = floorLevel; targetFloorLevel < Parameters.MaxFloorCount; targetFloorLevel++)
        {
            int sourceFloorLevel = targetFloorLevel + 1;

            List<BlockPartObject> sourceParts = sourceFloorLevel < Parameters.MaxFloorCount ? _blockPartsPerFloor[sourceFloorLevel] : null;

            if (sourceParts == null)
            {
                ClearFloor(targetFloorLevel);
            }
            else
            {
                MoveFloorFrom(targetFloorLevel, sourceFloorLevel);
            }
        }
    }

    private void ClearFloor(int floorLevel)
    {
        List<BlockPartObject> parts = _blockPartsPerFloor[floorLevel];

        for (int i = 0; i < parts.Count; i++)
        {
            BlockPartObject part = parts[i];

            Destroy(part.gameObject);
        }

        parts.Clear();
    }

    private void MoveFloorFrom(int targetFloorLevel, int sourceFloorLevel)
    {
        List<BlockPartObject> targetParts = _blockPartsPerFloor[targetFloorLevel];
        List<BlockPartObject> sourceParts = _blockPartsPerFloor[sourceFloorLevel];

        // Destroys whatever is still on the target floor first; on the first iteration these are
        // the parts of the destroyed floor itself.
        for (int i = 0; i < targetParts.Count; i++)
        {
            BlockPartObject part = targetParts[i];

            Destroy(part.gameObject);
        }

        targetParts.Clear();

        for (int i = 0; i < sourceParts.Count; i++)
        {
            BlockPartObject part = sourceParts[i];
            targetParts.Add(part);

            // sourceFloorLevel - 1 equals targetFloorLevel, the floor the part now belongs to.
            part.SetFixedFloor(sourceFloorLevel - 1);
        }

        sourceParts.Clear();
    }
}
