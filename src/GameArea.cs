/*
 * Runs the rules of one level on a stack of floors, each wrapped around a ring of slots. Each
 * DoNextStep call does one of three things: it spawns a random block, drops the current block one
 * floor, or locks the block into the floors. A lock scores the block's filled parts, removes every
 * full floor and checks the end conditions. TurnToLeft and TurnToRight move the falling block
 * around the ring, with indexes wrapped by NormalizeIndex. Score and progress grow together
 * through AddScore, and the optional listener hears of block, score, floor and game-over events.
 */
using System;
using UnityEngine;
using Random = UnityEngine.Random;

public class GameArea
{
    private Floor[] _floors;
    private Block _currentBlock;
    private IGameAreaListener _listener;
    /// <summary>
    /// Slot where the next block spawns; it follows the current block after each turn, so a new
    /// block appears in the column the last one was steered to.
    /// </summary>
    private int _blockSpawnIndex;
    /// <summary>
    /// Counts steps only for the turn log messages.
    /// </summary>
    private int _stepNo;

    public GameArea(int levelNo, int blockSpawnIndex)
    {
        LevelNo = levelNo;
        _blockSpawnIndex = blockSpawnIndex;
        CurrentProgress = 0;
        MaxProgress = Parameters.GetLevelMaxProgress(levelNo);

        _floors = new Floor[Parameters.MaxFloorCount];
        for (int i = 0; i < Parameters.MaxFloorCount; i++)
        {
            _floors[i] = new Floor();
        }
    }

    public bool IsOver { get; private set; }

    public int BlockSpawnIndex
    {
        get { return _blockSpawnIndex; }
    }

    public int LevelNo { get; private set; }

    public int DestructionCount { get; private set; }

    public int CurrentScore { get; private set; }

    public int CurrentProgress { get; private set; }

    public int MaxProgress { get; private set; }

    public int RetryCount { get; private set; }

    public bool RetryAvailable
    {
        get { return RetryCount < Parameters.MaxRetryCount; }
    }

    public int CurrentHighestFloor
    {
        get
        {
            // Searches from the top down; -1 means every floor is empty.
            for (int i = _floors.Length - 1; i >= 0; i--)
            {
                Floor floor = _floors[i];
                if (floor.GotAnyPart)
                {
                    return i;
                }
            }

            return -1;
        }
    }

    /// <summary>
    /// Spends one retry: clears the game-over flag and removes the bottom five floors without
    /// score, shifting the rest down. RetryAvailable compares the raised RetryCount with
    /// Parameters.MaxRetryCount.
    /// </summary>
    public void ContinueGame()
    {
        RetryCount++;

        IsOver = false;
        DestroyFloorsFromBeginning(5);
    }

    /// <summary>
    /// Wraps forward around the ring: with 8 slots, 7 gives 0.
    /// </summary>
    public static int GetNextIndex(int index)
    {
        index++;
        if (index >= Parameters.BlockPartCountInFloor)
        {
            index = 0;
        }

        return index;
    }

    /// <summary>
    /// Wraps backward around the ring: with 8 slots, 0 gives 7.
    /// </summary>
    public static int GetPreviousIndex(int index)
    {
        index--;
        if (index < 0)
        {
            index = Parameters.BlockPartCountInFloor - 1;
        }

        return index;
    }

    /// <summary>
    /// Folds an index back by a single ring length, so it handles only values from -count to
    /// 2*count-1; with 8 slots, -1 gives 7 and 9 gives 1.
    /// </summary>
    public static int NormalizeIndex(int index)
    {
        if (index < 0)
        {
            index += Parameters.BlockPartCountInFloor;
        }
        else if (index >= Parameters.BlockPartCountInFloor)
        {
            index -= Parameters.BlockPartCountInFloor;
        }

        return index;
    }

    public void AddListener(IGameAreaListener listener)
    {
        _listener = listener;
    }

    /// <summary>
    /// Scans from the top floor down while the slot stays empty and returns the lowest floor of
    /// that empty run, the floor just above the highest part in the column. Example: 10 floors with
    /// parts at 0 to 3 give 4; a filled top floor gives -1.
    /// </summary>
    public int GetAvailableFloorNoAtIndex(int index)
    {
        int availableFloorNo = -1;
        for (int floorNo = _floors.Length - 1; floorNo >= 0; floorNo--)
        {
            Floor floor = _floors[floorNo];

            if (floor.IsEmptyAt(index))
            {
                availableFloorNo = floorNo;
            }
            else
            {
                break;
            }
        }

        return availableFloorNo;
    }

