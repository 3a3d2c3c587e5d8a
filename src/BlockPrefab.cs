/*
 * Holds the catalogue of block shapes grouped by quality and picks one at random for a given
 * level. The static constructor first fills the Good, Normal and Bad shape lists. It then builds,
 * for each level from 1 to 1000, a table of qualities whose counts add up to 100. The share of
 * Normal and Bad entries grows with the level. GetRandomBlockPrefab draws one table slot to choose
 * a quality, then one shape of that quality. Returned prefabs are shared instances, which is why
 * Block copies their fill grid.
 */
using System.Collections.Generic;
using UnityEngine;

public class BlockPrefab
{
    /// <summary>
    /// Maps each quality to its shape list; entries are added only in the static constructor.
    /// </summary>
    private static Dictionary<BlockQuality, List<BlockPrefab>> _blockPrefabs;
    /// <summary>
    /// Maps each level from 1 to 1000 to its quality table, ordered with all Good entries, then
    /// Normal, then Bad.
    /// </summary>
    private static Dictionary<int, List<BlockQuality>> _qualityPerLevels;
    static BlockPrefab()
    {
        _blockPrefabs = new Dictionary<BlockQuality, List<BlockPrefab>>();

        _blockPrefabs.Add(BlockQuality.Good, new List<BlockPrefab>());
        _blockPrefabs.Add(BlockQuality.Normal, new List<BlockPrefab>());
        _blockPrefabs.Add(BlockQuality.Bad, new List<BlockPrefab>());

        // Each call fills only its own quality list, so the order of these calls does not matter.
        DefineGoodBlocks();
        DefineNormalBlocks();
        DefineBadBlocks();

        _qualityPerLevels = new Dictionary<int, List<BlockQuality>>();

        int firstNormalBlockLevel = Parameters.NormalBlockFirstEncounterLevel;
        int firstBadBlockLevel = Parameters.BadBlockFirstEncounterLevel;

        for (int level = 1; level <= 1000; level++)
        {
            List<BlockQuality> qualityIndicies = new List<BlockQuality>();

            float good = 1f;
            float normal = 0f;
            float bad = 0f;

            // Weights stop growing at level 100, so every level from 100 to 1000 gets the same
            // mix.
            int clampedLevel = level < 100 ? level : 100;

            if (level > firstNormalBlockLevel)
            {
                // Example, assuming a Normal threshold of 5: at level 15 the normal weight is 0.05
                // * (15 - 5) = 0.5.
                normal = 0.05f * (clampedLevel - firstNormalBlockLevel);
            }

            if (level > firstBadBlockLevel)
            {
                bad = 0.05f * (clampedLevel - firstBadBlockLevel);
            }

            // Normalises the weights to fractions that sum to 1; Good keeps a weight of 1, so its
            // share falls as the others grow.
            float total = good + normal + bad;
            good = good / total;
            normal = normal / total;
            bad = bad / total;

            // Truncates toward zero; the last active quality takes the remainder. For example,
            // with weights 1 and 0.5, Good gets (int)(66.7) = 66 and Normal gets the remaining 34.
            int goodCount = (int)(good * 100);

            int normalCount = 0;
            if (level > firstNormalBlockLevel)
            {
                if (level <= firstBadBlockLevel)
                {
                    normalCount = 100 - goodCount;
                }
                else
                {
                    normalCount = (int)(normal * 100);
                }
            }

            int badCount = 0;
            if (level > firstBadBlockLevel)
            {
                // Bad takes whatever Good and Normal leave, absorbing truncation loss. For
                // example, weights 1, 0.5 and 0.25 give counts of 57, 28 and 15.
                badCount = 100 - goodCount - normalCount;
            }

            for (int i = 0; i < goodCount; i++)
            {
                qualityIndicies.Add(BlockQuality.Good);
            }

            for (int i = 0; i < normalCount; i++)
            {
                qualityIndicies.Add(BlockQuality.Normal);
            }

            for (int i = 0; i < badCount; i++)
            {
                qualityIndicies.Add(BlockQuality.Bad);
            }

            _qualityPerLevels.Add(level, qualityIndicies);
        }
    }

