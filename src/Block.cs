/*
 * Represents one falling piece: a grid of filled cells, a Material instance made from the current
 * theme, a floor counter and an Index. The floor counter starts at the top floor and only
 * decreases. The grid comes either from a BlockPrefab or as a solid rectangle. Turning moves Index
 * through GameArea's next and previous index helpers.
 */
using UnityEngine;

public class Block
{
    public Block(int index, BlockPrefab blockPrefab)
    {
        Index = index;
        // Starts on the topmost floor; each DecreaseFloor call lowers it by one.
        CurrentFloor = Parameters.MaxFloorCount - 1;

        Width = blockPrefab.Width;
        Height = blockPrefab.Height;

        materialIndex = blockPrefab.MaterialIndex;
        // Each block gets its own Material copy, so changing it leaves the theme's shared material
        // untouched.
        Material = new Material(ThemeManager.Instance.CurrentTheme.BlockMaterials[blockPrefab.MaterialIndex]);

        FillInfo = new bool[Width, Height];
        for (int x = 0; x < Width; x++)
        {
            for (int y = 0; y < Height; y++)
            {
                // Cells are copied one by one, so the shared prefab grid stays separate from this
                // block's grid.
                FillInfo[x, y] = blockPrefab.FillInfo[x, y];
            }
        }

        Debug.Log("NEW BLOCK");
    }

    public Block(int index, int width, int height, int materialIndex)
    {
        Index = index;
        CurrentFloor = Parameters.MaxFloorCount - 1;

        Width = width;
        Height = height;

        this.materialIndex = materialIndex;
        Material = new Material(ThemeManager.Instance.CurrentTheme.BlockMaterials[materialIndex]);

        FillInfo = new bool[width, height];
        for (int x = 0; x < width; x++)
        {
            for (int y = 0; y < height; y++)
            {
                // This constructor always yields a solid rectangle; for example, 2x3 gives a
                // FilledBlockCount of 6.
                FillInfo[x, y] = true;
            }
        }
    }

    public int Width { get; private set; }
    public int Height { get; private set; }
    public int CurrentFloor { get; private set; }
    public int Index { get; private set; }
    public Material Material { get; private set; }
    public bool[,] FillInfo { get; private set; }

    private int materialIndex;

    public int FilledBlockCount
    {
        get
        {
            int counter = 0;
            for (int x = 0; x < Width; x++)
            {
                for (int y = 0; y < Height; y++)
                {
                    if (FillInfo[x, y])
                        counter++;
                }
            }

            return counter;
        }
    }

    public static Block CreateRandomBlock(int gameLevel, int index)
    {
        BlockPrefab blockPrefab = BlockPrefab.GetRandomBlockPrefab(gameLevel);

        return new Block(index, blockPrefab);
    }

    internal void DecreaseFloor()
    {
        CurrentFloor--;
    }

    public void TurnToRight()
    {
        Index = GameArea.GetNextIndex(Index);
    }

    public void TurnToLeft()
    {
        Index = GameArea.GetPreviousIndex(Index);
    }
}