    /// <summary>
    /// The block lands on its tallest column, so the highest landing floor across its width wins.
    /// Example: columns giving 2, 5 and 3 yield 5; -1 comes back only if every column is full to
    /// the top.
    /// </summary>
    public int GetAvailableFloorNo(int index, int width)
    {
        int availableFloorNo = -1;
        for (int partNo = 0; partNo < width; partNo++)
        {
            int availableIndex = NormalizeIndex(index + partNo);
            int floorNo = GetAvailableFloorNoAtIndex(availableIndex);
            if (floorNo > availableFloorNo)
            {
                availableFloorNo = floorNo;
            }
        }

        return availableFloorNo;
    }

    public bool IsEmpty(int floor, int index)
    {
        return _floors[floor].IsEmptyAt(index);
    }

    /// <summary>
    /// Checks each filled cell of the block after a shift of directionX slots and directionY
    /// floors. A cell below floor 0 blocks the move. A cell above the top floor is allowed, so a
    /// block may hang partly above the stack. Otherwise the target slot must be empty, with the
    /// horizontal index wrapping around the ring.
    /// </summary>
    public bool CheckIfBlockCanMove(Block block, int directionX, int directionY)
    {
        for (int partIndex = 0; partIndex < block.Width; partIndex++)
        {
            for (int floorIndex = 0; floorIndex < block.Height; floorIndex++)
            {
                bool blockPartFilled = block.FillInfo[partIndex, floorIndex];
                if (!blockPartFilled)
                {
                    continue;
                }

                int floorNo = block.CurrentFloor + floorIndex + directionY;
                if (floorNo < 0)
                {
                    return false;
                }

                if (floorNo >= Parameters.MaxFloorCount)
                {
                    continue;
                }

                int index = NormalizeIndex(block.Index + partIndex + directionX);
                if (!IsEmpty(floorNo, index))
                {
                    return false;
                }
            }
        }

        return true;
    }

    /// <summary>
    /// Rows of a block hanging above the top floor are left out, as there is no floor to hold them.
    /// </summary>
    void AddBlock(Block block)
    {
        // FillInfo is indexed [column, row], with row 0 placed at block.CurrentFloor; each filled
        // cell gets a new BlockPart with the block's material.
        for (int floorIndex = 0; floorIndex < block.Height && block.CurrentFloor + floorIndex < _floors.Length; floorIndex++)
        {
            Floor floor = _floors[block.CurrentFloor + floorIndex];

            for (int partIndex = 0; partIndex < block.Width; partIndex++)
            {
                bool blockPartFilled = block.FillInfo[partIndex, floorIndex];
                if (!blockPartFilled)
                {
                    continue;
                }

                int index = NormalizeIndex(block.Index + partIndex);
                floor.SetBlockPartAt(index, new BlockPart(block.Material));
            }
        }
    }

    /// <summary>
    /// Setting IsOver makes later DoNextStep calls return at once; the listener learns whether the
    /// level was passed.
    /// </summary>
    public void SetGameOver(bool passed)
    {
        Debug.Log("Game over");
        IsOver = true;

        LevelEndInfo levelEndInfo = new LevelEndInfo(passed);

        if (_listener != null)
        {
            _listener.OnGameOver(levelEndInfo);
        }
    }

    public bool TurnToLeft()
    {
        // Turns only when a one-slot shift is free; the spawn index follows, so the next block
        // starts in the same column.
        if (_currentBlock != null && CheckIfBlockCanMove(_currentBlock, -1, 0))
        {
            _currentBlock.TurnToLeft();
            _blockSpawnIndex = _currentBlock.Index;
            Debug.Log("Turning to left " + _stepNo);
            return true;
        }

        return false;
    }

    public bool TurnToRight()
    {
        if (_currentBlock != null && CheckIfBlockCanMove(_currentBlock, +1, 0))
        {
            _currentBlock.TurnToRight();
            _blockSpawnIndex = _currentBlock.Index;
            Debug.Log("Turning to Right " + _stepNo);
            return true;
        }

        return false;
    }