    /// <summary>
    /// Starts with every cell empty; callers then set cells in FillInfo or call SetFilled.
    /// </summary>
    public BlockPrefab(int materialIndex, int width, int height)
    {
        MaterialIndex = materialIndex;
        Width = width;
        Height = height;
        FillInfo = new bool[width, height];
        for (int x = 0; x < width; x++)
        {
            for (int y = 0; y < height; y++)
            {
                FillInfo[x, y] = false;
            }
        }
    }

    public int MaterialIndex { get; private set; }
    public int Width { get; private set; }
    public int Height { get; private set; }
    public bool[,] FillInfo { get; private set; }

    /// <summary>
    /// Converts 0-255 channel values to Unity's 0-1 range; for example, 255 becomes 1.
    /// </summary>
    private static Color GetColor(int r, int g, int b)
    {
        return new Color(r / 255f, g / 255f, b / 255f);
    }

    /// <summary>
    /// Good shapes are solid rectangles. Each non-square footprint also appears turned a quarter
    /// turn with the same material index, such as 1x2 and 2x1.
    /// </summary>
    private static void DefineGoodBlocks()
    {
        BlockPrefab block00 = new BlockPrefab(0, 1, 1);
        block00.SetFilled();
        _blockPrefabs[BlockQuality.Good].Add(block00);

        BlockPrefab block10 = new BlockPrefab(1, 1, 2);
        block10.SetFilled();
        _blockPrefabs[BlockQuality.Good].Add(block10);

        BlockPrefab block11 = new BlockPrefab(1, 2, 1);
        block11.SetFilled();
        _blockPrefabs[BlockQuality.Good].Add(block11);

        BlockPrefab block20 = new BlockPrefab(2, 1, 3);
        block20.SetFilled();
        _blockPrefabs[BlockQuality.Good].Add(block20);

        BlockPrefab block21 = new BlockPrefab(2, 3, 1);
        block21.SetFilled();
        _blockPrefabs[BlockQuality.Good].Add(block21);

        BlockPrefab block30 = new BlockPrefab(3, 2, 2);
        block30.SetFilled();
        _blockPrefabs[BlockQuality.Good].Add(block30);

        BlockPrefab block40 = new BlockPrefab(4, 3, 2);
        block40.SetFilled();
        _blockPrefabs[BlockQuality.Good].Add(block40);

        BlockPrefab block41 = new BlockPrefab(4, 2, 3);
        block41.SetFilled();
        _blockPrefabs[BlockQuality.Good].Add(block41);
    }

    /// <summary>
    /// Normal shapes are partial fills indexed [x, y]. For example, the first is the full row y = 0
    /// of three cells plus cell (0, 1).
    /// </summary>
    private static void DefineNormalBlocks()
    {
        BlockPrefab block00 = new BlockPrefab(5, 3, 2);
        block00.FillInfo[0, 0] = true;
        block00.FillInfo[1, 0] = true;
        block00.FillInfo[2, 0] = true;
        block00.FillInfo[0, 1] = true;
        _blockPrefabs[BlockQuality.Normal].Add(block00);

        BlockPrefab block01 = new BlockPrefab(5, 3, 2);
        block01.FillInfo[0, 0] = true;
        block01.FillInfo[1, 0] = true;
        block01.FillInfo[2, 0] = true;
        block01.FillInfo[2, 1] = true;
        _blockPrefabs[BlockQuality.Normal].Add(block01);

        BlockPrefab block10 = new BlockPrefab(6, 2, 3);
        block10.FillInfo[0, 0] = true;
        block10.FillInfo[1, 0] = true;
        block10.FillInfo[0, 1] = true;
        block10.FillInfo[1, 1] = true;
        block10.FillInfo[0, 2] = true;
        _blockPrefabs[BlockQuality.Normal].Add(block10);

        BlockPrefab block11 = new BlockPrefab(6, 2, 3);
        block11.FillInfo[0, 0] = true;
        block11.FillInfo[1, 0] = true;
        block11.FillInfo[0, 1] = true;
        block11.FillInfo[1, 1] = true;
        block11.FillInfo[1, 2] = true;
        _blockPrefabs[BlockQuality.Normal].Add(block11);

        BlockPrefab block20 = new BlockPrefab(3, 2, 2);
        block20.FillInfo[0, 0] = true;
        block20.FillInfo[1, 0] = true;
        block20.FillInfo[0, 1] = true;
        _blockPrefabs[BlockQuality.Normal].Add(block20);

        BlockPrefab block21 = new BlockPrefab(3, 2, 2);
        block21.FillInfo[0, 0] = true;
        block21.FillInfo[1, 0] = true;
        block21.FillInfo[1, 1] = true;
        _blockPrefabs[BlockQuality.Normal].Add(block21);
    }

    /// <summary>
    /// Bad shapes are irregular fills; each 3x3 shape holds five or six cells.
    /// </summary>
    private static void DefineBadBlocks()
    {
        BlockPrefab block00 = new BlockPrefab(5, 3, 2);
        block00.FillInfo[0, 0] = true;
        block00.FillInfo[1, 0] = true;
        block00.FillInfo[2, 0] = true;
        block00.FillInfo[1, 1] = true;
        _blockPrefabs[BlockQuality.Bad].Add(block00);

        BlockPrefab block01 = new BlockPrefab(1, 3, 3);
        block01.FillInfo[0, 0] = true;
        block01.FillInfo[1, 0] = true;
        block01.FillInfo[2, 0] = true;
        block01.FillInfo[0, 1] = true;
        block01.FillInfo[0, 2] = true;
        _blockPrefabs[BlockQuality.Bad].Add(block01);

        BlockPrefab block10 = new BlockPrefab(2, 3, 3);
        block10.FillInfo[0, 0] = true;
        block10.FillInfo[1, 0] = true;
        block10.FillInfo[2, 0] = true;
        block10.FillInfo[2, 1] = true;
        block10.FillInfo[2, 2] = true;
        _blockPrefabs[BlockQuality.Bad].Add(block10);

        BlockPrefab block11 = new BlockPrefab(7, 3, 3);
        block11.FillInfo[0, 0] = true;
        block11.FillInfo[1, 0] = true;
        block11.FillInfo[2, 0] = true;
        block11.FillInfo[0, 1] = true;
        block11.FillInfo[1, 1] = true;
        block11.FillInfo[0, 2] = true;
        _blockPrefabs[BlockQuality.Bad].Add(block11);

        BlockPrefab block12 = new BlockPrefab(7, 3, 3);
        block12.FillInfo[0, 0] = true;
        block12.FillInfo[1, 0] = true;
        block12.FillInfo[2, 0] = true;
        block12.FillInfo[1, 1] = true;
        block12.FillInfo[2, 1] = true;
        block12.FillInfo[2, 2] = true;
        _blockPrefabs[BlockQuality.Bad].Add(block12);
    }

    /// <summary>
    /// Marks every cell of the grid as filled, producing a solid rectangle.
    /// </summary>
    public void SetFilled()
    {
        for (int x = 0; x < Width; x++)
        {
            for (int y = 0; y < Height; y++)
            {
                FillInfo[x, y] = true;
            }
        }
    }

    public static BlockPrefab GetRandomBlockPrefab(int gameLevel)
    {
        // Levels above 1000 reuse the level-1000 table; levels below 1 have no entry, so the
        // dictionary lookup throws.
        int clampedGameLevel = gameLevel > 1000 ? 1000 : gameLevel;

        // Integer Range excludes its upper bound, giving slots 0 to 99 with equal chance. A
        // quality's probability is therefore its count out of 100.
        int qualityIndex = UnityEngine.Random.Range(0, 100);

        BlockQuality quality = _qualityPerLevels[clampedGameLevel][qualityIndex];

        int prefabCount = _blockPrefabs[quality].Count;
        // Picks uniformly among the shapes of the chosen quality; the same shared instance is
        // returned each time it is picked.
        int prefabIndex = UnityEngine.Random.Range(0, prefabCount);

        return _blockPrefabs[quality][prefabIndex];
    }
}