    /// <summary>
    /// Order matters on a lock: parts are stored before full floors are found, and floors are
    /// removed before the height check, so a lock that clears floors can avoid a loss.
    /// </summary>
    public void DoNextStep()
    {
        if (IsOver)
        {
            return;
        }

        _stepNo++;

        if (_currentBlock == null)
        {
            _currentBlock = Block.CreateRandomBlock(LevelNo, _blockSpawnIndex);
            if (_listener != null)
            {
                _listener.OnBlockCreated(_currentBlock);
            }
        }
        else
        {
            // -1 means every column under the block is full to the top, leaving nowhere to land,
            // so the level is lost.
            int availableFloorNo = GetAvailableFloorNo(_currentBlock.Index, _currentBlock.Width);

            if (availableFloorNo == -1)
            {
                SetGameOver(false);
            }
            else if (CheckIfBlockCanMove(_currentBlock, 0, -1))
            {
                _currentBlock.DecreaseFloor();
            }
            else
            {
                // Parts must be in the floors before CheckFloorDestruction runs; clearing
                // _currentBlock makes the next step spawn a new block.
                AddBlock(_currentBlock);

                // Each filled cell of the locked block adds one point of score and progress.
                int score = _currentBlock.FilledBlockCount;
                AddScore(score, 0);

                if (_listener != null)
                {
                    _listener.OnBlockDestroyed(_currentBlock);
                }

                _currentBlock = null;

                FloorDestructionData floorDestructionData = CheckFloorDestruction();
                DoFloorDestruction(floorDestructionData, true);

                int highestFloor = GetHighestFloorWithBlock();
                // A stack above FloorToEndGame loses only while the progress goal is unmet.
                if (highestFloor > Parameters.FloorToEndGame && CurrentProgress < MaxProgress)
                {
                    SetGameOver(false);
                }
            }
        }

        // A lock that reaches the progress goal wins, even when it raised the stack past
        // FloorToEndGame.
        if (CurrentProgress >= MaxProgress)
        {
            SetGameOver(true);
        }
    }

    private int GetHighestFloorWithBlock()
    {
        for (int i = _floors.Length - 1; i >= 0; i--)
        {
            Floor floor = _floors[i];
            if (floor.GotAnyPart)
            {
                return i;
            }
        }

        return -1;
    }

    /// <summary>
    /// Lists floors 0 to count-1, capped at the floor count, and removes them without score; the
    /// listener is still told.
    /// </summary>
    public void DestroyFloorsFromBeginning(int count)
    {
        FloorDestructionData floorDestructionData = new FloorDestructionData();
        for (int i = 0; i < _floors.Length && i < count; i++)
        {
            floorDestructionData.AddDestroyedFloor(i);
        }

        DoFloorDestruction(floorDestructionData, false);
    }

    private FloorDestructionData CheckFloorDestruction()
    {
        FloorDestructionData floorDestructionData = new FloorDestructionData();
        // Lists full floors from bottom to top; DoFloorDestruction's index shift relies on this
        // ascending order.
        for (int i = 0; i < _floors.Length; i++)
        {
            Floor floor = _floors[i];
            if (floor.CheckIfFloorIsFilled())
            {
                floorDestructionData.AddDestroyedFloor(i);
            }
        }

        return floorDestructionData;
    }

    private void DoFloorDestruction(FloorDestructionData floorDestructionData, bool giveScore)
    {
        if (floorDestructionData.DestroyedFloorCount > 0)
        {
            DestructionCount += floorDestructionData.DestroyedFloorCount;
            for (int i = 0; i < floorDestructionData.DestroyedFloorCount; i++)
            {
                // Each earlier removal moves higher floors down by one, so the i-th listed level
                // drops by i. Example: full floors 2 and 5 run as DestroyFloor(2), then
                // DestroyFloor(4), since floor 5 has moved to 4.
                int floorLevel = floorDestructionData.GetFloorLevel(i) - i;
                DestroyFloor(floorLevel);
            }

            if (giveScore)
            {
                // Example for 3 floors: 3 * DestoryFloorScore + 2 * DestoryFloorExtraScore; a
                // single floor earns no extra.
                int destroyFloorScore =
                    floorDestructionData.DestroyedFloorCount * Parameters.DestoryFloorScore +
                    (floorDestructionData.DestroyedFloorCount - 1) * Parameters.DestoryFloorExtraScore;

                // Importance is the floor count capped at 3 and goes only to the listener.
                int importanceLevel = Mathf.Min(floorDestructionData.DestroyedFloorCount, 3);
                AddScore(destroyFloorScore, importanceLevel);
            }


            if (_listener != null)
            {
                _listener.OnFloorsDestroyed(floorDestructionData);
            }
        }
    }

    private void DestroyFloor(int floorLevel)
    {
        // Each floor from floorLevel up takes the contents of the one above it, and the top floor
        // is cleared, so the floor at floorLevel is overwritten.
        for (int floorIndex = floorLevel; floorIndex < _floors.Length; floorIndex++)
        {
            int nextFloorIndex = floorIndex + 1;

            Floor floor = _floors[floorIndex];
            Floor nextFloor = nextFloorIndex < _floors.Length ? _floors[nextFloorIndex] : null;

            if (nextFloor == null)
            {
                floor.ClearFloor();
            }
            else
            {
                floor.FillFrom(nextFloor);
            }
        }
    }

    private void AddScore(int score, int importanceLevel)
    {
        // Score and progress always grow by the same amount; importanceLevel is 0 for block locks.
        CurrentProgress += score;

        CurrentScore += score;

        if (_listener != null)
        {
            _listener.OnScoreChanged(CurrentScore, score, importanceLevel);
        }
    }
}
